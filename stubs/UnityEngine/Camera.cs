// Stands in for the engine's Camera, Screen, Canvas and RenderMode; projections are plain pinhole/orthographic math.
using System;

namespace UnityEngine
{
    public static class Screen
    {
        /// <summary>
        /// Fixed, where Unity reports the real window size.
        /// </summary>
        public static int width { get { return 1280; } }
        public static int height { get { return 720; } }
    }

    public enum RenderMode
    {
        ScreenSpaceOverlay,
        ScreenSpaceCamera,
        WorldSpace
    }

    public class Canvas : Behaviour
    {
        public RenderMode renderMode;
    }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;
        public bool orthographic;
        public float orthographicSize = 5f;
        public float farClipPlane = 1000f;

        // The first active, enabled camera.
        public static Camera main
        {
            // Unity also requires the MainCamera tag; here any enabled camera counts.
            get { return Array.Find(FindObjectsOfType<Camera>(), c => c.enabled); }
        }

        private float Aspect { get { return (float)Screen.width / Screen.height; } }

        // Half the view height at distance 1 (perspective) or in world units (orthographic).
        private float HalfHeight
        {
            get { return orthographic ? orthographicSize : (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2); }
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            var h = HalfHeight;
            var local = new Vector3((position.x / Screen.width * 2 - 1) * h * Aspect, (position.y / Screen.height * 2 - 1) * h, 0);
            var rot = transform.rotation;
            if (orthographic)
                return new Ray(transform.position + rot * local, rot * Vector3.forward);
            local.z = 1;
            // Unity starts this ray on the near clip plane, not at the camera.
            return new Ray(transform.position, rot * local);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            var local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            var scale = orthographic ? HalfHeight : HalfHeight * local.z;
            return new Vector3((local.x / (scale * Aspect) + 1) / 2 * Screen.width, (local.y / scale + 1) / 2 * Screen.height, local.z);
        }
    }
}
