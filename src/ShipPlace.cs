/*
 * Holds at most one ship model under this transform. Setup spawns a model from the storage only
 * when the ship's prefab name changes, keeps the model when the name is unchanged, and removes it
 * and hides the place when given null. Spawned models are parented here, scaled to 0.9 and placed
 * at the local origin.
 */
using UnityEngine;

class ShipPlace : MonoBehaviour
{
    private ShipView _ship;
    private string _prefab;

    public void Setup(UserData.UserShip ship, ShipStorage storage)
    {
        if (ship == null)
        {
            DestroyShip();
        }
        else
        {
            if (_prefab != ship.GetPrefub())
            {
                DestroyShip();
                _prefab = ship.GetPrefub();
                _ship = storage.Instantiate(_prefab);
                _ship.transform.SetParent(transform);
                _ship.transform.localScale = new Vector3(0.9f, 0.9f, 0.9f);
                _ship.transform.localPosition = Vector3.zero;
                _ship.transform.localRotation = Quaternion.identity;
                _ship.HideBalls();
            }
        }

        gameObject.SetActive(ship != null);
    }

    private void DestroyShip()
    {
        if (_ship != null)
        {
            DestroyImmediate(_ship.gameObject);
            _ship = null;
            _prefab = string.Empty;
        }
    }
}
