/// <summary>
/// Damage (or, when negative, healing) waiting Delay seconds before it reaches a unit view.
/// </summary>
internal class Damage
{
    public int Value;
    public float Delay;
    public UnitController Attacker;
}
