/*
 * Drives one ability of a unit in battle from its static model: DoUpdate runs the timer and, for
 * enemy-team active abilities, picks when and on whom to cast, while the Process methods are
 * called on attack, defence, start, death and activation to decide whether the ability fires.
 * CalcImpact and CalcAreaCastImpact turn the model into a BattleImpact, and CreateBuff,
 * CreateDamageBuff and AddBuffs build the buffs it carries or applies. One _cooldown field is
 * shared by these paths: a negative value means ready, and any path that sets it blocks the others
 * until DoUpdate counts it back below zero.
 */
using UnityEngine;

public class AbilityController : IBattleAction
{
    private readonly StaticData.AbilityModel _model;

    /// <summary>
    /// Targeting weights that FindTarget uses to score candidates; it stays null when the model's
    /// Targeting index is not positive, and FindTarget then returns no target.
    /// </summary>
    private readonly StaticData.TargetingModel _targModel;

    /// <summary>
    /// Seconds until the ability can fire again; a negative value means ready, and DoUpdate and
    /// most Process methods check it first.
    /// </summary>
    private float _cooldown = -1;

    public AbilityController(StaticData.AbilityModel model, Team team)
    {
        _model = model;
        Team = team;
        // Only a positive index is looked up in DataStorage.Targetings, so zero marks an ability
        // without targeting weights.
        if (Model.Targeting > 0)
            _targModel = DataStorage.Targetings[Model.Targeting];
    }

    public Team Team { get; private set; }

    /// <summary>
    /// Each frame either counts the cooldown down or, when ready, lets the AI cast; the casting
    /// part runs only with no arena screen, for enemy-team abilities of Active type, and while the
    /// owner can move.
    /// </summary>
    public void DoUpdate(BattleController battle, UnitController owner)
    {
        if (_cooldown < 0)
        {
            if (BattleScreensManager.Arena != null ||
                Team != Team.Enemy || _model.AbilityType != StaticData.AbilityType.Active)
                return;
            if (!owner.CanMove())
                return;

            // Area and target casts take the lowest-scoring unit from FindTarget and cast at its
            // position; when no unit is in range nothing is cast.
            if (_model.Class == StaticData.AbilityClass.AreaCast || _model.Class == StaticData.AbilityClass.TargetCast)
            {
                var target = FindTarget(battle, owner);
                if (target != null)
                {
                    owner.UseAbility(this, target.Position, target);
                }
            }
            else
                if (_model.Class == StaticData.AbilityClass.CurrentTargetCast)
            {
                owner.UseAbility(this);
                // In this branch _cooldown was negative, so Max forces at least one second before
                // the next try while keeping a longer cooldown if UseAbility set one.
                _cooldown = Mathf.Max(1, _cooldown);
            }
            else
                if (_model.Class == StaticData.AbilityClass.SelfCast)
                {
                    // A self cast with neither heal nor area damage is cast as soon as it is
                    // ready.
                    if (Helper.IsEqual(_model.Heal, 0) && Helper.IsEqual(_model.AoeDamage, 0))
                    {
                        owner.UseAbility(this);
                    }
                    else
                        if (_model.Heal > 0 && owner.Model.HP - owner.Health >= _model.Heal)
                    {
                        // Healing is cast only when missing health covers the full heal: max HP
                        // 100, health 70 and heal 25 give 30 ≥ 25, so it casts, while at health 80
                        // it waits.
                        owner.UseAbility(this);
                    }
                    else
                            if (_model.AoeDamage > 0)
                    {
                        // An area self cast fires only when more than one player unit is within
                        // AoeRange plus the owner's radius of the owner.
                        var numTargets = battle.PlayerTeam.NumAoeCircleTargets(owner.Position,
                            Model.AoeRange + owner.Radius);
                        if (numTargets > 1)
                        {
                            owner.UseAbility(this);
                        }
                    }
                    // Every self cast, whether it was cast or not, then waits at least one second
                    // before it is checked again.
                    _cooldown = Mathf.Max(1, _cooldown);
                }
        }
        else
        {
            // Counts down in frame time; once below zero the ability is ready on the next call.
            _cooldown -= Time.deltaTime;
        }
    }

