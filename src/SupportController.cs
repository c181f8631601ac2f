/*
 * A ship-mounted support ability with a limited number of charges. It counts down a cooldown each
 * frame and, for the enemy team, picks its own target. The shared _cooldown field decides
 * readiness: any negative value means ready. ApplyToTarget fires at a unit and ApplyToPoint fires
 * at a position; each builds BattleImpact lists, passes them to the ship's UseSupport, restarts
 * the cooldown and spends a charge. DoUpdate does nothing until StartLive is called. For the
 * player team it only counts the cooldown down and never fires by itself.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SupportController : IBattleAction
{
    private readonly UserData.UserSupport _userSupport;
    /// <summary>
    /// Seconds left before the next use. It starts at -1, and StartLive raises it to 1, so the
    /// first use comes about one second after the support goes live.
    /// </summary>
    private float _cooldown = -1;
    private readonly ShipController _ship;
    private readonly StaticData.TargetingModel _targModel;
    private AudioClip _shotSound;
    private AudioClip _hitSound;
    /// <summary>
    /// Stays false until StartLive and is cleared by Defeat. While false, DoUpdate skips both the
    /// cooldown countdown and target selection.
    /// </summary>
    private bool _isAlive;

    public SupportController(SupportModel model, UserData.UserSupport userSupport, ShipController ship)
    {
        Model = model;
        _userSupport = userSupport;
        _ship = ship;
        // The targeting weights, looked up once by Model.Targeting, drive the scoring in
        // FindTarget.
        _targModel = DataStorage.Targetings[Model.Targeting];
        // A sound is loaded only when its name is non-empty; otherwise it stays null and is passed
        // to UseSupport as null.
        if (!string.IsNullOrEmpty(model.ShotSound))
        {
            _shotSound = ResourcesStorage.GetSound("Sounds/" + model.ShotSound);
        }
        if (!string.IsNullOrEmpty(model.HitSound))
        {
            _hitSound = ResourcesStorage.GetSound("Sounds/" + model.HitSound);
        }
        
    }

    public Team Team { get; set; }

    public SupportModel Model { get; private set; }

    public void DoUpdate(BattleController battle)
    {
        if (!_isAlive)
        {
            return;
        }
        // Once ready, the cooldown is no longer decremented, so it holds its last negative value
        // until the next use resets it.
        if (_cooldown < 0)
        {
            if (Team == Team.Enemy)
            {
                // An enemy heal support waits until the team's Injury reaches the heal amount. For
                // example, with Heal 50 and Injury 30, it sleeps for 2 seconds and then checks
                // again.
                if (Model.Heal > 0 && battle.EnemyTeam.Injury < Model.Heal)//галоусы не юзают если их не ранили
                {
                    _cooldown = 2;//проверить позже
                    return;
                }
                UnitController target = FindTarget(battle);
                if (target != null)
                {
                    // A target cast applies straight to the unit. Other classes hand the unit's
                    // position to the battle, which is expected to route it to ApplyToPoint.
                    if (Model.Class == StaticData.SupportClass.TargetCast)
                    {
                        ApplyToTarget(target);
                    }
                    else
                    {
                        battle.UseSupport(this, target.Position);
                    }
                }
            }
        }
        else
        {
            // The cooldown counts down in frame time only while it is non-negative.
            _cooldown -= Time.deltaTime;
        }
    }

    /// <summary>
    /// Scores every living unit of the chosen team and returns the one with the lowest total.
    /// Because a null target always accepts, the first living unit is taken first. The method
    /// returns null when the team has no living units.
    /// </summary>
    private UnitController FindTarget(BattleController battle)
    {
        TeamController targetTeam;
        if (Model.TargetType == StaticData.TargetType.Friend)
        {
            targetTeam = Team == Team.Enemy ? battle.EnemyTeam : battle.PlayerTeam;
        }
        else
        {
            targetTeam = Team == Team.Enemy ? battle.PlayerTeam : battle.EnemyTeam;
        }
        UnitController target = null;
        float score = 0;
        var shipPos = _ship.Position;
        

        foreach (UnitController unit in targetTeam.GetUnit())
        {
            if (unit.IsDead)//если мертв то не цель нечего по нему стрелять
                continue;
            // The distance is measured to the unit's edge. For example, a unit 10 away with radius
            // 1 gives 9, and a bullet speed of 3 makes flyTime 3. A zero speed or overlapping unit
            // gives 0.
            float distance = (unit.Position - shipPos).magnitude - unit.Radius;//чем ближе пушка к нам тем по нему лучше попасть
            float flyTime = 0;
            if (distance > 0 && !Helper.IsEqual(Model.BulletSpeed, 0))
                flyTime = distance / Model.BulletSpeed;
            float targetDistSc = _targModel.Distance * flyTime;
            float baseDamage = DataStorage.GetArmoryDps(unit.Model.ArmorType, Model.DamageType);
            float damageSc = baseDamage * _targModel.DPS;
            float typeSc = 0;
            if (_targModel.Type == unit.Model.UnitType)
                typeSc = _targModel.TypePriority;
            float moveStSc = 0;
            if (unit.IsMoving)
                moveStSc = _targModel.TargetMove;
            float standSc = 0;
            if (!unit.IsMoving)
                standSc = _targModel.TargetStand;
            float aoeSc = 0;
            // The AoE term counts only when both the weight and Model.AoeDamage are non-zero. The
            // count comes from whichever telegraph shape applies; other shapes leave it at 0.
            if (!Helper.IsEqual(_targModel.NumberOfTarget, 0) && Model.AoeDamage > 0)
            {
                int targetsNum = 0;
                if (Model.Telegraph == StaticData.TelegraphType.Circle)
                {
                    targetsNum = targetTeam.NumAoeCircleTargets(unit.Position, Model.AoeRange);
                }
                if (Model.Telegraph == StaticData.TelegraphType.Line)
                {
                    targetsNum = targetTeam.NumAoeLineTargets(unit.Position, shipPos, Model.TelegraphAngle);
                }
                if (Model.Telegraph == StaticData.TelegraphType.Sector)
                {
                    // The sector query takes the half-angle in radians, so a 60° telegraph passes
                    // about 0.524 (30°).
                    targetsNum = targetTeam.NumAoeSectorTargets(unit.Position, shipPos, Model.TelegraphAngle * Mathf.Deg2Rad * 0.5f);
                }
                aoeSc = _targModel.NumberOfTarget * targetsNum;
            }
            // A unit at full health adds 0, and one at half health adds half of TargetHP.
            float hpSc = _targModel.TargetHP *(1-unit.GetHealthNormalized());
            float unitScore = targetDistSc + damageSc + unit.Targeting + typeSc + moveStSc + standSc + aoeSc + hpSc;
            if (target == null || score > unitScore)
            {
                target = unit;
                score = unitScore;
            }
        }
        return target;
    }

    public void Defeat()
    {
        _isAlive = false;
    }

    public void StartLive()
    {
        _isAlive=true;
        RunGlobalCooldown();
    }

    /// <summary>
    /// Spends one charge locally. Only the player team also sends a request built from the battle
    /// mode and the support ID.
    /// </summary>
    private void DecCharges()
    {
        _userSupport.Count--;
        if (Team == Team.PLayer)
        {
            Helper.DoBaseRequest(BattleScreensManager.BattleMode + "/support/" + _userSupport.ID,null,null);
        }
    }
    /// <summary>
    /// Travel time plus Model.Delay. For example, a distance of 20, speed 10 and delay 0.5 give
    /// 2.5. A bullet speed of 1 or less uses the delay alone.
    /// </summary>
    private float GetDelay(Vector3 target)
    {
        if (Model.BulletSpeed > 1)
            return (_ship.Position - target).magnitude / Model.BulletSpeed + Model.Delay;
        return Model.Delay;
    }

    public void ApplyToTarget(UnitController target)
    {
        // Fires only when both ready and holding a charge; otherwise nothing changes. The cooldown
        // is reset before any impact is built.
        if (_cooldown < 0 && _userSupport.Count>0)
        {
            _cooldown = Model.Cooldown;
            var impacts = new List<BattleImpact>();
            var impact = new BattleImpact
            {
                Damage = Model.Damage,
                Heal = Model.Heal,
                DamgeType = Model.DamageType,
            };
            // Each non-None stat fills the next slot of impact.Buffs, so the array needs room for
            // every set stat. With none set, a single damage buff goes into slot 0.
            if (Model.BuffType != StaticData.BuffType.None)
            {
                int buffCount = 0;
                if (Model.BuffStat1 != StaticData.BuffStat.None)
                    impact.Buffs[buffCount++] = CreateBuff(Model.BuffStat1, Model.BuffValue1);
                if (Model.BuffStat2 != StaticData.BuffStat.None)
                    impact.Buffs[buffCount++] = CreateBuff(Model.BuffStat2, Model.BuffValue2);
                if (Model.BuffStat3 != StaticData.BuffStat.None)
                    impact.Buffs[buffCount++] = CreateBuff(Model.BuffStat3, Model.BuffValue3);
                if (buffCount == 0)
                    impact.Buffs[buffCount] = CreateDamageBuff();
            }              
            impacts.Add(impact);
            // Any positive Heal sends the impact as a heal; otherwise it is applied as damage with
            // an upward direction. Both use the distance-based delay.
            if (impact.Heal > 0)
            {
                target.ApplyHeal(impacts, GetDelay(target.Position));
            }
            else
            {
                target.ApplyDamage(impacts, Vector3.up, GetDelay(target.Position), null);
            }
            
            // The ship receives the same impact list already applied to the target, together with
            // the optional sounds.
            _ship.UseSupport(target.Position, this, impacts, _shotSound, _hitSound);
            DecCharges();
        }
    }

    

    /// <summary>
    /// A stat buff always uses AreaCast targeting and no damage type, whatever the support class
    /// is.
    /// </summary>
    private BattleBuff CreateBuff(StaticData.BuffStat stat, float val)
    {
        return new BattleBuff
        {
            Type = Model.BuffType,
            Stat = stat,
            Value = val,
            LifeTime = Model.LifeTime,
            TargetType = StaticData.AbilityClass.AreaCast,
            Stuck = 1,
            DamageType = StaticData.DamageType.None,
            Source = this,
            Heal = Model.Heal,
            AoeRadius = Model.AoeRange
        };
    }

    private BattleBuff CreateDamageBuff()
    {
       // AoeDamage is rounded to the nearest whole number for non-negative values, so 2.5 becomes
       // 3 and 2.4 becomes 2.
       var baff = new BattleBuff
        {
            Type = Model.BuffType,
            Stat = StaticData.BuffStat.None,
            LifeTime = Model.LifeTime,
            Stuck = 1,
            Source = this,
            BurstDelayMin = Model.BurstDelayMin,
            BurstDelayMax = Model.BurstDelayMax,
            Damage = Model.Damage,
            Heal = Model.Heal,
            DamageRandom = Model.DamageRandom,
            DamageType = Model.DamageType,
            AoeDamage = (int)(Model.AoeDamage + 0.5f),
            AoeRadius = Model.AoeRange
        };
        if (Model.Class == StaticData.SupportClass.TargetCast)
        {
            baff.TargetType = StaticData.AbilityClass.CurrentTargetCast;
        }
        else
        {
            baff.TargetType = StaticData.AbilityClass.AreaCast;
        }
        // InitDamageDelay runs after every field, including the burst delay range, has been
        // assigned.
        baff.InitDamageDelay();
       return baff;
    }

    /// <summary>
    /// Copies the fields shared by every point impact. UseNearestTarget is set only for target
    /// casts.
    /// </summary>
    private void FillImpactData(BattleImpact impact)
    {
        impact.AoeDamage = Model.AoeDamage;
        impact.AoeDamageRandom = Model.DamageRandom;
        impact.DamgeType = Model.DamageType;
        impact.AoeTelegraphType = Model.Telegraph;
        impact.Heal = Model.Heal;
        impact.UseNearestTarget = Model.Class == StaticData.SupportClass.TargetCast;
    }

    /// <summary>
    /// Spreads AmmoCount shells evenly around a random starting angle. For example, 4 shells land
    /// 90° apart, each at 10–100% of AoeRange from the centre. When Damage is non-zero, each shell
    /// adds a second impact with a 0.05 radius carrying Model.Damage, giving 2×AmmoCount entries.
    /// </summary>
    private List<BattleImpact> GetImpactsForMultyAmmo(Vector3 target)
    {
        var impacts = new List<BattleImpact>();
        float angle = Helper.SyncRand(0, 360) * Mathf.Deg2Rad;
        for (int i = 0; i < Model.AmmoCount; i++)
        {
            // The angle advances before the first shell, so shell i sits at the start angle plus
            // (i+1)·360°/AmmoCount.
            angle += 2 * Mathf.PI / Model.AmmoCount; 
            float distKoef = Helper.SyncRand(0.1f, 1f);
            Vector3 newTarget = target + new Vector3(distKoef * Model.AoeRange * Mathf.Cos(angle), 0, distKoef * Model.AoeRange * Mathf.Sin(angle));
            var impact = new BattleImpact
            {
                AoeAngle = Model.TelegraphAngle * Mathf.Deg2Rad * 0.5f,
                AoeRadius = Model.AoeRange,
                AoeCenter = newTarget,
            };

            FillImpactData(impact);
            impacts.Add(impact);
            if (Model.Damage != 0)
            {
                impact = new BattleImpact();
                FillImpactData(impact);
                impact.AoeDamage = Model.Damage;
                impact.AoeRadius = 0.05f;
                impact.AoeCenter = newTarget;
                impact.AoeAngle = Model.TelegraphAngle * Mathf.Deg2Rad * 0.5f;
                impacts.Add(impact);
            }
        }
        return impacts;
    }

    public List<BattleImpact> ApplyToPoint(Vector3 target, out float delay)
    {
        // If the support is not ready or has no charges, the caller gets delay -1 and an empty
        // list.
        delay = -1.0f;
        var impacts = new List<BattleImpact>();
        if (_cooldown < 0 && _userSupport.Count>0)
        {
            _cooldown = Model.Cooldown;
            if (Model.AmmoCount > 1)
            {
                impacts.AddRange(GetImpactsForMultyAmmo(target));
            }
            else
            {
                var impact = new BattleImpact();
                FillImpactData(impact);
                impact.AoeCenter = target;
                // A line telegraph keeps the raw TelegraphAngle and reaches out to RangeMax. Other
                // shapes get a half-angle in radians and AoeRange.
                if (Model.Telegraph == StaticData.TelegraphType.Line)
                {
                    impact.AoeAngle = Model.TelegraphAngle;
                    impact.AoeRadius = Model.RangeMax;
                }
                else
                {
                    impact.AoeAngle = Model.TelegraphAngle * Mathf.Deg2Rad * 0.5f;
                    impact.AoeRadius = Model.AoeRange;
                }
                if (Model.BuffType != StaticData.BuffType.None)
                {
                    int buffCount = 0;
                    if (Model.BuffStat1 != StaticData.BuffStat.None)
                        impact.Buffs[buffCount++] = CreateBuff(Model.BuffStat1, Model.BuffValue1);
                    if (Model.BuffStat2 != StaticData.BuffStat.None)
                        impact.Buffs[buffCount++] = CreateBuff(Model.BuffStat2, Model.BuffValue2);
                    if (Model.BuffStat3 != StaticData.BuffStat.None)
                        impact.Buffs[buffCount++] = CreateBuff(Model.BuffStat3, Model.BuffValue3);
                    if (buffCount == 0)
                        impact.Buffs[buffCount] = CreateDamageBuff();
                } 
                impacts.Add(impact);
            }
            // The delay is travel time plus 0.1, or just 0.1 when BulletSpeed is 0 or less.
            if (Model.BulletSpeed > 0)
            {
                delay = (_ship.Position - target).magnitude / Model.BulletSpeed + 0.1f;
            }
            else
            {
                delay = 0.1f;
            }
            // This runs after both branches. A multi-ammo shot with Damage therefore also gets a
            // 0.05-radius impact at the aim point itself.
            if (Model.Damage != 0)
            {
                var impact = new BattleImpact();
                FillImpactData(impact);
                impact.AoeDamage = Model.Damage;
                impact.AoeRadius = 0.05f;
                impact.AoeCenter = target;
                impact.AoeAngle = Model.TelegraphAngle * Mathf.Deg2Rad * 0.5f;
                impacts.Add(impact);
            }
            _ship.UseSupport(target, this, impacts, _shotSound, _hitSound);
            DecCharges();
        }
        return impacts;
    }

    /// <summary>
    /// Returns 1 just after use and falls toward 0. Once ready, the result is slightly negative,
    /// because the cooldown stops just below zero.
    /// </summary>
    public float GetNormalizedCooldown()
    {
        return _cooldown / Model.Cooldown;
    }

    /// <summary>
    /// Guarantees at least one second of wait without shortening a longer one. For example, 3.2
    /// stays 3.2, while -0.01 becomes 1.
    /// </summary>
    public void RunGlobalCooldown()
    {
        _cooldown = Mathf.Max(1,_cooldown);
    }

    


    public StaticData.TelegraphType TelegraphType
    {
        get { return Model.Telegraph; }
    }

    public string TelegraphPrefab
    {
        get { return Model.TelegraphPrefab; }
    }

    public float AoeRange
    {
        get { return Model.AoeRange; }
    }

    public float RangeMin
    {
        get { return Model.RangeMin; }
    }

    public float RangeMax
    {
        get { return Model.RangeMax; }
    }

    public float TelegraphAngle
    {
        get { return Model.TelegraphAngle; }
    }

    public float TelegraphSize
    {
        get { return Model.TelegraphSize; }
    }

    public string Icon
    {
        get
        {
            return "GUI/Supports/" + Model.Icon;
        }
    }

    /// <summary>
    /// The remaining charges, read from the user's support record that DecCharges decrements.
    /// </summary>
    public int Count
    {
        get { return _userSupport.Count; }
    }

    
}
