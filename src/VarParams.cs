/*
 * Shows stats as rows of an icon and text. Rows are clones of a template child named "item" and
 * are kept in a pool. Each Setup method counts an index up from 0 and asks GetLine for a row
 * whenever it has something to show. At the end it calls HideLines, which hides the rows that a
 * longer earlier listing left behind. The GetValue overloads format ": value" and add the change
 * to a next value in green. Awake must run before any Setup call, because GetLine clones the
 * template that Awake finds.
 */
using System.Collections.Generic;
using UnityEngine;

class VarParams : MonoBehaviour
{
    private GameObject _sample;
    /// <summary>
    /// The pool of rows, where list position is display position. Rows are only ever hidden, never
    /// removed, so later listings reuse them.
    /// </summary>
    private readonly List<ParamLine> _lines = new List<ParamLine>();

    private void Awake()
    {
        if (_sample != null) return;

        // GetLine clones this child for every new row, and Hide keeps it inactive.
        _sample = Helper.GetChild<RectTransform>(gameObject, "item").gameObject;
    }

    /// <summary>
    /// Returns row idx and makes it visible. Every caller here asks for 0, 1, 2 and so on in order.
    /// So an index that is not pooled yet always equals _lines.Count, and the appended clone lands
    /// at exactly that position.
    /// </summary>
    private ParamLine GetLine(int idx)
    {
        if (_lines.Count > idx)
        {
            _lines[idx].Visible = true;
            return _lines[idx];
        }

        // The template is turned on only while it is cloned, so the copy comes from an active
        // object. It is then turned off again so the template itself never shows as a row.
        _sample.SetActive(true);
        var obj = Helper.Clone(_sample);
        var line = new ParamLine(obj);
        _sample.SetActive(false);
        _lines.Add(line);

        return line;
    }

    public void Hide()
    {
        HideLines(0);
        _sample.SetActive(false);
    }

    /// <summary>
    /// The green part is the difference, not the next value. For example, val 10 and nextVal 15
    /// give ": 10 &lt;color=green&gt;", then Helper.Signed(5), then "&lt;/color&gt;". Equal values
    /// give the first part alone. signed also passes val itself through Helper.Signed.
    /// </summary>
    private string GetValue(int val, int nextVal, bool signed)
    {
        if (signed)
        {
            return val == nextVal ? ": " + Helper.Signed(val) : ": " + Helper.Signed(val) + " <color=green>" + Helper.Signed(nextVal - val) + "</color>";
        }

        return val == nextVal ? ": " + val : ": " + val + " <color=green>" + Helper.Signed(nextVal - val) + "</color>";
    }

    /// <summary>
    /// rnd is a spread on both sides of val, so val 10 with rnd 2 shows "8-12". rnd 0 falls back to
    /// the single-value form. The green part is still nextVal - val.
    /// </summary>
    private string GetValue(int val, int rnd, int nextVal, bool signed)
    {
        if (rnd == 0)
        {
            return GetValue(val, nextVal, signed);
        }

        if (signed)
        {
            return val == nextVal ? ": " + Helper.Signed(val - rnd) + "-" + (val + rnd) : ": " + Helper.Signed(val - rnd) + "-" + (val + rnd) + " <color=green>" + Helper.Signed(nextVal - val) + "</color>";
        }

        return val == nextVal ? ": " + (val - rnd) + "-" + (val + rnd) : ": " + (val - rnd) + "-" + (val + rnd) + " <color=green>" + Helper.Signed(nextVal - val) + "</color>";
    }

    /// <summary>
    /// Here nextVal itself is printed in green, and it is left out when within 0.001 of zero. The
    /// "##.##" format keeps at most two decimals and drops a leading zero, so 0.5 prints as ".5".
    /// </summary>
    private string GetValue(float min, float max, float nextVal)
    {
        return Helper.IsEqual(nextVal, 0f, 0.001f) ? ": " + min.ToString("##.##") + "-" + max.ToString("##.##") : ": " + min.ToString("##.##") + "-" + max.ToString("##.##") + " <color=green>" + nextVal.ToString("##.##") + "</color>";
    }