    /// <summary>
    /// Scores each living unit in range and returns the one with the lowest sum of weighted terms,
    /// so larger weights make a unit less likely to be chosen. Returns null with no targeting model
    /// or no unit in range.
    /// </summary>
    private UnitController FindTarget(BattleController battle, UnitController owner)
    {
        if (_targModel == null)
            return null;

        // Friend abilities search the caster's own side and other target types search the opposing
        // side, worked out from which team this ability belongs to.
        var targetTeam = (Model.TargetType == StaticData.TargetType.Friend)
            ? (Team == Team.Enemy ? battle.EnemyTeam : battle.PlayerTeam)
            : (Team == Team.Enemy ? battle.PlayerTeam : battle.EnemyTeam);

        UnitController target = null;
        float rate = 0;
        foreach (var unit in targetTeam.GetUnit())
        {
            if (unit.IsDead)
                continue;
            // Gap between edges rather than centres: centres 10 apart with radii 1 and 0.5 give
            // 8.5, and touching units give 0 or less.
            var dist = (unit.Position - owner.Position).magnitude - unit.Radius - owner.Radius;
            // The upper limit is the larger of RangeMax and AoeRange, so an area ability reaches
            // units its plain range would not.
            if (dist > System.Math.Max(_model.RangeMax, AoeRange) || 
                dist < _model.RangeMin)
                continue;
            
            float timeOfFly = 0;
            // Flight time stays 0 for touching units or a zero bullet speed, which also avoids
            // dividing by zero.
            if (dist > 0 && !Helper.IsEqual(Model.BulletSpeed, 0))
                timeOfFly = dist/Model.BulletSpeed;

            float distance = _targModel.Distance*timeOfFly;

            // The damage term is the armour-versus-damage-type factor from DataStorage times the
            // targeting DPS weight.
            float armor = DataStorage.GetArmoryDps(unit.Model.ArmorType, Model.DamageType);
            var damage = armor * _targModel.DPS;
            float type = 0;
            if (_targModel.Type == unit.Model.UnitType)
                type = _targModel.TypePriority;

            float tm = 0;
            if (unit.IsMoving)
                tm = _targModel.TargetMove;
            float ts = 0;
            if (!unit.IsMoving)
                ts = _targModel.TargetStand; 

            float maxTarget = 0;
            // The crowd term applies only to abilities with area damage and a non-zero
            // NumberOfTarget weight; it counts units of the target team caught by the telegraph
            // shape placed on the candidate.
            if (!Helper.IsEqual(_targModel.NumberOfTarget, 0) && Model.AoeDamage > 0)
            {
                int numTargets = 0;
                if (Model.Telegraph == StaticData.TelegraphType.Circle)
                    numTargets = targetTeam.NumAoeCircleTargets(unit.Position, Model.AoeRange + owner.Radius);
                if (Model.Telegraph == StaticData.TelegraphType.Line)
                    numTargets = targetTeam.NumAoeLineTargets(unit.Position,
                        owner.Position,
                        Model.TelegraphAngle);
                // Sector checks get half the telegraph angle in radians: a 90 degree sector passes
                // about 0.785.
                if (Model.Telegraph == StaticData.TelegraphType.Sector)
                    numTargets = targetTeam.NumAoeSectorTargets(unit.Position,
                        owner.Position,
                        Model.TelegraphAngle*Mathf.Deg2Rad*0.5f);

                maxTarget = _targModel.NumberOfTarget*numTargets;
            }

            // The weight grows with missing health: a unit at a quarter of its health adds 0.75
            // times TargetHP.
            var hp = _targModel.TargetHP*(1 - unit.GetHealthNormalized());

            var unitScore = distance + damage + unit.Targeting + type + tm + ts + maxTarget + hp;

            // Only a strictly lower score replaces the current pick, so on a tie the unit met
            // first is kept.
            if (target == null || rate > unitScore)
            {
                target = unit;
                rate = unitScore;
            }
        }
        return target;
    }

    /// <summary>
    /// For ready Attack-type abilities, decides whether this hit triggers the ability and returns
    /// its impact, or null when it does not.
    /// </summary>
    public BattleImpact ProcessAttack(StaticData.WeaponModel weapon, UnitController unit, UnitController target)
    {
        BattleImpact impact = null;

        if (_cooldown < 0)
            if (_model.AbilityType == StaticData.AbilityType.Attack)
            {
                // The roll succeeds with probability PassiveChance; with a restriction stat set it
                // is replaced by CheckRestriction on the attacker for self casts or on the target
                // for current-target casts, while other classes keep the roll.
                var doProcess = Helper.SyncRand(0, 1f) < _model.PassiveChance;
                if (_model.RestrictionStat != StaticData.BuffStat.None)
                {
                    if (_model.Class == StaticData.AbilityClass.SelfCast)
                        doProcess = CheckRestriction(unit);
                    else
                        if (_model.Class == StaticData.AbilityClass.CurrentTargetCast)
                        doProcess = CheckRestriction(target);
                }
                else
                    if (Helper.IsEqual(_model.PassiveChance, 1))
                    _cooldown = Helper.SyncRand(_model.BurstDelayMin, _model.BurstDelayMax);

                // When PassiveChance is 1 and no restriction is set, the cooldown has just been
                // set to a random burst delay, so following attacks return null until DoUpdate
                // brings it below zero.
                if (doProcess)
                    impact = CalcImpact(weapon, unit, target);
            }

        return impact;
    }

