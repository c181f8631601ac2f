// Stands in for the engine's physics (Physics, Collider, BoxCollider, Collider2D, BoxCollider2D); rays hit what the host points at.
namespace UnityEngine
{
    public static class Physics
    {
        // Host: the 3D collider under the pointer, and the 2D collider under it (null for none).
        public static Collider HostTarget;
        public static Collider2D HostTarget2D;

        public static bool Raycast(Ray ray, out RaycastHit hitInfo)
        {
            return Raycast(ray, out hitInfo, float.PositiveInfinity);
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = default(RaycastHit);
            return HostTarget != null && HostTarget.Raycast(ray, out hitInfo, maxDistance);
        }
    }

    public class Collider : Component
    {
        // A hit is at the collider's position.
        public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = default(RaycastHit);
            if (Physics.HostTarget != this || !gameObject.activeInHierarchy) return false;
            hitInfo.collider = this;
            hitInfo.point = transform.position;
            return true;
        }
    }

    public class BoxCollider : Collider
    {
    }

    public class Collider2D : Behaviour
    {
        public bool OverlapPoint(Vector2 point)
        {
            return Physics.HostTarget2D == this;
        }
    }

    public class BoxCollider2D : Collider2D
    {
    }
}