    /// <summary>
    /// Writes one buff stat into line and returns true only if it wrote something, which tells the
    /// caller to fetch a fresh row. On false, line stays free for the next stat. A None type never
    /// writes. A None stat shows the buff type name alone, unless skipNone (passed for stats 2 and
    /// 3) or onlyValues is set. A stat not listed below is still written, with its label and an
    /// empty icon name.
    /// </summary>
    private bool SetupBuffLine(ParamLine line, StaticData.BuffType type, StaticData.BuffStat stat, float val, float nextVal, bool skipNone, float damageK = 1f, bool onlyValues = false)
    {
        if (type == StaticData.BuffType.None) return false;
        if (stat == StaticData.BuffStat.None)
        {
            if (!skipNone && !onlyValues)
            {
                line.Setup(StaticData.Language.Get("buff_type_" + type.ToString().ToLower()), "buff_type");
            }

            return !skipNone && !onlyValues;
        }

        // Flat stats round to whole units. Fractions are also scaled by 100 for percent display,
        // so a crit value of 0.15 becomes 15.
        var iVal = Mathf.RoundToInt(val);
        var ivVal = Mathf.RoundToInt(val * 100);
        var iNextVal = Mathf.RoundToInt(nextVal);
        var ivNextVal = Mathf.RoundToInt(nextVal * 100);

        var iconName = string.Empty;
        var text = StaticData.Language.Get("buff_stat_" + stat.ToString().ToLower());

        // Stun and Throw rows carry no number. With an Immune buff, the type label is put in
        // front, as "<immune label>: <stun label>".
        if (stat == StaticData.BuffStat.Stun || stat == StaticData.BuffStat.Throw)
        {
            if (onlyValues) return false;

            iconName = "buff_type";
            if (type == StaticData.BuffType.Immune)
            {
                text = StaticData.Language.Get("buff_type_" + type.ToString().ToLower()) + ": " + text;
            }
        }
        else if (stat == StaticData.BuffStat.CritChance)
        {
            iconName = "crit";
            text += GetValue(ivVal, ivNextVal, true) + "%";
        }
        else if (stat == StaticData.BuffStat.Targeting || stat == StaticData.BuffStat.AbilityDamage)
        {
            // With onlyValues set, rows that show no comparable value are dropped.
            if (onlyValues) return false;

            iconName = "overcharge";
            text += GetValue(iVal, iNextVal, true);
        }
        else if (stat == StaticData.BuffStat.Damage)
        {
            // Damage, HP and Heal rows are skipped when both the current and next values round to
            // 0.
            if (iVal == 0 && iNextVal == 0) return false;

            iconName = "damage";
            // damageK turns damage into per-second terms. SetupEquip passes 1 divided by the
            // attack interval, so an interval of 2 gives k 0.5, and a buff of 10 shows as 5.
            // Rounding happens before scaling, and again after it.
            text += GetValue(Mathf.RoundToInt(iVal * damageK), Mathf.RoundToInt(iNextVal * damageK), true);
        }
        else if (stat == StaticData.BuffStat.Armor)
        {
            iconName = "armor";
            text += GetValue(iVal, iNextVal, true);
        }
        else if (stat == StaticData.BuffStat.HP)
        {
            if (iVal == 0 && iNextVal == 0) return false;

            iconName = "health";
            text += GetValue(iVal, iNextVal, true);
        }
        else if (stat == StaticData.BuffStat.Heal)
        {
            if (iVal == 0 && iNextVal == 0) return false;

            iconName = "heal";
            text += GetValue(iVal, iNextVal, true);
        }
        else if (stat == StaticData.BuffStat.AttackSpeed)
        {
            iconName = "attack_speed";
            // Only the label changes with the sign here; no number is shown. A negative value
            // lowers the attack interval that SetupEquip adds it to, so it reads as the "plus"
            // text. For Speed, a positive value picks "plus".
            text = StaticData.Language.Get(val < 0f ? "buff_stat_attackspeed_plus" : "buff_stat_attackspeed_minus");
        }
        else if (stat == StaticData.BuffStat.Speed)
        {
            iconName = "speed";
            text = StaticData.Language.Get(val > 0f ? "buff_stat_speed_plus" : "buff_stat_speed_minus");
        }

        line.Setup(text, iconName);

        return true;
    }