    /// <summary>
    /// Builds the impact for a hit from the model; the target argument is not read, so ProcessStart
    /// can pass null.
    /// </summary>
    public BattleImpact CalcImpact(StaticData.WeaponModel weapon, UnitController unit, UnitController target)
    {
        var impact = new BattleImpact();
        impact.Attacker = unit;
        // A Weapon damage type defers to the weapon's own damage type, and any other type
        // overrides it.
        impact.DamgeType = _model.DamageType == StaticData.DamageType.Weapon ? weapon.DamageType : _model.DamageType;
        impact.Damage = (int) _model.Damage;
        // Damage is truncated to an int, then shifted by a random offset drawn between
        // -DamageRandom and DamageRandom + 1.
        if (_model.DamageRandom > 0)
            impact.Damage += Helper.SyncRand(-_model.DamageRandom, _model.DamageRandom + 1);

        if (_model.BuffType != StaticData.BuffType.None)
        {
            // Self casts apply their buffs straight to the attacker and leave impact.Buffs
            // untouched; other classes fill slots in the order stat 1, 2, 3, skipping stats set to
            // None.
            if (_model.Class == StaticData.AbilityClass.SelfCast)
                AddBuffs(unit);
            else
            {
                int i = 0;
                if (_model.BuffStat1 != StaticData.BuffStat.None)
                    impact.Buffs[i++] = CreateBuff(_model.BuffStat1, _model.BuffValue1);
                if (_model.BuffStat2 != StaticData.BuffStat.None)
                    impact.Buffs[i++] = CreateBuff(_model.BuffStat2, _model.BuffValue2);
                if (_model.BuffStat3 != StaticData.BuffStat.None)
                    impact.Buffs[i++] = CreateBuff(_model.BuffStat3, _model.BuffValue3);
                
                // With no stat buffs configured, the first slot gets a damage buff that carries
                // the model's damage, heal and burst delays.
                if (i == 0)
                    impact.Buffs[i] = CreateDamageBuff();
            }
        }

        impact.AnimClip = _model.Animation;
        // Adding 0.5 before truncating rounds non-negative values: 2.5 heals 3 and 2.4 heals 2.
        impact.Heal = (int) (_model.Heal + 0.5f);
        impact.AbilLifeTime = _model.LifeTime;
        // Area damage is centred on the attacker, with the radius widened by the attacker's own
        // radius.
        if (!Helper.IsEqual(_model.AoeDamage, 0))
        {
            impact.AoeDamage = (int) (_model.AoeDamage + 0.5f);
            impact.AoeRadius = _model.AoeRange + unit.Radius;
            impact.AoeCenter = unit.Position;
        }

        impact.FxName = _model.FxType;
        return impact;
    }

    /// <summary>
    /// Works like CalcImpact, except that the area fields are always filled and the area is centred
    /// on the given ground point instead of the attacker.
    /// </summary>
    public BattleImpact CalcAreaCastImpact(StaticData.WeaponModel weapon, UnitController unit, Vector3 target)
    {
        var impact = new BattleImpact();
        impact.Attacker = unit;
        impact.DamgeType = _model.DamageType == StaticData.DamageType.Weapon ? weapon.DamageType : _model.DamageType;
        impact.Damage = (int)_model.Damage;
        if (_model.DamageRandom > 0)
            impact.Damage += Helper.SyncRand(-_model.DamageRandom, _model.DamageRandom + 1);

        if (_model.BuffType != StaticData.BuffType.None)
        {
            if (_model.Class == StaticData.AbilityClass.SelfCast)
                AddBuffs(unit);
            else
            {
                int i = 0;
                if (_model.BuffStat1 != StaticData.BuffStat.None)
                    impact.Buffs[i++] = CreateBuff(_model.BuffStat1, _model.BuffValue1);
                if (_model.BuffStat2 != StaticData.BuffStat.None)
                    impact.Buffs[i++] = CreateBuff(_model.BuffStat2, _model.BuffValue2);
                if (_model.BuffStat3 != StaticData.BuffStat.None)
                    impact.Buffs[i++] = CreateBuff(_model.BuffStat3, _model.BuffValue3);

                if (i == 0)
                    impact.Buffs[i] = CreateDamageBuff();
            }
        }

        impact.AnimClip = _model.Animation;
        impact.Heal = (int)(_model.Heal + 0.5f);
        impact.AbilLifeTime = _model.LifeTime;
            impact.AoeDamage = (int)(_model.AoeDamage + 0.5f);
            impact.AoeRadius = _model.AoeRange + unit.Radius;
            impact.AoeCenter = target;

        impact.FxName = _model.FxType;
        return impact;
    }

