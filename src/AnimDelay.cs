using System;

/// <summary>
/// Set in the Inspector per unit: the hit of animation Anim lands Delay seconds after it starts.
/// </summary>
[Serializable]
public class AnimDelay
{
    public string Anim;
    public float Delay;
}