    /// <summary>
    /// Value-only form used by SetupAbilityShort, where the icon stands in for the label. A value
    /// within 0.001 of zero leaves line untouched; a stat not listed below hides it.
    /// </summary>
    private void SetupBuffLineShort(ParamLine line, StaticData.BuffStat stat, float val)
    {
        if (Helper.IsEqual(val, 0f, 0.001f)) return;
        var iVal = Mathf.RoundToInt(val);
        var ivVal = Mathf.RoundToInt(val * 100);

        var iconName = string.Empty;
        var text = ": ";

        if (stat == StaticData.BuffStat.CritChance)
        {
            iconName = "crit";
            text += ivVal + "%";
        }
        else if (stat == StaticData.BuffStat.Damage)
        {
            iconName = "damage";
            text += Mathf.RoundToInt(iVal);
        }
        else if (stat == StaticData.BuffStat.Armor)
        {
            iconName = "armor";
            text += iVal;
        }
        else if (stat == StaticData.BuffStat.HP)
        {
            iconName = "health";
            text += iVal;
        }
        else if (stat == StaticData.BuffStat.Heal)
        {
            iconName = "heal";
            text += iVal;
        }
        else if (stat == StaticData.BuffStat.AttackSpeed)
        {
            iconName = "attack_speed";
            // This is negated and shown with two fixed decimals and the seconds label, so a buff
            // of -0.25 reads "0.25" plus that label.
            text += (-val).ToString("0.00") + StaticData.Language.Get("time_seconds");
        }
        else if (stat == StaticData.BuffStat.Speed)
        {
            iconName = "speed";
            text += val.ToString("0.00");
        }

        if (!string.IsNullOrEmpty(iconName)) line.Setup(text, iconName);
        else line.Visible = false;
    }

    /// <summary>
    /// line always holds the next unused row. It is fetched ahead and replaced only after something
    /// is written into it, so a skipped stat leaves the same row for the next one. The same value
    /// is passed as both current and next, so no green difference appears. The cooldown and charges
    /// rows always show, and the int cast truncates the cooldown, so 4.9 shows 4.
    /// </summary>
    public void Setup(SupportModel support)
    {
        var idx = 0;

        var line = GetLine(idx++);
        if (SetupBuffLine(line, support.BuffType, support.BuffStat1, support.BuffValue1, support.BuffValue1, false)) line = GetLine(idx++);
        if (SetupBuffLine(line, support.BuffType, support.BuffStat2, support.BuffValue2, support.BuffValue2, true)) line = GetLine(idx++);
        if (SetupBuffLine(line, support.BuffType, support.BuffStat3, support.BuffValue3, support.BuffValue3, true)) line = GetLine(idx++);

        if (support.Damage > 0)
        {
            line.Setup(StaticData.Language.Get("params_damage") + ": " + support.Damage, "damage");
            line = GetLine(idx++);
        }

        if (support.AoeDamage > 0)
        {
            line.Setup(StaticData.Language.Get("params_damage_aoe") + ": " + support.AoeDamage, "damage_aoe");
            line = GetLine(idx++);
        }

        if (support.Heal > 0)
        {
            line.Setup(StaticData.Language.Get("params_heal") + ": " + support.Heal, "add_health");
            line = GetLine(idx++);
        }

        line.Setup(StaticData.Language.Get("params_cooldown") + ": " + (int) support.Cooldown + " " + StaticData.Language.Get("time_seconds"), "cooldown");

        line = GetLine(idx++);
        line.Setup(StaticData.Language.Get("params_charges") + ": " + support.Capacity, "charges");

        // Hides the rows still pooled from a longer earlier listing.
        while (idx < _lines.Count)
        {
            _lines[idx++].Visible = false;
        }
    }