    /// <summary>
    /// Decides a restricted proc; it is false if the unit already holds a buff from this ability,
    /// or if the restriction stat is not one of the five read here.
    /// </summary>
    bool CheckRestriction(UnitController unit)
    {
        if (unit.Buffs.HaveBufFromSource(this))
            return false;

        float stat;
        if (_model.RestrictionStat == StaticData.BuffStat.HP)
            stat = unit.GetHealthNormalized();
        else
            if (_model.RestrictionStat == StaticData.BuffStat.Speed)
                stat = unit.GetSpeed();
            else
                if (_model.RestrictionStat == StaticData.BuffStat.Armor)
                    stat = unit.GetArmor();
                else
                    if (_model.RestrictionStat == StaticData.BuffStat.Damage)
                        stat = unit.GetDamage();
                    else
                        if (_model.RestrictionStat == StaticData.BuffStat.CritChance)
                            stat = unit.GetCritChance();
                        else
                            return false;

        // LessThan and GreaterThan compare strictly, and any other condition means equality as
        // judged by Helper.IsEqual.
        if (_model.RestrictionCond == StaticData.RestrictionCondition.LessThan)
            return stat < _model.RestrictionVal;
        else
            if (_model.RestrictionCond == StaticData.RestrictionCondition.GreaterThan)
                return stat > _model.RestrictionVal;
            else
                return Helper.IsEqual(stat, _model.RestrictionVal);
    }

    /// <summary>
    /// Stat buff for one of the model's three stat slots; Source is this controller, which is what
    /// CheckRestriction looks for on the unit.
    /// </summary>
    BattleBuff CreateBuff(StaticData.BuffStat stat, float val)
    {
        return new BattleBuff
        {
            Type = _model.BuffType,
            Stat = stat,
            Value = val,
            LifeTime = _model.LifeTime,
            TargetType = _model.Class,
            Stuck = _model.Stuck,
            DamageType = StaticData.DamageType.None,
            Source = this,
            Heal = _model.Heal,
            AoeRadius = _model.AoeRange,
            AuraTargetType = _model.TargetType,
            AuraUnitType = _model.AuraUnitType
        };
    }

    /// <summary>
    /// Buff that carries the ability's damage, heal, area damage and burst delay range rather than
    /// a stat change.
    /// </summary>
    BattleBuff CreateDamageBuff()
    {
        var buff = new BattleBuff
        {
            Type = _model.BuffType,
            Stat = StaticData.BuffStat.None,
            LifeTime = _model.LifeTime,
            TargetType = _model.Class,
            Stuck = _model.Stuck,
            Source = this,
            BurstDelayMin = _model.BurstDelayMin,
            BurstDelayMax = _model.BurstDelayMax,
            Damage = _model.Damage,
            Heal = _model.Heal,
            DamageRandom = _model.DamageRandom,
            DamageType = _model.DamageType,
            AoeDamage = (int) (_model.AoeDamage + 0.5f),
            AoeRadius = _model.AoeRange,
            AuraTargetType = _model.TargetType,
            AuraUnitType = _model.AuraUnitType
        };
        // Runs only after the object initializer has set every field, including the burst delay
        // range.
        buff.InitDamageDelay();
        return buff;
    }

    private void AddBuffs(UnitController unit)
    {
        if (_model.BuffType != StaticData.BuffType.None)
        {
            // i counts the stat buffs added; the ++i >= 0 test holds for these small counts, so
            // each configured stat adds its buff.
            int i = 0;
            if (_model.BuffStat1 != StaticData.BuffStat.None)
                if (++i >= 0)
                    unit.AddBuff(CreateBuff(_model.BuffStat1, _model.BuffValue1), unit);
            if (_model.BuffStat2 != StaticData.BuffStat.None)
                if (++i >= 0)
                    unit.AddBuff(CreateBuff(_model.BuffStat2, _model.BuffValue2), unit);
            if (_model.BuffStat3 != StaticData.BuffStat.None)
                if (++i >= 0)
                    unit.AddBuff(CreateBuff(_model.BuffStat3, _model.BuffValue3), unit);
            
            // With no stat configured, the unit still receives one buff of the model's type, with
            // stat None and value 0.
            if (i == 0)
                unit.AddBuff(CreateBuff(StaticData.BuffStat.None, 0), unit);
        }
    }

