/*
 * Spawns ammo prefabs by name through a static instance that Start sets, so it is null until then.
 * Instantiate clones the first Prefabs entry whose object name matches at the origin, and returns
 * that clone's AmmoView.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[System.Serializable]
public class AmmoStorage : MonoBehaviour {
    public List<GameObject> Prefabs = new List<GameObject>();

    [HideInInspector]
    public static AmmoStorage Instance { get; private set; }

    private void Start() {
        Instance = this;
    }

    public AmmoView Instantiate(string prefabName) {
        var prefab = Prefabs.FirstOrDefault(x => x.name == prefabName);
        if (prefab != null) {
            var go = Instantiate(prefab, Vector3.zero, Quaternion.identity) as GameObject;
            if (go != null) {
                return go.GetComponent<AmmoView>();
            }
        }
        return null;
    }
}