    /// <summary>
    /// An upgrade preview with the same rows as the single-model Setup, each followed by the green
    /// change to nextSupport. Which rows appear, and their buff stats and type, depend only on
    /// support, so a value that is 0 now is not listed even if nextSupport raises it. The cooldown
    /// here is rounded instead of truncated.
    /// </summary>
    public void Setup(SupportModel support, SupportModel nextSupport)
    {
        var idx = 0;

        var line = GetLine(idx++);
        if (SetupBuffLine(line, support.BuffType, support.BuffStat1, support.BuffValue1, nextSupport.BuffValue1, false)) line = GetLine(idx++);
        if (SetupBuffLine(line, support.BuffType, support.BuffStat2, support.BuffValue2, nextSupport.BuffValue2, true)) line = GetLine(idx++);
        if (SetupBuffLine(line, support.BuffType, support.BuffStat3, support.BuffValue3, nextSupport.BuffValue3, true)) line = GetLine(idx++);

        if (support.Damage > 0)
        {
            line.Setup(StaticData.Language.Get("params_damage") + GetValue(support.Damage, nextSupport.Damage, false), "damage");
            line = GetLine(idx++);
        }

        if (support.AoeDamage > 0)
        {
            line.Setup(StaticData.Language.Get("params_damage_aoe") + GetValue(support.AoeDamage, nextSupport.AoeDamage, false), "damage_aoe");
            line = GetLine(idx++);
        }

        if (support.Heal > 0)
        {
            line.Setup(StaticData.Language.Get("params_heal") + GetValue(support.Heal, nextSupport.Heal, false), "add_health");
            line = GetLine(idx++);
        }

        line.Setup(StaticData.Language.Get("params_cooldown") + GetValue(Mathf.RoundToInt(support.Cooldown), Mathf.RoundToInt(nextSupport.Cooldown), false) + " " + StaticData.Language.Get("time_seconds"), "cooldown");

        line = GetLine(idx++);
        line.Setup(StaticData.Language.Get("params_charges") + GetValue(support.Capacity, nextSupport.Capacity, false), "charges");

        while (idx < _lines.Count)
        {
            _lines[idx++].Visible = false;
        }
    }

    /// <summary>
    /// A null equip hides every row. For a hand item with a default weapon, k is 1 over the attack
    /// interval. For example, burst delays of 1 and 2 average 1.5, an item attack-speed buff of 0.5
    /// makes it 2, so k is 0.5. Upgrade 6 plus BonusUpgrade 2 then shows a dps of 4.
    /// </summary>
    public void SetupEquip(EquipModel equip, StaticData.WeaponModel defWeapon)
    {
        var idx = 0;

        if (equip != null)
        {
            var k = 1f;
            if (defWeapon != null)
            {
                var speed = 0.5f * (defWeapon.BurstDelayMin + defWeapon.BurstDelayMax);
                speed += GetBuffStatValF(equip, StaticData.BuffStat.AttackSpeed);
                k = 1f / speed;
            }

            var line = GetLine(idx++);

            if (SetupBuffLine(line, equip.BuffType, equip.BafStat1, equip.BuffValue1, equip.BuffValue1, false, k)) line = GetLine(idx++);
            if (SetupBuffLine(line, equip.BuffType, equip.BuffStat2, equip.BuffValue2, equip.BuffValue2, true, k)) line = GetLine(idx++);

            // The damage or defence row goes into the row left open after the buffs. The armor
            // value is not scaled by k.
            if (equip.Type == StaticData.EquipType.MainHand || equip.Type == StaticData.EquipType.OffHand)
            {
                var dmg = Mathf.RoundToInt((equip.Upgrade + equip.BonusUpgrade) * k);
                line.Setup(StaticData.Language.Get("unit_params_dps") + ": " + Helper.Signed(dmg), "damage");
            }
            else if (equip.Type == StaticData.EquipType.Armor)
            {
                line.Setup(StaticData.Language.Get("params_defence") + ": " + Helper.Signed(equip.Upgrade + equip.BonusUpgrade), "armor");
            }
        }

        HideLines(idx);
    }

    /// <summary>
    /// Rows from idx to the end are hidden but kept for reuse. Nothing happens when idx is at or
    /// past the pool size.
    /// </summary>
    private void HideLines(int idx)
    {
        while (idx < _lines.Count)
        {
            _lines[idx++].Visible = false;
        }
    }

