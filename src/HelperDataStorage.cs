/*
 * Helpers that look up the player's own units, supports and buildings in DataStorage and match
 * them to their static models by key. Each lookup scans with FirstOrDefault and returns null (or 0
 * for missing IDs) when nothing matches. It also counts heroes, steps through the adventure order
 * by act and island, and rebinds supports to a new level in place.
 */
using UnityEngine;
using System.Linq;
using StaticData;

/// <summary>
/// Вспомогатальный класс
/// </summary>
static class HelperDataStorage
{
    /// <summary>
    /// Возвращает юнита
    /// </summary>
    public static UserData.UserUnit GetUserUnitById(long id)
    {
        return DataStorage.UserUnits.Units.FirstOrDefault(x => x.ID == id);
    }

    /// <summary>
    /// Возвращает статикдату юнита
    /// </summary>
    public static StaticData.UnitModel GetUnitByCrewId(long id)
    {
        // Two steps: find the player's unit by its ID, then use its Unit key to pick the static
        // model; null if either step finds nothing.
        var unitstat = DataStorage.UserUnits.Units.FirstOrDefault(x => x.ID == id);

        if (unitstat != null)
        {
            if (DataStorage.Units.ContainsKey(unitstat.Unit))
            {
                return DataStorage.Units[unitstat.Unit];
            }
        }

        return null;
    }

    /// <summary>
    /// Возвращает саппорт
    /// </summary>
    public static UserData.UserSupport GetUserSupportById(long id)
    {
        return DataStorage.UserSupports.Support.FirstOrDefault(x => x.ID == id);
    }

    /// <summary>
    /// Возвращает статикдату саппорта
    /// </summary>
    public static SupportModel GetSupportByCrewId(long id)
    {
        // Same two-step lookup as for units, through the Support key into DataStorage.Supports.
        var unitstat = DataStorage.UserSupports.Support.FirstOrDefault(x => x.ID == id);

        if (unitstat != null)
        {
            if (DataStorage.Supports.ContainsKey(unitstat.Support))
            {
                return DataStorage.Supports[unitstat.Support];
            }
        }

        return null;
    }

    /// <summary>
    /// Возвращает статикдату здания
    /// </summary>
    public static StaticData.BuildingModel GetBuildinModel(BuildingType type)
    {
        // Only the first player building of this type is used; its Level selects the static model
        // with the same Type and Level.
        var bui = DataStorage.UserBuildings.Buildings.FirstOrDefault(x => x.Type == type);

        if (bui != null)
        {
            return DataStorage.Buildings.Values.FirstOrDefault(x => x.Type == type && x.Level == bui.Level);
        }

        return null;
    }

    /// <summary>
    /// Возвращает количество героев
    /// </summary>
    /// <returns></returns>
    public static int GetHeroesCount()
    {
        var count = 0;

        foreach (var item in DataStorage.UserUnits.Units)
        {
            // A unit counts when its static model, found by its Unit key, has UnitType Hero.
            if (DataStorage.Units[item.Unit].UnitType == UnitType.Hero)
            {
                count++;
            }
        }

        return count;
    }

    /// <summary>
    /// Возвращаем следующий адвентор в последовательности
    /// </summary>
    public static int GetNextAdventure(int advId)
    {
        var adv = DataStorage.Adventures.Values.FirstOrDefault(x => x.ID == advId);

        if (adv != null)
        {
            //ищем следующий остров
            var nextADv = DataStorage.Adventures.Values.FirstOrDefault(x => x.Act == adv.Act && x.Island == adv.Island + 1);

            if (nextADv != null)
            {
                return nextADv.ID;
            }

            //следующий акт
            nextADv = DataStorage.Adventures.Values.FirstOrDefault(x => x.Act == adv.Act + 1 && x.Island == 1);

            if (nextADv != null)
            {
                return nextADv.ID;
            }
        }

        // Returned unchanged when advId is unknown or when no next island or act exists.
        return advId;
    }

    /// <summary>
    /// Заменяем саппортов при смене уровня
    /// </summary>
    public static void ChangeSupports(int lvl)
    {
        foreach (var item in DataStorage.UserSupports.Support)
        {
            var sup = DataStorage.Supports[item.Support];

            // Example: a support with RestrictionValue 3 and lvl 5 is swapped for the model with
            // the same Avatar and RestrictionValue 5.
            if (sup.RestrictionValue != lvl)
            {
                //ищем такой же
                var newsup = DataStorage.Supports.Values.FirstOrDefault(x => x.Avatar == sup.Avatar && x.RestrictionValue == lvl);

                if (newsup != null)
                {
                    // The player's entry is changed in place; if no model matches, it keeps its
                    // old ID.
                    item.Support = newsup.ID;
                }
            }
        }
    }
}
