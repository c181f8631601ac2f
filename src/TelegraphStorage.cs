/*
 * Spawns Telegraph prefabs by name via a static instance set in Start. Instantiate clones the
 * first Prefabs entry with a matching object name and returns its Telegraph, or null when nothing
 * matches.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[System.Serializable]
class TelegraphStorage : MonoBehaviour {
    public List<GameObject> Prefabs = new List<GameObject>();

    [HideInInspector]
    public static TelegraphStorage Instance { get; private set; }

    private void Start() {
        Instance = this;
    }

    public Telegraph Instantiate(string prefabName) {
        var prefab = Prefabs.FirstOrDefault(x => x.name == prefabName);
        if (prefab != null) {
            // Clones appear 5 units above the origin, turned 90 degrees about X.
            var go = Instantiate(prefab, new Vector3(0, 5, 0), Quaternion.Euler(90, 0, 0)) as GameObject;
            if (go != null) {
                return go.GetComponent<Telegraph>();
            }
        }
        return null;
    }
}
