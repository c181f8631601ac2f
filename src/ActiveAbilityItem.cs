using StaticData;
using UnityEngine;
using UnityEngine.UI;

// ReSharper disable once CheckNamespace
internal class ActiveAbilityItem
{
    /// <summary>
    /// The class has no fields, and constructing it sets nothing.
    /// </summary>
    public ActiveAbilityItem()
    {
    }
}
