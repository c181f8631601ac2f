/*
 * Enables story act buttons up to a given index and shows the rest with the Grayscale material.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

internal class StoryActs : MonoBehaviour
{
    public Material Grayscale;
    private readonly List<Button> _acts = new List<Button>();

    private void Awake()
    {
        // If the acts are already collected, later calls return early.
        if (_acts.Count > 0)
        {
            return;
        }

        var idx = 0;
        var btn = gameObject.GetChild<Button>("act" + idx);

        // Children act0, act1 and so on are collected in order until a name is not found.
        while (btn != null)
        {
            _acts.Add(btn);
            idx++;
            btn = gameObject.GetChild<Button>("act" + idx);
        }
    }

    public void Setup(int available)
    {
        for (var i = 0; i < _acts.Count; i++)
        {
            // Acts up to and including index available are enabled; for example, 1 enables act0
            // and act1.
            _acts[i].enabled = (i <= available);
            _acts[i].GetComponent<Image>().material = (i <= available) ? null : Grayscale;
        }
    }
}
