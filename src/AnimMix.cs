/*
 * Animates two shader floats as separate sawtooth ramps, each rising at its own per-second rate
 * and wrapping back to zero.
 */
using UnityEngine;

public class AnimMix : MonoBehaviour
{
    public float blendSpeed = 1.0f;
    public float detBlendSpeed = 1.0f;

    float blend;
    float detBlend;

    Material m;

    void Start()
    {
        // Reading material gives this renderer its own material copy, so other objects are not
        // affected.
        m = GetComponent<Renderer>().material;
        blend = m.GetFloat("_Blend");
        detBlend = m.GetFloat("_DetBlend");
    }

    void Update()
    {
        // The value can pass 1 for one frame, as 0.98 plus 0.05 gives 1.03; the next frame resets
        // it to 0.
        if (blend >= 1.0f)
        {
            blend = 0.0f;
        }
        else
        {
            blend += blendSpeed * Time.deltaTime;
        }

        if (detBlend >= 1.0f)
        {
            detBlend = 0.0f;
        }
        else
        {
            detBlend += detBlendSpeed * Time.deltaTime;
        }

        m.SetFloat("_Blend", blend);
        m.SetFloat("_DetBlend", detBlend);
    }
}
