/// <summary>
/// The side of a unit, team or impact. Owner is the player's side, the name PlacementCells uses.
/// </summary>
public enum Team
{
    PLayer,
    Enemy,
    Owner = PLayer
}