    /// <summary>
    /// A full ability description: class, buffs, type, then lifetime, cooldown or chance, burst
    /// size, damage and its type, AoE damage and heal. Each of these rows appears only when its
    /// condition holds. A null ability hides the whole list.
    /// </summary>
    public void SetupAbility(StaticData.AbilityModel ability, StaticData.UnitModel owner)
    {
        if (ability == null)
        {
            Hide();
            return;
        }

        var idx = 0;

        var line = GetLine(idx++);
        var aClass = ability.Class.ToString();
        // For aura buffs, the class label key becomes "ability_class_Aura", whatever Class holds.
        if (ability.BuffType == StaticData.BuffType.Aura) aClass = "Aura";
        line.Setup(StaticData.Language.Get("params_ability_class") + ": " + StaticData.Language.Get("ability_class_" + aClass), "ability_class");

        // The row is fetched before the buffs are tried. If none of them writes to it, the type
        // row below reuses it.
        line = GetLine(idx++);
        var hasBuff = false;
        if (SetupBuffLine(line, ability.BuffType, ability.BuffStat1, ability.BuffValue1, ability.BuffValue1, false))
        {
            hasBuff = true;
            line = GetLine(idx++);
        }

        if (SetupBuffLine(line, ability.BuffType, ability.BuffStat2, ability.BuffValue2, ability.BuffValue2, true))
        {
            hasBuff = true;
            line = GetLine(idx++);
        }

        if (SetupBuffLine(line, ability.BuffType, ability.BuffStat3, ability.BuffValue3, ability.BuffValue3, true))
        {
            hasBuff = true;
            line = GetLine(idx++);
        }

        line.Setup(StaticData.Language.Get("params_ability_type") + ": " + StaticData.Language.Get("ability_type_" + ability.AbilityType), "ability_type");

        var lifeTime = Mathf.RoundToInt(ability.LifeTime);
        // The lifetime row needs at least one buff, and a rounded lifetime from 2 to 899 seconds.
        // A lifetime of 1.4 rounds to 1 and is not shown.
        if (hasBuff && lifeTime > 1 && lifeTime < 900)
        {
            line = GetLine(idx++);
            line.Setup(StaticData.Language.Get("params_lifetime") + GetValue(lifeTime, lifeTime, false) + StaticData.Language.Get("time_seconds"), "timer");
        }

        // A cooldown takes priority over the passive chance. A chance of 1 or more shows no row,
        // and 0.25 shows 25%.
        if (ability.Cooldown > 0)
        {
            line = GetLine(idx++);
            line.Setup(StaticData.Language.Get("params_cooldown") + GetValue(ability.Cooldown, ability.Cooldown, false) + StaticData.Language.Get("time_seconds"), "cooldown");
        }
        else if (ability.PassiveChance < 1f)
        {
            line = GetLine(idx++);
            var ch = Mathf.RoundToInt(ability.PassiveChance * 100);
            line.Setup(StaticData.Language.Get("params_chance") + GetValue(ch, ch, false) + "%", "chance");
        }

        if (ability.BurstSize1 > 1)
        {
            line = GetLine(idx++);
            line.Setup(StaticData.Language.Get("params_burstsize") + GetValue(ability.BurstSize1, ability.BurstSize1, false), "charges");
        }

        if (ability.Damage > 0f)
        {
            line = GetLine(idx++);
            line.Setup(StaticData.Language.Get("params_damage") + ": " + Mathf.RoundToInt(ability.Damage), "damage");

            if (ability.DamageType != StaticData.DamageType.None && owner != null)
            {
                // The owner's default main-hand weapon is looked up only here, so that
                // GetDamageType can resolve a Weapon damage type. A DefaultMainHand of 0 means
                // there is none.
                var weapon = owner.DefaultMainHand > 0 ? DataStorage.Weapons[owner.DefaultMainHand] : null;
                line = GetLine(idx++);
                line.Setup(StaticData.Language.Get("unit_params_damage_type") + ": " + GetDamageType(ability.DamageType, weapon), "damage_type");
            }
        }

        if (ability.AoeDamage > 0f)
        {
            line = GetLine(idx++);
            line.Setup(StaticData.Language.Get("params_damage_aoe") + ": " + ability.AoeDamage, "damage_aoe");
        }

        if (ability.Heal > 0f)
        {
            line = GetLine(idx++);
            line.Setup(StaticData.Language.Get("params_heal") + ": " + ability.Heal, "add_health");
        }

        HideLines(idx);
    }

