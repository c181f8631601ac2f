/// <summary>
/// Unit states; Idle is 0, the default of an unset field.
/// </summary>
internal enum UnitState
{
    Idle,
    Move,
    UserMove,
    Attack,
    Jump,
    Win
}