    /// <summary>
    /// For ready Defence-type abilities, rolls PassiveChance and on success applies the buffs and
    /// heal to the defending unit.
    /// </summary>
    public void ProcessDefence(UnitController unit)
    {
        if (_cooldown < 0)
            if (_model.AbilityType == StaticData.AbilityType.Defence)
            {
                float roll = Helper.SyncRand(0, 1f);
                // A guaranteed defence starts its burst-delay cooldown on every trigger, so it
                // fires at most once per delay.
                if (Helper.IsEqual(_model.PassiveChance, 1))
                    _cooldown = Helper.SyncRand(_model.BurstDelayMin, _model.BurstDelayMax);
                if (roll < _model.PassiveChance)
                {
                    AddBuffs(unit);
                    // The heal rounds as in CalcImpact, and a result of 0 skips the heal call.
                    int health = (int) (_model.Heal + 0.5f);
                    if (health > 0)
                        unit.ApplyHeal(health);
                }
            }
    }

    /// <summary>
    /// Start abilities fire only as self casts; any other class or type returns null.
    /// </summary>
    public BattleImpact ProcessStart(StaticData.WeaponModel weapon, UnitController unit)
    {
        BattleImpact impact = null;

        if (_model.AbilityType == StaticData.AbilityType.Start)
            if (_model.Class == StaticData.AbilityClass.SelfCast)
            {
                impact = CalcImpact(weapon, unit, null);
            }
        return impact;
    }

    public BattleImpact ProcessDead(StaticData.WeaponModel weapon, UnitController unit, UnitController target)
    {
        BattleImpact impact = null;

        // Death abilities buff the dying unit itself for self casts and otherwise return an impact
        // aimed at the target.
        if (_model.AbilityType == StaticData.AbilityType.Dead)
        {
            if (_model.Class == StaticData.AbilityClass.SelfCast)
            {
                AddBuffs(unit);
            }
            else
            {
                impact = CalcImpact(weapon, unit, target);
            }
        }
        return impact;
    }

    /// <summary>
    /// Activation sets the full model cooldown for every Active ability, but only self casts apply
    /// effects here, with area damage added as a separate damage buff flagged IsDamageDeal.
    /// </summary>
    public void ProcessActive(UnitController unit, UnitController target)
    {
        if (_cooldown < 0)
            if (_model.AbilityType == StaticData.AbilityType.Active)
            {
                if (_model.Class == StaticData.AbilityClass.SelfCast)
                {
                    AddBuffs(unit);

                    if (!Helper.IsEqual(_model.AoeDamage, 0))
                    {
                        var buff = CreateDamageBuff();
                        buff.IsDamageDeal = true;
                        unit.AddBuff(buff, unit);
                    }
                }
                _cooldown = _model.Cooldown;
            }
    }

    /// <summary>
    /// Fraction of the cooldown left: 3 seconds of a 10 second cooldown give 0.3. Returns 0 when
    /// ready or when the model cooldown is zero, which avoids dividing by zero.
    /// </summary>
    public float GetNormalizedCooldown()
    {
        if (_cooldown < 0 || Helper.IsEqual(_model.Cooldown, 0))
            return 0;

        return _cooldown/_model.Cooldown;
    }





    #region IBattleAction implementation

    public StaticData.TelegraphType TelegraphType
    {
        get { return _model.Telegraph; }
    }

    public string TelegraphPrefab
    {
        get { return _model.TelegraphPrefab; }
    }

    public float AoeRange
    {
        get { return _model.AoeRange; }
    }

    public float RangeMin
    {
        get { return _model.RangeMin; }
    }

    public float RangeMax
    {
        get { return _model.RangeMax; }
    }

    public float TelegraphAngle
    {
        get { return _model.TelegraphAngle; }
    }

    public float TelegraphSize
    {
        get { return _model.TelegraphSize; }
    }

    public string Icon
    {
        // The model's icon name is resolved under the GUI/Abilities folder.
        get { return "GUI/Abilities/" + _model.Icon; }
    }

    public bool IsActive
    {
        get { return _model.AbilityType == StaticData.AbilityType.Active; }
    }

    public string Animation
    {
        get { return _model.Animation; }
    }

    public float LifeTime
    {
        get { return _model.LifeTime; }
    }

    public StaticData.AbilityModel Model
    {
        get { return _model; }
    }

    public int Count
    {
        get { return 1; }
    }

    #endregion
}
