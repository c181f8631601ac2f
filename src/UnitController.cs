/*
 * Runs one battle unit: it holds the unit's combat state, picks targets, fires weapons and
 * abilities, and builds BattleImpact lists that a target's ProcessingDefence and ApplyDamage then
 * consume. The constructor loads weapons, targeting weights, abilities and equipment from
 * DataStorage. StartLive must be called next to mark the unit alive and add start abilities and
 * equipment buffs. After that, DoUpdate runs once per frame: it advances delayed AoE, lifetime,
 * view-driven health, ability and buff timers and cooldowns, then chooses between an off-hand
 * attack, moving toward the main target, or a main-hand attack. Area effects leave through
 * OnCheckAoe and auras through OnApplyAura, so the owner must assign both before they fire.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Position, Radius and Height are forwarded to the UnitView, so the view must outlive the
/// controller.
/// </summary>
public class UnitController : IPlace
{
    public Team Team { get; private set; }
    /// <summary>
    /// A negative value means no time limit. At zero or more, DoUpdate counts it down and calls Die
    /// once it drops below zero. The constructor starts it at -1.
    /// </summary>
    public float LifeTime { get; set; }
    private readonly UnitView _view;
    private readonly StaticData.UnitModel _unitModel;

    /// <summary>
    /// A slot whose Weapon stays null is skipped by target search in DoUpdate.
    /// </summary>
    private readonly WeaponController _mainHand = new WeaponController();
    private readonly WeaponController _offHand = new WeaponController();

    private readonly List<AbilityController> _abilities = new List<AbilityController>();
    private readonly BuffList _buffs = new BuffList();
    /// <summary>
    /// AoE impacts whose delay is above 0.31 s wait here until DoUpdate counts them down and
    /// resolves them.
    /// </summary>
    private readonly List<DelayedAoe> _delayedAoe = new List<DelayedAoe>();

    /// <summary>
    /// Set by SetUserTarget. While it is alive, FindMainTarget keeps the current main target, and
    /// in ArenaReady mode it becomes the off-hand target.
    /// </summary>
    private UnitController _userTarget;

    /// <summary>
    /// Equipment models: Upgrade adds to weapon damage or armor, and AbilityId adds an ability in
    /// the constructor.
    /// </summary>
    private EquipModel _eqMainHand;
    private EquipModel _eqOffHand;
    private EquipModel _eqArmor;

    private AmmoController _ammo;

    private readonly StaticData.TargetingModel _targModel;

    /// <summary>
    /// Kept apart from IsDead, which only reads Health. StartLive sets it and Defeat or DoCadaver
    /// clear it, so a unit can reach zero health and still count as alive until DoUpdate handles
    /// its death.
    /// </summary>
    private bool _isAlive;
    private UnitState _state;
    /// <summary>
    /// Remaining attack animation time, set through the view's DoAttack and PlayAbility. Attacks
    /// wait until it falls below 0.01.
    /// </summary>
    private float _attackPause;
    /// <summary>
    /// Ability whose impact is resolved once the view reports the jump has ended.
    /// </summary>
    private AbilityController _jumpAbility;
    /// <summary>
    /// A positive id makes Die send CmdBattleKill outside the arena, and the id is written into
    /// both JSON reports.
    /// </summary>
    private readonly long _crewId;
    /// <summary>
    /// Raw, unscaled contribution totals. The public Does* properties and GetPointsJson scale them
    /// by BattleController.UnitsDamage.
    /// </summary>
    private int _doesDamage;
    private int _doesHeal;
    private int _doesSupport;
    private int _doesKills;

    /// <summary>
    /// Shared by every unit and parsed lazily on first use in RecalcDefDamage; -1 marks it as not
    /// yet read. If TryParse fails it writes 0, so the value is not parsed again and armor then
    /// reduces nothing.
    /// </summary>
    private static float _armorHealth = -1;

    /// <summary>
    /// ApplyAoeDamage invokes it with the impacts, this team, the origin and the delay. It then
    /// reads AoeDoesDamage and AoeDoesHeal off each impact, so whatever the handler writes there is
    /// credited to this unit.
    /// </summary>
    public Action<List<BattleImpact>, Team, Vector3, float> OnCheckAoe;
    /// <summary>
    /// Invoked with the aura buff from StartLive and Die.
    /// </summary>
    public Action<BattleBuff, UnitController> OnApplyAura;

    /// <summary>
    /// Team is assigned before any AbilityController is built, because each one receives it. Health
    /// starts at the model's HP. Equipment is read two ways: a UserUnit holds inventory ids, an
    /// AdventureCrewModel holds Equip ids directly, and any other EquipUnit type gets no equipment.
    /// </summary>
    public UnitController(UnitView view, StaticData.UnitModel unitModel, UserData.EquipUnit userUnit, long crewId, Team team) {
        _crewId = crewId;
        LifeTime = -1.0f;
        _view = view;
        _unitModel = unitModel;
        _view.Size = _unitModel.Size;
        Health = _unitModel.HP;

        // Zero means no default weapon, so the slot keeps a null Weapon.
        if (_unitModel.DefaultMainHand != 0)
            _mainHand.Weapon = DataStorage.Weapons[_unitModel.DefaultMainHand];

        if (_unitModel.DefaultOffHand != 0)
            _offHand.Weapon = DataStorage.Weapons[_unitModel.DefaultOffHand];
            
        _targModel = DataStorage.Targetings[_unitModel.Targeting];

        Team = team;

        // Player-side heroes take abilities chosen for that user unit (matched on userUnit.ID).
        // Every other unit, including enemy heroes, takes the abilities listed for its model id.
        if (_unitModel.UnitType != StaticData.UnitType.Hero || Team == Team.Enemy) {
            var initAbilities = DataStorage.UnitAbilities.UnitAbilities.FindAll(x => x.Unit == unitModel.ID);
            foreach (var unitAbilitiesModel in initAbilities) {
                _abilities.Add(new AbilityController(DataStorage.Abilities[unitAbilitiesModel.Ability], Team));
            }
        }
        else {
            var initAbilities = DataStorage.UserHeroAbilities.HeroAbilities.FindAll(x => x.UserUnit == userUnit.ID);
            foreach (var unitAbilitiesModel in initAbilities) {
                _abilities.Add(new AbilityController(DataStorage.Abilities[unitAbilitiesModel.Ability], Team));
            }
        }


        // Without a "bullet_place" child there is no projectile, and DoDamage skips the ammo
        // flight.
        var ammo = Helper.GetChild<AmmoView>(_view.gameObject, "bullet_place");
        if (ammo != null)
            _ammo = new AmmoController(ammo);

        Equip = userUnit;

        // Inventory ids are resolved through EquipItem. Only the main hand changes the visible
        // model.
        if (userUnit is UserData.UserUnit) {
            if (userUnit.Cloth > 0)
                EquipItem(ref _eqArmor, userUnit.Cloth);
            if (userUnit.MainHand > 0) {
                EquipItem(ref _eqMainHand, userUnit.MainHand);
                _view.EquipMainHand(_eqMainHand.Prefab);
            }

            if (userUnit.OffHand > 0)
                EquipItem(ref _eqOffHand, userUnit.OffHand);
        } else if (userUnit is StaticData.AdventureCrewModel) {
            // For adventure crews the slot values are Equip ids, so no inventory lookup is made.
            if (userUnit.Cloth > 0) {
                _eqArmor = DataStorage.Equip[userUnit.Cloth];
                AddAbilitiesFromEquip(_eqArmor);
            }

            if (userUnit.MainHand > 0) {
                _eqMainHand = DataStorage.Equip[userUnit.MainHand];
                AddAbilitiesFromEquip(_eqMainHand);
                _view.EquipMainHand(_eqMainHand.Prefab);
            }

            if (userUnit.OffHand > 0) {
                _eqOffHand = DataStorage.Equip[userUnit.OffHand];
                AddAbilitiesFromEquip(_eqOffHand);
            }
        }
    }

    public StaticData.UnitModel Model {
        get {
            return _unitModel;
        }
    }

    public UnitView View {
        get {
            return _view;
        }
    }

    public bool IsSpawned {
        get;
        set;
    }

    /// <summary>
    /// When set, FindOffTarget skips scoring and aims the off hand at the user-chosen target.
    /// </summary>
    public bool ArenaReady {
        get;
        set;
    }

    /// <summary>
    /// Reset to Model.Agro in StartLive and raised by Model.AgroFunc on every main-hand attack.
    /// Target scoring subtracts it, and the lowest score wins, so higher agro draws more enemies.
    /// </summary>
    public int Agro {
        get;
        private set;
    }

    public UserData.EquipUnit Equip {
        get;
        private set;
    }

    /// <summary>
    /// If the inventory id is not found, the model stays null and no ability is added.
    /// </summary>
    private void EquipItem(ref EquipModel model, long inventoryId) {
        var item =
            DataStorage.UserInventory.Inventory.Find(x => x.ID == inventoryId);

        if (item != null) {
            model = DataStorage.Equip[item.Equip];

            AddAbilitiesFromEquip(model);
        }
    }

    private void AddAbilitiesFromEquip(EquipModel equip) {
        if (equip.AbilityId > 0) {
            _abilities.Add(new AbilityController(DataStorage.Abilities[equip.AbilityId], Team));
        }
    }

    /// <summary>
    /// Health-based only. DoUpdate compares it with _isAlive to detect a death that has not been
    /// processed yet.
    /// </summary>
    public bool IsDead {
        get {
            return (Health <= 0);
        }
    }

    public bool IsServerDead {
        get;set;
    }

    public bool IsMoving {
        get{
            return _state == UnitState.Move || _state == UnitState.UserMove;
        }
    }

    /// <summary>
    /// Measures the edge-to-edge gap, clamped to at least 0.05, and returns true when the gap is at
    /// least dist. Example: centers 3 apart with radii 0.5 each give a gap of 2, so dist 2.5
    /// returns false (in range) and dist 1.5 returns true. Because of the clamp, a min distance of
    /// 0.05 or less always counts as reached.
    /// </summary>
    private bool NeedMoveToTarget(UnitController target, float dist) {
        var gap = (target.Position - Position).magnitude - _view.Radius - target.Radius;
        if (gap < 0.05f)
            gap = 0.05f;
        return gap >= dist;
    }

    /// <summary>
    /// Armor is scaled by the ArmorHealth constant and turned into a reduction f = a/(1+a). The
    /// remainder is then multiplied by the armor-type factor and rounded. Example: armor 2 times
    /// 0.5 gives a = 1 and f = 0.5; 40 damage with protect 1.2 gives 40*0.5*1.2 = 24.
    /// </summary>
    public int RecalcDefDamage(
        StaticData.DamageType dmgType,
        int damage) {
        if (_armorHealth < 0)
            float.TryParse(DataStorage.Constants["ArmorHealth"], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out _armorHealth);

        var protect = DataStorage.GetArmoryDps(Model.ArmorType, dmgType);
        var armor = GetArmor() * _armorHealth;
        var f = armor / (1 + armor);
        var res = (int)(damage * (1 - f) * protect + 0.5f);
        return res;
    }

    /// <summary>
    /// Uses a zero direction and the default delay of -1.
    /// </summary>
    public void AddBuff(BattleBuff buff, UnitController caster) {
        AddBuff(buff, Vector3.zero, caster);
    }

    /// <summary>
    /// Expected damage per second of the main weapon, using the mean burst delay and crit odds.
    /// Example: delays 1 and 3 give 2 s; damage 10, crit chance 0.2 and factor 2 give (8 + 4)/2 =
    /// 6. A main-hand upgrade adds its own crit-weighted share over the same delay. It needs a main
    /// weapon and a nonzero delay.
    /// </summary>
    private int GetDps() {
        var weapon = _mainHand.Weapon;
        var delay = (weapon.BurstDelayMin + weapon.BurstDelayMax) / 2;
        var damage = weapon.Damage;

        var res = 1 / delay * (damage * (1 - _unitModel.CritChance) +
            damage * _unitModel.CritFactor * _unitModel.CritChance);

        if (_unitModel.DefaultOffHand > 0) {
            var weapon2 = DataStorage.Weapons[_unitModel.DefaultOffHand];
            if (weapon2.MaxDistance > weapon.MinDistance) {
                delay = (weapon.BurstDelayMin + weapon.BurstDelayMax) / 2;
                damage = weapon.Damage;

                res += 1 / delay * damage;
            }
        }

        if (_eqMainHand != null) {
            var upgr = _eqMainHand.Upgrade;
            var res2 = 1 / delay * (upgr * (1 - _unitModel.CritChance) +
                upgr * _unitModel.CritFactor * _unitModel.CritChance);

            return (int)(res + res2 + 0.5f);
        }

        return (int)(res + 0.5f);
    }

    /// <summary>
    /// Stores the buff, then picks a sound or effect by buff type. Effects last 0.3 s beyond the
    /// buff, except heal.
    /// </summary>
    public void AddBuff(BattleBuff buff, Vector3 dir, UnitController caster, float delay = -1) {
        _buffs.AddBuff(buff, dir, delay, caster);

        if (buff.Type == StaticData.BuffType.Throw) {
            _view.PlayThrowSound(buff.ApplyDelay);
        } else if (buff.Type == StaticData.BuffType.Stun) {
            _view.PlayStunSound(buff.ApplyDelay);
            PlayFx("stun", buff.LifeTime + 0.3f, delay);
            // A stun credits its caster with the damage this unit is kept from dealing: lifetime
            // times this unit's GetDps. Example: a 2 s stun on a 6-dps unit adds 12. Self-stuns
            // give no credit.
            if (caster != null && caster != this) {
                caster._doesSupport += (int)(buff.LifeTime * GetDps() + 0.5f);
            }
        } else if (buff.Type == StaticData.BuffType.Bleed) {
            PlayFx("bleed", buff.LifeTime + 0.3f, delay);
        } else if (buff.Type == StaticData.BuffType.Poison) {
            PlayFx("poison", buff.LifeTime + 0.3f, delay);
        } else if (buff.Type == StaticData.BuffType.Heal) {
            PlayFx("heal", buff.LifeTime, delay);
        } else if (buff.Type == StaticData.BuffType.Curse) {
            // Chooses the "buff" effect for favourable changes. A negative AttackSpeed counts as
            // favourable because DoDamage adds that stat to the attack cooldown.
            if (buff.Stat == StaticData.BuffStat.Speed && buff.Value < 0)
                PlayFx("slow", buff.LifeTime + 0.3f, delay);
            else if ((buff.Stat == StaticData.BuffStat.Speed && buff.Value > 0) ||
                (buff.Stat == StaticData.BuffStat.Armor && buff.Value > 0) ||
                (buff.Stat == StaticData.BuffStat.AttackSpeed && buff.Value < 0) ||
                (buff.Stat == StaticData.BuffStat.CritChance && buff.Value > 0) ||
                (buff.Stat == StaticData.BuffStat.HP && buff.Value > 0))
                PlayFx("buff", buff.LifeTime + 0.3f, delay);
            else
                PlayFx("curse", buff.LifeTime + 0.3f, delay);
            if (buff.Type == StaticData.BuffType.Throw && caster != null && caster != this) {
                caster._doesSupport += (int)(buff.LifeTime * GetDps() + 0.5f);
            }
        }
    }

    /// <summary>
    /// Runs every ability's defence hook first, then rewrites each impact in place. Truth damage is
    /// left as is. Otherwise, damage immunity zeroes both damage and heal, and without immunity
    /// armor reduces the damage. DoDamage calls this before ApplyDamage.
    /// </summary>
    public void ProcessingDefence(List<BattleImpact> impacts) {
        foreach (var ab in _abilities) {
            ab.ProcessDefence(this);
        }

        foreach (var impact in impacts) {
            if (impact.DamgeType != StaticData.DamageType.Truth) {
                if (_buffs.HasImmun(StaticData.BuffStat.Damage)) {
                    impact.Damage = 0;
                    impact.Heal = 0;
                } else {
                    impact.Damage = RecalcDefDamage(impact.DamgeType, impact.Damage);
                }
            }
        }
    }

    /// <summary>
    /// Damage is base plus a SyncRand spread (bounds -DamageRandom and DamageRandom + 1), plus the
    /// rounded damage buff, plus the upgrade of the matching hand. A crit then multiplies and
    /// rounds. Example: 10 + 2 + 1 + 3 = 16, and a crit with factor 1.5 makes 24.
    /// </summary>
    private BattleImpact GetWeaponImpact(WeaponController weapon) {
        var damage = weapon.Weapon.Damage;
        damage += Helper.SyncRand(-weapon.Weapon.DamageRandom, weapon.Weapon.DamageRandom + 1);
        damage += (int)(_buffs.GetValForStat(StaticData.BuffStat.Damage) + 0.5f);

        if (weapon == _mainHand && _eqMainHand != null)
            damage += _eqMainHand.Upgrade;

        if (weapon == _offHand && _eqOffHand != null)
            damage += _eqOffHand.Upgrade;

        var critbuff = _buffs.GetValForStat(StaticData.BuffStat.CritChance);

        // The crit chance is the model chance plus the buff, compared with a synced random value.
        var isCrit = Helper.SyncRand(0f, 1f) < (_unitModel.CritChance + critbuff);
        if (isCrit)
            damage = (int)(damage * _unitModel.CritFactor + 0.5f);

        // The clip suffix is 2 on a crit, otherwise 0 or 1 from UnityEngine.Random, whose integer
        // Range excludes the upper bound. That roll is not synced and only picks an animation.
        var animClip = "";
        if (weapon == _offHand)
            animClip = "attack2_" + (isCrit ? 2 : UnityEngine.Random.Range(0, 2));
        else
        {
            // Only main-hand attacks raise agro.
            Agro += Model.AgroFunc;
            animClip = "attack1_" + (isCrit ? 2 : UnityEngine.Random.Range(0, 2));
        }
            
        
        var impact = new BattleImpact();
        impact.Attacker = this;
        impact.Damage = damage;
        impact.DamgeType = weapon.Weapon.DamageType;
        impact.AnimClip = animClip;
        impact.Heal = 0;
        impact.FxName = weapon.Weapon.EffectType;

        return impact;
    }

    /// <summary>
    /// A periodic pulse from a buff, centered on this unit, with its own radius added.
    /// DamageType.Weapon resolves to the main weapon's type.
    /// </summary>
    private BattleImpact GetAoeImpact(BattleBuff buff) {
        var aoeDamage = buff.GetAoeDamage();
        aoeDamage += (int)(_buffs.GetValForStat(StaticData.BuffStat.Damage) + 0.5f);
        var impact = new BattleImpact();
        impact.Attacker = this;
        impact.AoeDamage = aoeDamage;
        impact.AoeDamageRandom = buff.DamageRandom;
        impact.DamgeType = (buff.DamageType == StaticData.DamageType.Weapon) ? _mainHand.Weapon.DamageType : buff.DamageType;
        impact.AoeRadius = buff.AoeRadius + Radius;
        impact.AoeCenter = Position;
        impact.AoeTelegraphType = StaticData.TelegraphType.Circle;
        return impact;
    }

    /// <summary>
    /// Centered on the target point. A Self bullet (jump) adds this unit's radius. The angle is
    /// half the telegraph width in radians; for example, 90 degrees gives about 0.785.
    /// </summary>
    private BattleImpact GetAoeImpact(StaticData.AbilityModel ability, Vector3 target) {
        var aoeDamage = (int)(ability.AoeDamage + 0.5f);
        aoeDamage += (int)(_buffs.GetValForStat(StaticData.BuffStat.Damage) + 0.5f);
        var impact = new BattleImpact();
        impact.Attacker = this;
        impact.Damage = (int)ability.Damage;
        impact.AoeDamage = aoeDamage;
        impact.AoeDamageRandom = ability.DamageRandom;
        impact.DamgeType = (ability.DamageType == StaticData.DamageType.Weapon) ? _mainHand.Weapon.DamageType : ability.DamageType;
        impact.AoeRadius = ability.AoeRange;
        if (ability.BulletType == StaticData.BulletType.Self)
            impact.AoeRadius += Radius;
        impact.AoeCenter = target;
        impact.AoeTelegraphType = ability.Telegraph;
        // Halving makes the stored value the half-width of the telegraph cone.
        impact.AoeAngle = ability.TelegraphAngle * Mathf.Deg2Rad * 0.5f;
        return impact;
    }

    /// <summary>
    /// Order matters. Ability attack impacts are gathered, and the weapon impact goes first. The
    /// target's defence reduces them before the view plays the attack, which returns the hit delay
    /// and sets _attackPause. After that the damage is applied and credited, heals are applied to
    /// this unit, the cooldown is rerolled, and AoE is resolved or queued. weapon.Target must be
    /// non-null.
    /// </summary>
    private void DoDamage(WeaponController weapon) {
        var impacts = new List<BattleImpact>();
        
        foreach (var ab in _abilities) {
            var impact = ab.ProcessAttack(weapon.Weapon, this, weapon.Target);
            if (impact != null)
                impacts.Add(impact);
        }

        impacts.Insert(0, GetWeaponImpact(weapon));

        weapon.Target.ProcessingDefence(impacts);
        var delay = _view.DoAttack(impacts, out _attackPause);

        // Only weapons reaching past 1.5 launch a projectile; a zero bullet speed falls back to
        // 20.
        if (weapon.Weapon.MaxDistance > 1.5f && _ammo != null) {

            if (weapon.Weapon.BulletSpeed > 0) {
                _ammo.DoRun(weapon.Target.Position, weapon.Weapon.BulletSpeed, delay, weapon.Weapon.TrajectoryType);
            } else {
                _ammo.DoRun(weapon.Target.Position, 20, delay, weapon.Weapon.TrajectoryType);
            }
        }

        // Credit uses the post-defence sum that ApplyDamage returns.
        _doesDamage += weapon.Target.ApplyDamage(impacts, weapon.Target.Position - Position, delay, this);
        ApplyHeal(impacts, delay);

        var attackDelayBuff = _buffs.GetValForStat(StaticData.BuffStat.AttackSpeed);
        // A new burst delay is rolled between min and max, and the AttackSpeed buff is added on
        // top, so a negative buff shortens the wait.
        weapon.AttackCooldown = Helper.SyncRand(weapon.Weapon.BurstDelayMin, weapon.Weapon.BurstDelayMax) + attackDelayBuff;

        ApplyAoeDamage(impacts, Position, delay);
    }

    /// <summary>
    /// A delay above 0.31 s is queued for DoUpdate. Otherwise OnCheckAoe resolves the impacts at
    /// once and their AoE damage and heal are credited. Die passes 0.3, so its impacts resolve
    /// immediately. Ability bullets pass pause + 0.3, so they are queued whenever the pause exceeds
    /// 0.01.
    /// </summary>
    private void ApplyAoeDamage(List<BattleImpact> impacts, Vector3 pos, float delay) {
        if (delay > 0.3f + 0.01f) {
            var aoe = new DelayedAoe
            {
                Impacts = impacts,
                Pos = pos,
                Delay = delay
            };
            _delayedAoe.Add(aoe);
        }
        else {
            OnCheckAoe(impacts, Team, pos, delay);
            foreach (var impact in impacts)
            {
                _doesDamage += impact.AoeDoesDamage;
            }
            foreach (var impact in impacts)
            {
                _doesHeal += impact.AoeDoesHeal;
            }			
        }
    }

    private void CheckDoesSupport(List<BattleImpact> impacts) {
        foreach (var impact in impacts) {
            for (var i = 0; i < impact.Buffs.Length; i++) {
                var buff = impact.Buffs[i];
                if (buff == null)
                    continue;

                if (buff.Type == StaticData.BuffType.Stun)
                    continue;

                else if (buff.Type == StaticData.BuffType.Throw) {

                }

            }

        }
    }

    /// <summary>
    /// Marks a death reported by the server without running death abilities, auras or the kill
    /// command.
    /// </summary>
    public void Cadaver() {
        Defeat();
        IsServerDead = true;
    }

    /// <summary>
    /// Defeat runs first, so buffs are cleared and the view plays death before death abilities
    /// fire. Their impacts resolve immediately, and the kill command is only sent for crew members
    /// outside the arena.
    /// </summary>
    public void Die() {
        Defeat();
        var impacts = new List<BattleImpact>();
        foreach (var ab in _abilities) {
            var impact = ab.ProcessDead(_mainHand.Weapon, this, _mainHand.Target);
            if (impact != null)
                impacts.Add(impact);
        }

        var aura = _buffs.GetBuffByType(StaticData.BuffType.Aura);
        if (aura != null)
            OnApplyAura(aura, this);

        ApplyAoeDamage(impacts, Position,  0.3f);
        _buffs.Clear();

        if (_crewId > 0 && BattleScreensManager.Arena == null) {
            new CmdBattleKill(BattleScreensManager.BattleMode, this).DoIt();
        }
    }

    /// <summary>
    /// Forces death even if StartLive never ran, and marks it as server-confirmed.
    /// </summary>
    public void DoCadaver() {
        Health = 0;
        _buffs.Clear();
        _view.Die();
        _isAlive = false;
        IsServerDead = true;
    }

    /// <summary>
    /// Clearing buffs happens each call, but _isAlive makes the view's death play only once.
    /// </summary>
    public void Defeat() {
        _buffs.Clear();
        if (_isAlive) {
            Health = 0;
            _view.Die();
            _isAlive = false;
        }
    }

    /// <summary>
    /// Called once per frame. Delayed AoE, ammo and the lifetime countdown run even for dead units;
    /// abilities, buffs, cooldowns and movement run only while alive and not in the Win state.
    /// </summary>
    public void DoUpdate(BattleController battle) {
        // Expired entries are fired with delay -1, which resolves at once and adds nothing to this
        // list, so the foreach is not disturbed. Removal happens after the loop because a List
        // cannot be changed during foreach.
        foreach (var aoe in _delayedAoe) {
            aoe.Delay -= Time.deltaTime;
            if (aoe.Delay < 0) {
                ApplyAoeDamage(aoe.Impacts, aoe.Pos, -1);
            }
        }
        _delayedAoe.RemoveAll(x => x.Delay < 0);

        if (_ammo != null)
            _ammo.DoUpdate();

        if (LifeTime >= 0.0f) {
            LifeTime -= Time.deltaTime;
            if (LifeTime < 0.0f) {
                Die();
            }
        }



        // The view computes the health for this frame from the current health, the model and the
        // buffs. Damage and heals sent to the view land in Health here.
        Health = _view.DoUpdate(Health, _unitModel, _buffs);
        
        // In the arena a health death does not call Die, and the rest of this tick is skipped.
        if (IsDead && _isAlive) {
            if (BattleScreensManager.Arena != null)
                return;
            Die();
        }

        if (!_isAlive)
            return;

        if (_state == UnitState.Win)
            return;

        foreach (var ab in _abilities) {
            ab.DoUpdate(battle, this);
        }

        // Buffs with AoE damage pulse when their timer expires. While the unit is stunned, an
        // expiring pulse ends the buff (LifeTime -1) instead of firing. Either way the timer is
        // reset.
        for (var i = 0; i < _buffs.Count; i++) {
            var buff = _buffs[i];

            if (buff.AoeDamage <= 0)
                continue;

            buff.DamageDelay -= Time.deltaTime;
            if (buff.DamageDelay < 0) {
                if (!_buffs.HasTypeActived(StaticData.BuffType.Stun)) {
                    var impacts = new List<BattleImpact>();
                    impacts.Add(GetAoeImpact(buff));
                    ApplyAoeDamage(impacts, Position, 0);
                } else {
                    buff.LifeTime = -1;
                }

                buff.InitDamageDelay();
            }
        }

        _buffs.Update();

        if (_mainHand.AttackCooldown > 0)
            _mainHand.AttackCooldown -= Time.deltaTime;

        if (_offHand.AttackCooldown > 0)
            _offHand.AttackCooldown -= Time.deltaTime;

        if (_attackPause > 0)
            _attackPause -= Time.deltaTime;

        // Stun and throw block targeting, movement and attacks, though timers above have already
        // advanced.
        if (_buffs.HasTypeActived(StaticData.BuffType.Stun) ||
            _buffs.HasTypeActived(StaticData.BuffType.Throw))
        {
            return;
        }

        if (_mainHand.Weapon != null)
            FindMainTarget(battle);

        if (_offHand.Weapon != null)
            FindOffTarget(battle);

        // The jump ability's impact lands once the view finishes the jump: heal and AoE resolve at
        // once at the landing spot, then the battle pushes nearby units.
        if (_state == UnitState.Jump && !_view.IsJumping) {
            var list = new List<BattleImpact> { _jumpAbility.CalcImpact(_mainHand.Weapon, this, _mainHand.Target) };
            ApplyHeal(list, 0);
            ApplyAoeDamage(list, Position, 0);
            _state = UnitState.Idle;
            battle.PushingUnits(this);
        }

        if (_state == UnitState.UserMove && CanMove()) {
            _view.MoveTo(_userMovePos);
            // Squared distance is compared with 1 + Radius. Example: Radius 0.5 stops the move
            // within about 1.22 units.
            if ((Position - _userMovePos).sqrMagnitude < 1 + Radius) {
                _view.StopMoving();
                _state = UnitState.Idle;
            }
        }

        // The off hand has priority. It fires when its target lies beyond MinDistance and within
        // MaxDistance and both its cooldown and the attack pause have run out. RotateTo returning
        // true means the unit is facing the target.
        if (_offHand.Target != null &&
            _offHand.AttackCooldown < 0.01f &&
            _attackPause < 0.01f &&
            NeedMoveToTarget(_offHand.Target, _offHand.Weapon.MinDistance) &&
            !NeedMoveToTarget(_offHand.Target, _offHand.Weapon.MaxDistance))
        {
            if (_state == UnitState.Move || _state == UnitState.Idle || _state == UnitState.Attack)
            {
                if (_view.RotateTo(_offHand.Target.Position))
                {
                    DoDamage(_offHand);
                }
            }
        }
        else
        {
            // With no living main target, the unit goes idle unless it is jumping, following a
            // user move, or the off hand is still cooling down.
            if ((_mainHand.Target == null || !_mainHand.Target._isAlive) &&
                _state != UnitState.Jump &&
                _state != UnitState.UserMove &&
                _offHand.AttackCooldown < 0.01f)
            {
                _view.Stop();
                _state = UnitState.Idle;
            }
            else if (_mainHand.Target != null)
            {
                // From Move or Idle, the unit walks until inside max range, then switches to
                // Attack.
                if (_state == UnitState.Move || _state == UnitState.Idle)
                {
                    if (NeedMoveToTarget(_mainHand.Target, _mainHand.Weapon.MaxDistance))
                    {
                        _state = UnitState.Move;
                        _view.MoveTo(_mainHand.Target.Position);
                    }
                    else
                    {
                        _view.Stop();
                        _state = UnitState.Attack;
                    }
                }
                else if (_state == UnitState.Attack)
                {
                    // In Attack, the unit drops back to Move once the target leaves max range.
                    // Otherwise, because && short-circuits, it only rotates after the cooldown and
                    // pause have elapsed, and it fires only beyond MinDistance.
                    if (NeedMoveToTarget(_mainHand.Target, _mainHand.Weapon.MaxDistance))
                    {
                        _state = UnitState.Move;
                    }
                    else if (_mainHand.AttackCooldown < 0.01f && _attackPause < 0.01f &&
                        _view.RotateTo(_mainHand.Target.Position) &&
                        NeedMoveToTarget(_mainHand.Target, _mainHand.Weapon.MinDistance))
                    {
                        DoDamage(_mainHand);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Heals through the view by passing negative damage.
    /// </summary>
    public void ApplyVampiric() {
        var val = _buffs.GetVampiric();
        if (val > 0) {
            _view.ApplyDamage(-val, 0, false, null);
        }
    }

    /// <summary>
    /// The Win state makes later DoUpdate calls stop right after the health refresh.
    /// </summary>
    public void Victory() {
        _buffs.Clear();
        _state = UnitState.Win;
        if (!IsDead) {
            _view.Victory();
        }
    }

    /// <summary>
    /// Sums impact damage that the caller's ProcessingDefence has already reduced, and stamps each
    /// impact's AoeDelay so its later AoE uses the same delay. antiTruth is set if any impact is
    /// not Truth. Only CurrentTargetCast buffs are applied, and stats this unit is immune to are
    /// skipped. Health changes later through the view.
    /// </summary>
    public int ApplyDamage(List<BattleImpact> impacts, Vector3 dir, float delay, UnitController attacker) {
        var damage = 0;
        var antiTruth = false;

        foreach (var impact in impacts) {
            impact.AoeDelay = delay;
            damage += impact.Damage;
            if (impact.DamgeType != StaticData.DamageType.Truth)
            {
                antiTruth = true;
            }

            foreach (var buff in impact.Buffs) {
                if ((buff != null) &&
                    (buff.TargetType == StaticData.AbilityClass.CurrentTargetCast) &&
                    !_buffs.HasImmun(buff.Stat)) {
                    AddBuff(buff, dir, attacker, delay);
                }
            }
        }

        _view.ApplyDamage(damage, delay, antiTruth, attacker);
        return damage;
    }

    public void PlayFx(string fxName, float lifeTime, float delay = 0) {
        _view.PlayFx(fxName, lifeTime, delay);
    }

    /// <summary>
    /// Rolls the AoE spread, then applies immunity or armor as ProcessingDefence does, and shows
    /// the damage at the impact's AoeDelay. Buffs apply for area casts or any telegraphed impact.
    /// Returns the damage when positive, else the heal, so callers can credit either.
    /// </summary>
    public int ApplyAoe(BattleImpact impact, Vector3 dir, float delay) {
        var damage = impact.AoeDamage;
        damage += Helper.SyncRand(-impact.AoeDamageRandom, impact.AoeDamageRandom + 1);

        if (impact.DamgeType != StaticData.DamageType.Truth) {
            if (_buffs.HasImmun(StaticData.BuffStat.Damage)) {
                damage = 0;
            } else {
                damage = RecalcDefDamage(impact.DamgeType, damage);
            }
        }

        if (damage != 0) {
            _view.ApplyDamage(damage, impact.AoeDelay, (impact.DamgeType != StaticData.DamageType.Truth), impact.Attacker);
        }

        foreach (var buff in impact.Buffs) {
            if (buff != null) {
                if (buff.TargetType == StaticData.AbilityClass.AreaCast ||
                    impact.AoeTelegraphType != StaticData.TelegraphType.None) {
                    if (!_buffs.HasImmun(buff.Stat))
                        AddBuff(buff, dir, impact.Attacker, delay);
                }
            }
        }

        if (impact.Heal > 0) {
            _view.ApplyDamage(-impact.Heal, delay, false, impact.Attacker);
        }

        return damage > 0 ? damage : impact.Heal;
    }

    /// <summary>
    /// Heals are summed and credited to the first impact's attacker; a total of zero or less does
    /// nothing.
    /// </summary>
    public void ApplyHeal(List<BattleImpact> impacts, float delay) {

        var heal = 0;
        UnitController attacker = null;

        foreach (var impact in impacts) {
            heal += impact.Heal;
            if (attacker == null)
                attacker = impact.Attacker;
        }

        if (heal > 0) {
            _view.ApplyDamage(-heal, delay, false, attacker);
        }
    }

    /// <summary>
    /// A dead unit is not started. Agro is reset to the model value. Start abilities play an attack
    /// animation only if at least one of their impacts names a clip. Equipment buffs are added
    /// afterwards, then any aura is applied.
    /// </summary>
    public void StartLive() {

        if (IsDead)
            return;
        _isAlive = true;

        _state = UnitState.Idle;

        _view.Init(_unitModel);

        Agro = Model.Agro;

        var attack = false;
        var impacts = new List<BattleImpact>();
        foreach (var ab in _abilities) {
            var impact = ab.ProcessStart(_mainHand.Weapon, this);
            if (impact != null) {
                impacts.Add(impact);
                attack = attack ||
                    !string.IsNullOrEmpty(impact.AnimClip);
            }
        }

        if (attack) {
            _view.DoAttack(impacts, out _attackPause);
        }

        if (_eqMainHand != null)
            _buffs.AddBuffs(_eqMainHand);
        if (_eqOffHand != null)
            _buffs.AddBuffs(_eqOffHand);
        if (_eqArmor != null)
            _buffs.AddBuffs(_eqArmor);

        var aura = _buffs.GetBuffByType(StaticData.BuffType.Aura);
        if (aura != null)
            OnApplyAura(aura, this);
    }

    public Vector3 Position {
        get {
            return _view.Position;
        }
        set {
            _view.Position = value;
        }
    }

    public float Radius {
        get {
            return _view.Radius;
        }
    }

    public float Height {
        get {
            return _view.Height;
        }
    }

    /// <summary>
    /// Scores each living enemy, and the lowest total wins, so negative weights attract and
    /// positive ones repel. Terms: travel time beyond max range times Distance; turn time times
    /// Aim; the Current weight for the present target; armor factor times DPS; the enemy's
    /// Targeting stat; type priority; the one-shot weight; minus enemy agro. Example: a 4-unit gap
    /// at speed 2 and UnitsSpeed 1 is 2 s of travel.
    /// </summary>
    private void FindMainTarget(BattleController battle) {

        // In the arena the main target is left unchanged.
        if (BattleScreensManager.Arena != null)
            return;

        if (_userTarget != null && !_userTarget.IsDead)
            return;

        UnitController best = null;
        var bestRes = 0.0f;
        var pos = Position;
        foreach (var enemy in battle.GetEnemyForTeam(Team))
        {
            if (enemy.IsDead)
                continue;

            // The minimum-distance filter only applies when the weapon's MinDistance exceeds 0.3.
            if (_mainHand.Weapon.MinDistance > 0.3f) {
                if ((enemy.Position - pos).magnitude - Radius - enemy.Radius < _mainHand.Weapon.MinDistance)
                    continue;
            }
            
            var gap = (enemy.Position - pos).magnitude - Radius - enemy.Radius - _mainHand.Weapon.MaxDistance;
            var dist = 0.0f;
            if (gap > 0)
            {
                dist = gap / _unitModel.Speed / BattleController.UnitsSpeed;
            }

            var distRes = _targModel.Distance * dist;

            var angle = _view.GetAngleTo(enemy.Position);
            dist = angle / _unitModel.AngularSpeed;
            var angleRes = _targModel.Aim * dist;

            var currentRes = _mainHand.Target == enemy ? _targModel.Current : 0.0f;

            var dps = DataStorage.GetArmoryDps(enemy.Model.ArmorType, _mainHand.Weapon.DamageType);
            var dpsRes = dps * _targModel.DPS;

            var simpleRes = 0.0f;
            if (_targModel.Type == enemy.Model.UnitType)
            {
                simpleRes = _targModel.TypePriority;
            }

            var oneShotRes = 0.0f;
            var oneShotDamage = enemy.RecalcDefDamage(
                _mainHand.Weapon.DamageType,
                _mainHand.Weapon.Damage + (_eqMainHand != null ? _eqMainHand.Upgrade : 0));
            if (oneShotDamage > enemy.Health)
            {
                oneShotRes = _targModel.OneShot;
            }

            var totalRes = distRes + angleRes + currentRes + dpsRes
                + enemy.Targeting + simpleRes + oneShotRes - enemy.Agro;

            if (best == null || bestRes > totalRes)
            {
                best = enemy;
                bestRes = totalRes;
            }
        }

        _mainHand.Target = best;
    }

    /// <summary>
    /// Like FindMainTarget, but only enemies already within max range count, and there is no
    /// travel, type-priority or agro term.
    /// </summary>
    private void FindOffTarget(BattleController battle){

        if (ArenaReady)
        {
            _offHand.Target = _userTarget;
            return;
        }

        UnitController best = null;
        var bestRes = 0.0f;
        var pos = Position;
        foreach (var enemy in battle.GetEnemyForTeam(Team))
        {
            if (enemy.IsDead)
                continue;

            var gap = (enemy.Position - pos).magnitude - Radius - enemy.Radius - _offHand.Weapon.MaxDistance;
            if (gap > 0)
                continue;

            var angle = _view.GetAngleTo(enemy.Position);
            var dist = angle / _unitModel.AngularSpeed;
            var angleRes = _targModel.Aim * dist;

            var currentRes = _offHand.Target == enemy ? _targModel.Current : 0.0f;

            var dps = DataStorage.GetArmoryDps(enemy.Model.ArmorType, _offHand.Weapon.DamageType);
            var dpsRes = dps * _targModel.DPS;

            var oneShotRes = 0.0f;
            var oneShotDamage = enemy.RecalcDefDamage(
                _offHand.Weapon.DamageType,
                _offHand.Weapon.Damage + (_eqOffHand != null ? _eqOffHand.Upgrade : 0));
            if (oneShotDamage > enemy.Health)
            {
                oneShotRes = _targModel.OneShot;
            }

            var totalRes = angleRes + currentRes + dpsRes + enemy.Targeting + oneShotRes;

            if (best == null || bestRes > totalRes)
            {
                best = enemy;
                bestRes = totalRes;
            }
        }

        _offHand.Target = best;
    }

    /// <summary>
    /// Added to attackers' target scores, so a positive value makes this unit less likely to be
    /// picked.
    /// </summary>
    public int Targeting {
        get {
            return (int)(_buffs.GetValForStat(StaticData.BuffStat.Targeting) + 0.5f);
        }
    }

    /// <summary>
    /// HP buffs add to current health, so the ratio can exceed 1.
    /// </summary>
    public float GetHealthNormalized() {
        var totalHeath = _buffs.GetValForStat(StaticData.BuffStat.HP);
        return (Health + totalHeath) / _unitModel.HP;
    }

    public float GetSpeed() {
        var add = _buffs.GetValForStat(StaticData.BuffStat.Speed);

        return (_unitModel.Speed + add) * BattleController.UnitsSpeed;
    }

    public float GetArmor() {
        var add = _buffs.GetValForStat(StaticData.BuffStat.Armor);
        return _unitModel.Armor + add + (_eqArmor != null ? _eqArmor.Upgrade : 0);
    }

    public float GetDamage() {
        var add = _buffs.GetValForStat(StaticData.BuffStat.Damage);
        return _mainHand.Weapon.Damage + add;
    }

    public float GetCritChance() {
        var add = _buffs.GetValForStat(StaticData.BuffStat.CritChance);
        return _unitModel.CritChance + add;
    }

    public BuffList Buffs {
        get {
            return _buffs;
        }
    }

    /// <summary>
    /// Caps the heal at missing health; zero or negative values change nothing.
    /// </summary>
    public void ApplyHeal(int val) {
        var heal = Math.Min(val, _unitModel.HP - Health);
        if (heal > 0)
            Health += heal;
    }

    public int Health {
        get;
        private set;
    }

    /// <summary>
    /// Averages server and local health with integer division, capped at max HP. Example: 40 and 61
    /// give 50.
    /// </summary>
    public void SyncHealth(int hp) {
        Health = Math.Min((hp + Health) / 2, _unitModel.HP);
    }

    /// <summary>
    /// Server positions are ignored mid-jump so the jump animation is not interrupted.
    /// </summary>
    public void SyncPos(Vector3 pos) {
        if (!_view.IsJumping) {
            _view.SyncPos(pos);
        }
    }

    public IList<AbilityController> Abilities {
        get {
            return _abilities;
        }
    }

    /// <summary>
    /// Returns the first active ability in the slot, or null.
    /// </summary>
    public AbilityController GetActiveAbility(int slot) {
        foreach (var ab in _abilities) {
            if (ab.IsActive && ab.Model.BattleSlot == slot) {
                return ab;
            }
        }
        return null;
    }

    public AbilityController GetAbility(int abilityId) {
        return _abilities.FirstOrDefault(x => x.Model.ID == abilityId);
    }

    /// <summary>
    /// The pause comes from the view only when the ability has an animation, and it can only
    /// lengthen _attackPause. The effect lasts for whichever is longer, the ability lifetime or the
    /// pause.
    /// </summary>
    private float ProcessActiveAbility(AbilityController ability, Vector3 target) {
        ability.ProcessActive(this, _mainHand.Target);

        var pause = 0.0f;

        if (!string.IsNullOrEmpty(ability.Animation)) {
            pause = _view.PlayAbility(ability, target, _ammo != null ? _ammo.View : null);
            _attackPause = Mathf.Max(pause, _attackPause);
        }

        _view.PlayFx(ability.Model.FxType, Mathf.Max(ability.LifeTime, pause), -1);
        return pause;
    }

    public bool CanMove() {
        return View.CanMove() && !IsVegetable() && !IsDead;
    }

    /// <summary>
    /// Stunned or thrown units cannot move, attack or use abilities.
    /// </summary>
    public bool IsVegetable() {
        return _buffs.HasTypeActived(StaticData.BuffType.Stun) ||
            _buffs.HasTypeActived(StaticData.BuffType.Throw);
    }

    public string GetHealthJson() {
        return "{\"crew\":" + _crewId + ",\"hp\":" + Health + ",\"pos\":" + Helper.Vec3ToJson(Position) + "}";
    }

    /// <summary>
    /// Doubled braces are string.Format escapes for literal JSON braces. Points are the rounded,
    /// scaled sum of heal, damage and support.
    /// </summary>
    public string GetPointsJson() {
        var total = (int)((_doesHeal + _doesDamage + _doesSupport) * BattleController.UnitsDamage + 0.5f);
        return string.Format("{{\"User\":{0},\"Points\":{1},\"Cadaver\":{2},\"Kills\":{3}}}",
            _crewId, total,  IsDead ? "1" : "0", _doesKills);
    }

    /// <summary>
    /// A target cast needs a main target within RangeMax. Its impact goes straight to the target's
    /// ApplyDamage with a 0.3 s delay. Every non-null ability then plays at this unit's position.
    /// </summary>
    public void UseAbility(AbilityController ability) {
        if (IsVegetable())
            return;

        if (ability != null) {
            if (ability.Model.Class == StaticData.AbilityClass.CurrentTargetCast) {
                if (_mainHand.Target == null || NeedMoveToTarget(_mainHand.Target, ability.Model.RangeMax))
                    return;

                var impact = ability.CalcImpact(_mainHand.Weapon, this, _mainHand.Target);
                var list = new List<BattleImpact> { impact };
                _mainHand.Target.ApplyDamage(list, _mainHand.Target.Position - Position, 0.3f, this);
            }

            ProcessActiveAbility(ability, Position);
        }
    }

    /// <summary>
    /// Abilities without a telegraph fall back to the targetless overload. Otherwise the unit
    /// stops, and a Self bullet jumps to the point, a Bullet sends ability AoE there, and an
    /// AreaCast uses the ability's own area impact.
    /// </summary>
    public void UseAbility(AbilityController ability, Vector3 target, UnitController lineTarget) {
        if (IsVegetable())
            return;

        if (ability != null) {

            if (ability.TelegraphType == StaticData.TelegraphType.None) {
                UseAbility(ability);
            } else {
                _view.StopMoving();
                var pause = ProcessActiveAbility(ability, target);
                if (ability.Model.BulletType == StaticData.BulletType.Self) {
                    _state = UnitState.Jump;
                    _jumpAbility = ability;
                    _view.DoJump(target, ability.Model.BulletSpeed, ability.Model.Trajectory);

                    if (lineTarget != null) {
                        _mainHand.Target = lineTarget;
                    }

                } else if (ability.Model.BulletType == StaticData.BulletType.Bullet) {
                    var impacts = new List<BattleImpact>();
                    var impact = GetAoeImpact(ability.Model, target);
                    impacts.Add(impact);
                    // pause + 0.3 exceeds the 0.31 threshold whenever there is a pause, so the hit
                    // is queued to match the animation.
                    ApplyAoeDamage(impacts, Position, pause + 0.3f);
                } else if (ability.Model.Class == StaticData.AbilityClass.AreaCast) {
                    var impacts = new List<BattleImpact>();
                    var impact = ability.CalcAreaCastImpact(_mainHand.Weapon, this, target);
                    impacts.Add(impact);
                    ApplyAoeDamage(impacts, Position, pause + 0.3f);
                }
            }
            
        }
    }

    public UnitController GetUserTarget() {
        return _userTarget;
    }

    /// <summary>
    /// Cancels a user move, ends the marker buff on the previous living target by zeroing its
    /// lifetime, then marks the new target with a 2 s HeroTarget buff. target must be non-null.
    /// </summary>
    public void SetUserTarget(UnitController target) {

        if (_state == UnitState.UserMove) {
            _state = UnitState.Idle;
        }

        _mainHand.Target = target;

        if (_userTarget != null && !_userTarget.IsDead) {
            var buff = _userTarget.Buffs.GetBuffByType(StaticData.BuffType.HeroTarget);
            if (buff != null)
                buff.LifeTime = 0.0f;
        }
            
        _userTarget = target;

        var buff2 = new BattleBuff();
        buff2.Type = StaticData.BuffType.HeroTarget;
        buff2.LifeTime = 2;
        buff2.Stuck = 1;

        _userTarget.AddBuff(buff2, this);
    }

    public void PlaySpecialIdle() {
        if (Health > 0)
            _view.PlaySpecialIdle();
    }

    public long CrewId {
        get {
            return _crewId;
        }
    }

    /// <summary>
    /// Scaled and rounded from the raw totals.
    /// </summary>
    public int DoesDamage {
        get {
            return (int)(_doesDamage * BattleController.UnitsDamage + 0.5f);
        }
    }

    public int DoesHeal {
        get {
            return (int)(_doesHeal * BattleController.UnitsDamage + 0.5f);
        }
    }

    public int DoesSupport {
        get {
            return (int)(_doesSupport * BattleController.UnitsDamage + 0.5f);
        }
    }

    public int DoesResurect {
        get {
            return 0;
        }
    }

    /// <summary>
    /// Drops every active ability; passive ones stay.
    /// </summary>
    public void RemoveActiveAbilities() {
        _abilities.RemoveAll(x => x.IsActive);
    }

    public void AddAbility(int id) {
        _abilities.Add(new AbilityController(DataStorage.Abilities[id], Team));
    }

    public void Stop() {
        _view.Stop();
        _view.PlayIdle();
        _state = UnitState.Idle;
    }

    /// <summary>
    /// Destination for the UserMove state, checked each tick in DoUpdate.
    /// </summary>
    Vector3 _userMovePos;
    /// <summary>
    /// Ignored unless StartLive has run and health is above zero.
    /// </summary>
    public void UserMoveTo(Vector3 pos) {
        if (_isAlive && !IsDead) {
            _userMovePos = pos;
            _state = UnitState.UserMove;
            _view.MoveTo(_userMovePos);
        }
    }

    public void AddKill() {
        _doesKills++;
    }

    public int Kills {
        get {
            return _doesKills;
        }
    }


    /// <summary>
    /// Set by the owner and never read inside this class.
    /// </summary>
    public string ArenaName {
        get;set;
    }

}
