/*
 * On Start, copies each listed clip's speed and layer from the parallel lists onto the matching
 * state of the attached Animation component.
 */
using UnityEngine;
using System.Collections.Generic;

public class AnimSpeedSetup : MonoBehaviour
{
    public List<AnimationClip> listClip;
    public List<float> listSpeed;
    public List<int> listLayer;
    void Start () {
        for (int i = 0; i < listClip.Count; i++)
        {
            // Index i also reads listSpeed and listLayer, so both need at least as many entries as
            // listClip.
            if (listClip.Contains(GetComponent<Animation>().GetClip(listClip[i].name)))
            {
                GetComponent<Animation>()[listClip[i].name].speed = listSpeed[i];
                GetComponent<Animation>()[listClip[i].name].layer = listLayer[i];
            }
        }
    }
}