    /// <summary>
    /// A compact form with icon and value only. It has no class, type or damage-type rows. Buffs
    /// are chosen by value rather than by type: each buff value not within 0.001 of zero takes a
    /// row, and an unlisted stat still uses up an index but its row is hidden. The remaining rows
    /// follow the same rules as SetupAbility.
    /// </summary>
    public void SetupAbilityShort(StaticData.AbilityModel ability, StaticData.UnitModel owner)
    {
        if (ability == null)
        {
            Hide();
            return;
        }

        var idx = 0;

        // No row is fetched ahead here, because every row in this method is fetched just before it
        // is filled.
        ParamLine line;

        var hasBuff = false;
        if (!Helper.IsEqual(ability.BuffValue1, 0f, 0.001f))
        {
            hasBuff = true;
            line = GetLine(idx++);
            SetupBuffLineShort(line, ability.BuffStat1, ability.BuffValue1);
        }

        if (!Helper.IsEqual(ability.BuffValue2, 0f, 0.001f))
        {
            hasBuff = true;
            line = GetLine(idx++);
            SetupBuffLineShort(line, ability.BuffStat2, ability.BuffValue2);
        }

        if (!Helper.IsEqual(ability.BuffValue3, 0f, 0.001f))
        {
            hasBuff = true;
            line = GetLine(idx++);
            SetupBuffLineShort(line, ability.BuffStat3, ability.BuffValue3);
        }

        var lifeTime = Mathf.RoundToInt(ability.LifeTime);
        if (hasBuff && lifeTime > 1 && lifeTime < 900)
        {
            line = GetLine(idx++);
            line.Setup(": " + lifeTime + StaticData.Language.Get("time_seconds"), "timer");
        }

        if (ability.Cooldown > 0)
        {
            line = GetLine(idx++);
            // The cooldown is printed as stored, with no GetValue formatting.
            line.Setup(": " + ability.Cooldown + StaticData.Language.Get("time_seconds"), "cooldown");
        }
        else if (ability.PassiveChance < 1f)
        {
            line = GetLine(idx++);
            var ch = Mathf.RoundToInt(ability.PassiveChance * 100);
            line.Setup(": " + ch + "%", "chance");
        }

        if (ability.BurstSize1 > 1)
        {
            line = GetLine(idx++);
            line.Setup(": " + ability.BurstSize1, "charges");
        }

        if (ability.Damage > 0f)
        {
            line = GetLine(idx++);
            line.Setup(": " + Mathf.RoundToInt(ability.Damage), "damage");
        }

        if (ability.AoeDamage > 0f)
        {
            line = GetLine(idx++);
            line.Setup(": " + ability.AoeDamage, "damage_aoe");
        }

        if (ability.Heal > 0f)
        {
            line = GetLine(idx++);
            line.Setup(": " + ability.Heal, "add_health");
        }

        HideLines(idx);
    }

    /// <summary>
    /// Each matching value is rounded before it is added, so two buffs of 0.4 sum to 0. A null
    /// equip gives 0.
    /// </summary>
    private int GetBuffStatVal(EquipModel equip, StaticData.BuffStat stat)
    {
        if (equip == null) return 0;
        var res = 0;
        if (equip.BafStat1 == stat) res += Mathf.RoundToInt(equip.BuffValue1);
        if (equip.BuffStat2 == stat) res += Mathf.RoundToInt(equip.BuffValue2);
        return res;
    }

    /// <summary>
    /// Values are summed unrounded, so a fractional attack-speed buff such as -0.25 counts in full.
    /// </summary>
    private float GetBuffStatValF(EquipModel equip, StaticData.BuffStat stat)
    {
        if (equip == null) return 0f;
        var res = 0f;
        if (equip.BafStat1 == stat) res += equip.BuffValue1;
        if (equip.BuffStat2 == stat) res += equip.BuffValue2;
        return res;
    }

