using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Area impacts of a unit's attack, applied at Pos once Delay has run out.
/// </summary>
internal class DelayedAoe
{
    public float Delay;
    public Vector3 Pos;
    public List<BattleImpact> Impacts;
}
