using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[System.Serializable]
public class CharactersStorage : MonoBehaviour {
    public List<GameObject> Prefabs = new List<GameObject>();

    [HideInInspector]
    public static CharactersStorage Instance { get; private set; }

    private void Start() {
        Instance = this;
    }

    public UnitView Instantiate(string prefabName) {
        var prefab = Prefabs.FirstOrDefault(x => x.name == prefabName);
        if (prefab != null) {
            var go = Instantiate(prefab, Vector3.zero, Quaternion.identity) as GameObject;
            if (go != null) {
                // Copies are activated, so the prefabs themselves may be stored inactive.
                go.SetActive(true);
                return go.GetComponent<UnitView>();
            }
        } else {
            // Unknown names load from Resources under "Characters/" and are cached in Prefabs under
            // the requested name, so the retry finds the prefab by it.
            prefab = ResourcesStorage.GetPrefab("Characters/" + prefabName);
            if (prefab != null) {
                prefab.name = prefabName;
                Prefabs.Add(prefab);
                return Instantiate(prefabName);
            }
        }
        return null;
    }
}
