




/*
 * Groups battle impacts with their attacking team, a delay, an action and a target position.
 */
using UnityEngine;

internal class DelayedBattleImpacs
{
    public System.Collections.Generic.List<BattleImpact> Impacts;
    public Team Attacker;
    public float Delay;
    public IBattleAction Action;
    public Vector3 Target;
}
