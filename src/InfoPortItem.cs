/*
 * A scene component that Setup hands a static ship model.
 */
using UnityEngine;

class InfoPortItem : MonoBehaviour
{

    void Awake()
    {
    }

    public void Setup(StaticData.ShipModel model)
    {
    }
}
