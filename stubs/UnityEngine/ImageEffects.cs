// Stands in for the standard assets' blur camera effect; it blurs nothing.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    public class BlurOptimized : Behaviour
    {
    }
}
