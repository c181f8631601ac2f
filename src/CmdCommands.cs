/*
 * Client-side game actions, each a NetCommand that changes local DataStorage state in DoIt and
 * supplies its request path through GetUrl. Most charge resources or crystals locally before
 * calling base.DoIt. Some also define Undo, which reverses the same local changes. Some override
 * OnComplete to merge the server's answer back into DataStorage. Building and support upgrades
 * chain to CmdUserRefreshSupport when the Armory changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CommandAnswers;
using ICSharpCode.SharpZipLib.GZip;
using UnityEngine;
using utils;

internal class CmdShipUseBox : NetCommand
{
    private readonly UserData.UserShip _ship;
    private readonly string _size;

    public CmdShipUseBox(UserData.UserShip ship, string size)
    {
        _ship = ship;
        _size = size;
    }

    public override string GetUrl()
    {
        // For example, a "medium" box used on ship 12 gives "port/use/medium/12".
        return "port/use/" + _size + "/" + _ship.ID;
    }

    public override void DoIt()
    {

        // Only "small" and "medium" are matched here; any other size string is charged and
        // rewarded as a big box.
        if (_size == "small")
        {
            _ship.Exp += DataStorage.GetConstant("ToolsSmallExp", 0);
            DataStorage.UserTools.SmallCount--;
        }
        else if (_size == "medium")
        {
            _ship.Exp += DataStorage.GetConstant("ToolsMediumExp", 0);
            DataStorage.UserTools.MediumCount--;
        }
        else
        {
            _ship.Exp += DataStorage.GetConstant("ToolsBigExp", 0);
            DataStorage.UserTools.BigCount--;
        }

        // GetExp() is read again after each Level increment, so a large gain can raise several
        // levels. Example: Exp 150 against a threshold of 100 becomes Exp 50 and Level+1 with 3
        // more talents; the loop then stops if 50 is below the next threshold.
        while (!DataStorage.IsLastShipLevel(_ship) && _ship.Exp >= _ship.GetExp().Exp)
        {
            _ship.Exp -= _ship.GetExp().Exp;
            _ship.Level++;
            _ship.Talents += 3;
        }

        // At the last level, experience is capped at that level's threshold instead of carrying
        // over.
        if (DataStorage.IsLastShipLevel(_ship)) _ship.Exp = Math.Min(_ship.Exp, _ship.GetExp().Exp);


        base.DoIt();
    }
}

internal class CmdSpeedupUpgrade : NetCommand
{
    private readonly StaticData.BuildingType _type;
    private readonly int _remain;

    private readonly Action<UserData.UserBuilding, StaticData.BuildingType> _onBuildingChanged;
    /// <summary>
    /// Holds the building's timer from before the speedup so Undo can put it back.
    /// </summary>
    private int _storeTimer;

    public CmdSpeedupUpgrade(StaticData.BuildingType type, int remain, Action<UserData.UserBuilding, StaticData.BuildingType> onBuildingChanged)
    {
        _type = type;
        _remain = remain;
        _onBuildingChanged = onBuildingChanged;
    }

    public override void DoIt()
    {
        var building = DataStorage.UserBuildings.Buildings.FirstOrDefault(x => x.Type == _type);
        if (building == null) return;
        // A speedup needs a next-level model to exist; without one nothing is changed or sent.
        var model = DataStorage.Buildings.Values.FirstOrDefault(x => x.Type == _type && x.Level == building.Level + 1);
        if (model == null) return;

        building.Level++;
        DataStorage.UserRes.Real -= _remain;

        // An Armory change sets NeedLock.
        if (_type == StaticData.BuildingType.Armory)
            NeedLock = true;

        _storeTimer = building.Timer;
        building.Timer = 0;

        _onBuildingChanged(building, _type);
        base.DoIt();

        if (!Tutorial.Instance.IsMainTutorial)
            GoogleAnalytics.Client.SendEventHit("expense", "building_speedup", string.Empty, _remain);
    }

    /// <summary>
    /// After DoIt, the building already sits at the raised level, so the model lookup here matches
    /// the current Level before it is lowered again.
    /// </summary>
    public override void Undo()
    {
        base.Undo();
        var building = DataStorage.UserBuildings.Buildings.FirstOrDefault(x => x.Type == _type);
        if (building == null) return;
        var model = DataStorage.Buildings.Values.FirstOrDefault(x => x.Type == _type && x.Level == building.Level);
        if (model == null) return;

        building.Level--;
        DataStorage.UserRes.Real += _remain;
        building.Timer = _storeTimer;

        _onBuildingChanged(building, _type);
    }

    public override string GetUrl()
    {
        return "user/buildings/speedup/" + _type;
    }

    public override void OnComplete(JSONNode answer)
    {
        if (answer["UserBuilding"] != null)
        {
            var t = answer["UserBuilding"].GetEnum("Type", StaticData.BuildingType.None);
            var building = DataStorage.UserBuildings.Buildings.FirstOrDefault(x => x.Type == t);
            if (building != null)
                building.Update(answer["UserBuilding"]);
        }

        // For the Armory, support data is also refreshed with a separate request.
        if (_type == StaticData.BuildingType.Armory)
        {
            new CmdUserRefreshSupport().DoIt();
            base.OnComplete(answer);
        }
        else
            base.OnComplete(answer);
    }
}

internal class CmdSupportRecharge : NetCommand
{
    private bool _real;
    private UserData.UserSupport _support;

    public CmdSupportRecharge(UserData.UserSupport support, bool real)
    {
        _support = support;
        _real = real;
    }

    public override string GetUrl()
    {
        // "/2" selects payment in crystals and "/1" payment in wood, stone and gold, matching the
        // branch taken in DoIt.
        return "armory/buy/" + _support.Support + (_real ? "/2" : "/1");
    }

    public override void DoIt()
    {
        var model = DataStorage.Supports[_support.Support];
        // Only the missing charges are paid for. Example: capacity 10, count 4, RealCost 2 gives
        // diff 6 and costs 12 crystals.
        var diff = model.Capacity - _support.Count;
        _support.Count = model.Capacity;
        if (_real)
            DataStorage.UserRes.Real -= diff*model.RealCost;
        else
        {
            DataStorage.UserRes.Wood -= diff*model.WoodCost;
            DataStorage.UserRes.Stone -= diff*model.StoneCost;
            DataStorage.UserRes.Gold -= diff*model.GoldCost;
        }

        base.DoIt();

        if (_real)
            GoogleAnalytics.Client.SendEventHit("expense", "support_buy", string.Empty, diff*model.RealCost);
    }
}


internal class CmdTutorialSetStep : NetCommand
{
    private readonly String _newStep;

    public CmdTutorialSetStep(String step)
    {
        _newStep = step;
    }

    public override string GetUrl()
    {
        return "tutorial/set/" + _newStep;
    }

    public override void DoIt()
    {
        // The step is stored locally only after base.DoIt.
        base.DoIt();
        DataStorage.UserInfo.Tutor = _newStep;
    }
}


internal class CmdUnitEquip : NetCommand
{
    private readonly UserData.UserEquip _equip;
    private readonly int _slot;
    private readonly UserData.UserUnit _unit;

    public CmdUnitEquip(UserData.UserUnit unit, UserData.UserEquip equip, int slot)
    {
        _unit = unit;
        _equip = equip;
        _slot = slot;
    }

    public override string GetUrl()
    {
        // A null equip is sent as id 0.
        var id = _equip != null ? _equip.ID : 0;
        return "equip/wear/" + id + "/" + _unit.ID + "/" + _slot;
    }

    public override void DoIt()
    {
        // Slots 1, 2 and 3 map to MainHand, OffHand and Cloth. A null equip stores 0. Any other
        // slot number changes nothing locally, but the request is still sent.
        if (_slot == 1)
        {
            _unit.MainHand = _equip != null ? _equip.ID : 0;
        }
        else if (_slot == 2)
        {
            _unit.OffHand = _equip != null ? _equip.ID : 0;
        }
        else if (_slot == 3)
        {
            _unit.Cloth = _equip != null ? _equip.ID : 0;
        }

        base.DoIt();

        // Marks the equip side tutorial as complete the first time any item is equipped.
        if (!Tutorial.IsDopTutorComplete(DopTutors.Equip))
            Tutorial.SetDopTutorCompleted(DopTutors.Equip);
    }
}


internal class CmdUnitRes : NetCommand
{
    private readonly bool _real;
    private readonly UserData.UserUnit _unit;
    /// <summary>
    /// The unit model is captured in the constructor, so Undo refunds the same price that DoIt
    /// charged.
    /// </summary>
    private StaticData.UnitModel _model;

    public CmdUnitRes(UserData.UserUnit unit, bool real)
    {
        _unit = unit;
        _real = real;
        _model = DataStorage.Units[_unit.Unit];
    }

    public override string GetUrl()
    {
        return "voodoo/res/" + _unit.ID + (_real ? "/2" : "/1");
    }

    public override void DoIt()
    {
        _unit.Cadaver = false;
        if (_real)
            DataStorage.UserRes.Real -= _model.ResPriceCrystals;
        else
            DataStorage.UserRes.Gold -= _model.ResPriceGold;
        base.DoIt();

        if (_real)
            GoogleAnalytics.Client.SendEventHit("expense", "resurection", string.Empty, _model.ResPriceCrystals);
    }

    public override void Undo()
    {
        _unit.Cadaver = true;
        if (_real)
            DataStorage.UserRes.Real += _model.ResPriceCrystals;
        else
            DataStorage.UserRes.Gold += _model.ResPriceGold;
        base.Undo();
    }
}


internal class CmdUnitResetAbils : NetCommand
{
    /// <summary>
    /// These two lists are parallel: index i holds the avatar and the level that avatar had before
    /// the reset.
    /// </summary>
    private readonly List<int> _oldAvatars = new List<int>();
    private readonly List<int> _oldLevels = new List<int>();
    private readonly UserData.UserUnit _unit;
    private int _oldTalents;

    public CmdUnitResetAbils(UserData.UserUnit unit)
    {
        _unit = unit;
    }

    public override string GetUrl()
    {
        return "user/units/" + _unit.ID + "/reset";
    }

    public override void DoIt()
    {
        foreach (var a in DataStorage.UserHeroAbilities.HeroAbilities)
        {
            if (a.UserUnit != _unit.ID) continue;

            var cur = DataStorage.Abilities[a.Ability];

            // Each of the unit's abilities is replaced with the level-1 ability of the same
            // avatar. Abilities with no level-1 entry are left alone and not recorded.
            var first = DataStorage.Abilities.Values.FirstOrDefault(x => x.Level == 1 && x.Avatar == cur.Avatar);
            if (first != null)
            {
                a.Ability = first.ID;
                _oldLevels.Add(cur.Level);
                _oldAvatars.Add(cur.Avatar);
            }
        }

        var model = DataStorage.Units[_unit.Unit];
        // The price is the constant times the unit level minus one, with 1 passed as its default.
        // Example: unit level 4 costs 3 crystals, and talents become 15 plus the talents bought.
        var price = DataStorage.GetConstant("TalentsResetPricePerLevel", 1)*(model.Level - 1);
        DataStorage.UserRes.Real -= price;

        _oldTalents = _unit.Talents;
        _unit.Talents = (model.Level - 1)*5 + _unit.BoughtTalents;

        base.DoIt();

        GoogleAnalytics.Client.SendEventHit("expense", "unit_reset", string.Empty, price);
    }

    public override void Undo()
    {
        foreach (var a in DataStorage.UserHeroAbilities.HeroAbilities)
        {
            if (a.UserUnit != _unit.ID) continue;

            var cur = DataStorage.Abilities[a.Ability];

            // Only avatars recorded by DoIt are restored, using the level stored at the same
            // index.
            var idx = _oldAvatars.IndexOf(cur.Avatar);
            if (idx < 0) continue;

            var first = DataStorage.Abilities.Values.FirstOrDefault(x => x.Level == _oldLevels[idx] && x.Avatar == cur.Avatar);
            if (first != null)
                a.Ability = first.ID;
        }

        var model = DataStorage.Units[_unit.Unit];
        var price = DataStorage.GetConstant("TalentsResetPricePerLevel", 1)*(model.Level - 1);
        DataStorage.UserRes.Real += price;

        _unit.Talents = _oldTalents;

        base.Undo();
    }
}


internal class CmdUnitUpAbils : NetCommand
{
    private readonly List<int> _avatars;
    private readonly UserData.UserUnit _unit;

    public CmdUnitUpAbils(UserData.UserUnit unit, IList<int> avatars)
    {
        _unit = unit;
        _avatars = avatars.ToList();
    }

    public override string GetUrl()
    {
        // Avatars are joined with colons; for example, [3, 7] gives "3:7".
        var avs = string.Empty;
        foreach (var avatar in _avatars)
        {
            if (avs.Length > 0) avs += ":";
            avs += avatar;
        }

        return "user/units/" + _unit.ID + "/talents/" + avs;
    }

    public override void DoIt()
    {
        var abils = DataStorage.UserHeroAbilities.HeroAbilities.Where(x => x.UserUnit == _unit.ID).ToList();
        // Each listed avatar raises its ability one level. An avatar listed twice is raised twice,
        // because u.Ability is re-read on each pass. First needs a next-level ability to exist for
        // that avatar.
        foreach (var a in _avatars)
        {
            var avatar = a;
            var u = abils.FirstOrDefault(x => DataStorage.Abilities[x.Ability].Avatar == avatar);
            if (u == null) continue;

            var model = DataStorage.Abilities[u.Ability];
            // The cost is level/2 + 1 in integer division: 1 for level 1, 2 for levels 2 and 3, 3
            // for level 4.
            var price = model.Level/2 + 1;
            _unit.Talents -= price;

            u.Ability = DataStorage.Abilities.Values.First(x => x.Avatar == avatar && x.Level == model.Level + 1).ID;
        }

        base.DoIt();
    }

    public override void Undo()
    {
        var abils = DataStorage.UserHeroAbilities.HeroAbilities.Where(x => x.UserUnit == _unit.ID).ToList();
        foreach (var a in _avatars)
        {
            var avatar = a;
            var u = abils.FirstOrDefault(x => DataStorage.Abilities[x.Ability].Avatar == avatar);
            if (u == null) continue;

            var model = DataStorage.Abilities[u.Ability];
            // Here model is the raised level, so (level-1)/2 + 1 equals the price DoIt charged.
            // Example: raising from 3 to 4 cost 3/2+1 = 2, and the refund from level 4 is 3/2+1 =
            // 2.
            var price = (model.Level - 1)/2 + 1;
            _unit.Talents += price;

            u.Ability = DataStorage.Abilities.Values.First(x => x.Avatar == avatar && x.Level == model.Level - 1).ID;
        }

        base.Undo();
    }
}


internal class CmdUpgradeBuilding : NetCommand
{
    private readonly StaticData.BuildingType _type;
    private readonly bool _real;
    private readonly Action<UserData.UserBuilding, StaticData.BuildingType> _onBuildingChanged;

    public CmdUpgradeBuilding(StaticData.BuildingType type, bool real, Action<UserData.UserBuilding, StaticData.BuildingType> onBuildingChanged)
    {
        _type = type;
        _real = real;
        _onBuildingChanged = onBuildingChanged;
    }

    public override void DoIt()
    {
        var building = DataStorage.UserBuildings.Buildings.FirstOrDefault(x => x.Type == _type);
        if (building == null) return;
        var model = DataStorage.Buildings.Values.FirstOrDefault(x => x.Type == _type && x.Level == building.Level + 1);
        if (model == null) return;

        // Paying in crystals raises the level at once. Paying in resources leaves the level
        // unchanged and sets Timer to the current Unix time plus the build time plus 5 seconds.
        if (_real)
        {
            building.Level++;
            DataStorage.UserRes.Real -= model.RealCost;
            if (_type == StaticData.BuildingType.Armory)
                NeedLock = true;
        }
        else
        {
            DataStorage.UserRes.Gold -= model.GoldCost;
            DataStorage.UserRes.Stone -= model.StoneCost;
            DataStorage.UserRes.Wood -= model.WoodCost;
            building.Timer = (int) (UnixTimeStamp.TimeStamp + model.BuildingTime + 5);
        }

        _onBuildingChanged(building, _type);
        base.DoIt();

        if (_real && !Tutorial.Instance.IsMainTutorial)
            GoogleAnalytics.Client.SendEventHit("expense", "building_upgrade", string.Empty, model.RealCost);
    }

    public override string GetUrl()
    {
        return "user/buildings/upgrade/" + _type + (_real ? "/2" : "/1");
    }

    public override void OnComplete(JSONNode answer)
    {
        if (answer["UserBuilding"] != null)
        {
            var t = answer["UserBuilding"].GetEnum("Type", StaticData.BuildingType.None);
            var building = DataStorage.UserBuildings.Buildings.FirstOrDefault(x => x.Type == t);
            if (building != null)
            {
                building.Update(answer["UserBuilding"]);
                // Three seconds are added to any running timer taken from the server answer.
                if (building.Timer > 0)
                    building.Timer += 3;
            }
        }

        if (_type == StaticData.BuildingType.Armory)
        {
            new CmdUserRefreshSupport().DoIt();
            base.OnComplete(answer);
        }
        else
            base.OnComplete(answer);
    }
}

internal class CmdUpgradeSupport : NetCommand
{
    private SupportModel _model;
    private bool _real;
    private UserData.UserSupport _support;

    public CmdUpgradeSupport(SupportModel model, bool real)
    {
        _model = model;
        // The user's support entry is looked up once, at construction, by the model's ID.
        _support = DataStorage.UserSupports.Support.FirstOrDefault(x => x.Support == _model.ID);
        _real = real;
    }

    public override string GetUrl()
    {
        return "armory/upgrade/" + _support.ID + (_real ? "/2" : "/1");
    }

    public override void DoIt()
    {
        // Nothing is charged or sent unless a next level exists for the same avatar.
        var next = DataStorage.Supports.Values.FirstOrDefault(x => x.Avatar == _model.Avatar && x.Level == _model.Level + 1);
        if (next != null)
        {
            _support.Support = next.ID;
            // The resource price is the largest of the three costs, times capacity, times a
            // coefficient, rounded. Example: wood 0, stone 5, gold 3, capacity 10, coefficient 1
            // gives 50. It is charged to the first non-zero cost among wood, stone and gold, so
            // here it is charged to stone.
            var resourcesPrice = Math.Max(Math.Max(next.WoodCost, next.StoneCost), next.GoldCost);
            var resourcesPriceFull = Mathf.RoundToInt(resourcesPrice * next.Capacity * DataStorage.GetConstant("SupportUpgradeResourcesCoef", 1f));
            var realPriceFull = Mathf.RoundToInt(next.RealCost * next.Capacity * DataStorage.GetConstant("SupportUpgradeRealCoef", 1f));
            if (_real)
                DataStorage.UserRes.Real -= realPriceFull;
            else if(next.WoodCost > 0) 
                DataStorage.UserRes.Wood -= resourcesPriceFull;
            else if (next.StoneCost > 0)
                DataStorage.UserRes.Stone -= resourcesPriceFull;
            else
                DataStorage.UserRes.Gold -= resourcesPriceFull;
            base.DoIt();

            if (_real)
                GoogleAnalytics.Client.SendEventHit("expense", "building_upgrade", string.Empty, realPriceFull);
        }
    }
}

internal class CmdUserRefreshBuildings : NetCommand
{
    public override string GetUrl()
    {
        return "user/buildings";
    }

    public override void OnComplete(JSONNode answer)
    {
        // The base handler runs before the building data is replaced with the answer.
        base.OnComplete(answer);
        DataStorage.UserBuildings.Update(answer);
    }
}

internal class CmdUserRefreshSupport : NetCommand
{
    public override string GetUrl()
    {
        return "user/support";
    }

    public override void OnComplete(JSONNode answer)
    {
        base.OnComplete(answer);
        DataStorage.UserSupports.Update(answer);
    }
}

namespace CommandAnswers
{
    public class BaseAnswer
    {
        /// <summary>
        /// Starts as an empty string rather than null.
        /// </summary>
        public string Error = string.Empty;
    }

    public class ServerGetTimeAnswer
    {
        public uint Time;
    }
}
