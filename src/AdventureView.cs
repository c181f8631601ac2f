using System;
using System.Linq;
using UnityEngine;

/// <summary>
/// One mission island on the adventure map. Its boss stands on BossPlace; a tap on the island
/// calls OnClick while CanClick is set.
/// </summary>
public class AdventureView : MonoBehaviour
{
    public Transform BossPlace;
    public Action<AdventureView> OnClick;

    public StaticData.AdventureModel Adventure { get; private set; }
    public bool CanClick { get; private set; }

    /// <summary>
    /// An island without data is hidden. An island opens once the one before it in its act has
    /// been won; the first one is always open.
    /// </summary>
    public void Setup(StaticData.AdventureModel adventure, CharactersStorage storage)
    {
        Adventure = adventure;
        CanClick = false;
        gameObject.SetActive(adventure != null);
        if (adventure == null) return;

        var prev = DataStorage.Adventures.Values.FirstOrDefault(x => x.Act == adventure.Act && x.Island == adventure.Island - 1);
        CanClick = prev == null || DataStorage.UserAdventures.Have(prev.ID, StaticData.AdvStars.None);
        Helper.GetChild<AdventureStars>(gameObject, "stars")
            .Setup(adventure, DataStorage.UserAdventures.Adventures.FirstOrDefault(x => x.Adventure == adventure.ID));

        // The boss is the highest-level unit of the first star tier.
        var boss = DataStorage.AdventuresCrew.Values
            .Where(x => x.Adventure == adventure.ID && x.Stars == StaticData.AdvStars.First && x.Type == StaticData.CrewType.Unit)
            .Select(x => DataStorage.Units[x.CrewID])
            .OrderByDescending(x => x.Level)
            .FirstOrDefault();
        if (boss != null)
            storage.Instantiate(boss.Prefub).transform.SetParent(BossPlace, false);
    }
}
