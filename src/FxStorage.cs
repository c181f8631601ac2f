/*
 * Publishes inspector-set materials and the Voronka object through a static instance assigned in
 * Start.
 */
using UnityEngine;

[System.Serializable]
class FxStorage : MonoBehaviour {
    public static FxStorage Instance { get; private set; }

    public Material[] Materials;
    public GameObject Voronka;

    private void Start() {
        Instance = this;
    }
}
