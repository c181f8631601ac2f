/*
 * Spawns ship prefabs by name via a static instance assigned in Start. Instantiate clones the
 * first Prefabs entry whose object name equals the argument at the origin with no rotation, and
 * returns its ShipView.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[System.Serializable]
public class ShipStorage : MonoBehaviour {
    public List<GameObject> Prefabs = new List<GameObject>();

    [HideInInspector]
    public static ShipStorage Instance { get; private set; }

    private void Start() {
        Instance = this;
    }

    public ShipView Instantiate(string prefabName) {
        var prefab = Prefabs.FirstOrDefault(x => x.name == prefabName);
        if (prefab != null) {
            var go = Instantiate(prefab, Vector3.zero, Quaternion.identity) as GameObject;
            if (go != null) {
                return go.GetComponent<ShipView>();
            }
        }
        // Reached when no entry has that name.
        return null;
    }
}
