using UnityEngine;

/// <summary>
/// Anything with a position on the battle field that an action can start from.
/// </summary>
public interface IPlace
{
    Vector3 Position { get; }
}