    /// <summary>
    /// A Weapon damage type is replaced by the weapon's own type before the "dmg_type_" label key
    /// is built.
    /// </summary>
    private string GetDamageType(StaticData.DamageType dmgType, StaticData.WeaponModel weapon)
    {
        if (dmgType == StaticData.DamageType.Weapon) dmgType = weapon.DamageType;
        return StaticData.Language.Get("dmg_type_" + dmgType);
    }

    /// <summary>
    /// A unit stat sheet that shows each base value and the green gain from equipped items. Item
    /// ids in userUnit are looked up in the user inventory and then in the equipment table.
    /// Off-hand equipment counts only when the unit has a default off-hand weapon. Each weapon
    /// section shows damage per second, over the mean burst delay plus the attack-speed buffs of
    /// all three items.
    /// </summary>
    public void Setup(StaticData.UnitModel unit, UserData.UserUnit userUnit)
    {
        var weapon = unit.DefaultMainHand > 0 ? DataStorage.Weapons[unit.DefaultMainHand] : null;
        var shield = unit.DefaultOffHand > 0 ? DataStorage.Weapons[unit.DefaultOffHand] : null;

        EquipModel mainHand = null;
        if (userUnit != null && userUnit.MainHand > 0)
        {
            // Finds the inventory entry by its instance ID, then maps its Equip id to the
            // equipment definition.
            var equip = DataStorage.UserInventory.Inventory.Find(x => x.ID == userUnit.MainHand);
            mainHand = DataStorage.Equip[equip.Equip];
        }

        EquipModel offHand = null;
        if (shield != null && userUnit != null && userUnit.OffHand > 0)
        {
            var equip = DataStorage.UserInventory.Inventory.Find(x => x.ID == userUnit.OffHand);
            offHand = DataStorage.Equip[equip.Equip];
        }

        EquipModel cloth = null;
        if (userUnit != null && userUnit.Cloth > 0)
        {
            var equip = DataStorage.UserInventory.Inventory.Find(x => x.ID == userUnit.Cloth);
            cloth = DataStorage.Equip[equip.Equip];
        }

        var idx = 0;

        var line = GetLine(idx++);
        var a = GetBuffStatVal(mainHand, StaticData.BuffStat.HP) + GetBuffStatVal(offHand, StaticData.BuffStat.HP) + GetBuffStatVal(cloth, StaticData.BuffStat.HP);
        line.Setup(StaticData.Language.Get("unit_params_health") + GetValue(unit.HP, unit.HP + a, false), "health");

        line = GetLine(idx++);
        a = GetBuffStatVal(mainHand, StaticData.BuffStat.Armor) + GetBuffStatVal(offHand, StaticData.BuffStat.Armor) + GetBuffStatVal(cloth, StaticData.BuffStat.Armor);
        // Armor gains the cloth item's upgrades on top of the armor buffs from all three slots.
        if (cloth != null) a += cloth.Upgrade + cloth.BonusUpgrade;
        line.Setup(StaticData.Language.Get("unit_params_armor") + GetValue(unit.Armor, unit.Armor + a, false), "armor");

        line = GetLine(idx++);
        line.Setup(StaticData.Language.Get("params_armor_type") + ": " + StaticData.Language.Get("armor_type_" + unit.ArmorType), "armor_type");

        if (weapon != null)
        {
            // Example: burst delays 1 and 2 average 1.5, and a total attack-speed buff of -0.5
            // brings the interval to 1. With weapon damage 30 and a gain of 10, the row shows ":
            // 30" with a green difference of 10. The base value is also divided by the buffed
            // interval, so the green part reflects only the damage gains.
            var speed = 0.5f * (weapon.BurstDelayMin + weapon.BurstDelayMax);
            speed += GetBuffStatValF(mainHand, StaticData.BuffStat.AttackSpeed) + GetBuffStatValF(offHand, StaticData.BuffStat.AttackSpeed) + GetBuffStatValF(cloth, StaticData.BuffStat.AttackSpeed);

            line = GetLine(idx++);
            a = GetBuffStatVal(mainHand, StaticData.BuffStat.Damage) + GetBuffStatVal(offHand, StaticData.BuffStat.Damage) + GetBuffStatVal(cloth, StaticData.BuffStat.Damage);
            if (mainHand != null) a += mainHand.Upgrade + mainHand.BonusUpgrade;

            line.Setup(StaticData.Language.Get("unit_params_dps") + GetValue(Mathf.RoundToInt(weapon.Damage / speed), Mathf.RoundToInt((weapon.Damage + a)/speed), false), "dps");

            if (weapon.AoEDamage > 0)
            {
                line = GetLine(idx++);
                // AoE gain counts only the damage buffs, without the main-hand upgrades that were
                // added to a.
                var b = GetBuffStatVal(mainHand, StaticData.BuffStat.Damage) + GetBuffStatVal(offHand, StaticData.BuffStat.Damage) + GetBuffStatVal(cloth, StaticData.BuffStat.Damage);
                line.Setup(StaticData.Language.Get("params_damage_aoe") + GetValue(Mathf.RoundToInt(weapon.AoEDamage / speed), Mathf.RoundToInt((weapon.AoEDamage + b) / speed), false), "damage_aoe");
            }

            line = GetLine(idx++);
            line.Setup(StaticData.Language.Get("unit_params_damage_type") + ": " + GetDamageType(weapon.DamageType, weapon), "damage_type");
        }

        // The off-hand weapon gets its own rows with the same math. These use the off-hand item's
        // upgrades and the "_off" icons.
        if (shield != null)
        {
            var speed = 0.5f * (shield.BurstDelayMin + shield.BurstDelayMax);
            speed += GetBuffStatValF(mainHand, StaticData.BuffStat.AttackSpeed) + GetBuffStatValF(offHand, StaticData.BuffStat.AttackSpeed) + GetBuffStatValF(cloth, StaticData.BuffStat.AttackSpeed);

            line = GetLine(idx++);
            a = GetBuffStatVal(mainHand, StaticData.BuffStat.Damage) + GetBuffStatVal(offHand, StaticData.BuffStat.Damage) + GetBuffStatVal(cloth, StaticData.BuffStat.Damage);
            if (offHand != null) a += offHand.Upgrade + offHand.BonusUpgrade;

            line.Setup(StaticData.Language.Get("unit_params_dps") + GetValue(Mathf.RoundToInt(shield.Damage / speed), Mathf.RoundToInt((shield.Damage + a) / speed), false), "dps_off");

            if (shield.AoEDamage > 0)
            {
                line = GetLine(idx++);
                var b = GetBuffStatVal(mainHand, StaticData.BuffStat.Damage) + GetBuffStatVal(offHand, StaticData.BuffStat.Damage) + GetBuffStatVal(cloth, StaticData.BuffStat.Damage);
                line.Setup(StaticData.Language.Get("params_damage_aoe") + GetValue(Mathf.RoundToInt(shield.AoEDamage / speed), Mathf.RoundToInt((shield.AoEDamage + b) / speed), false), "damage_aoe_off");
            }

            line = GetLine(idx++);
            line.Setup(StaticData.Language.Get("unit_params_damage_type") + ": " + GetDamageType(shield.DamageType, shield), "damage_type");
        }

        HideLines(idx);
    }

    /// <summary>
    /// Two fixed rows. Chance is shown as a rounded percent, so 0.15 gives 15%. Factor uses the
    /// "#.#" format, so 1.5 prints "1.5" and 2 prints "2".
    /// </summary>
    public void SetupCrit(float chance, float factor)
    {
        var idx = 0;
        var line = GetLine(idx++);
        var iChance = Mathf.RoundToInt(chance * 100);
        line.Setup(StaticData.Language.Get("params_chance") + ": " + iChance + "%", "chance");

        line = GetLine(idx++);
        line.Setup(StaticData.Language.Get("params_crit_factor") + ": " + factor.ToString("#.#"), "crit");

        HideLines(idx);
    }
}
