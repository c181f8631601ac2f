/*
 * Presents one battle unit in the scene: navigation, animation, overhead HUDs, fx, sounds, pending
 * hits and jump arcs. Awake caches the components that the other methods use, and Init then
 * applies the unit's speed and turning data. Each frame the owner passes the current hp into
 * DoUpdate. DoUpdate applies buff effects, timed buff damage and delayed hits from ApplyDamage,
 * moves any jump along, and returns the new hp. While a unit stands still, StopMoving swaps the
 * NavMeshAgent for the NavMeshObstacle. MoveTo swaps them back when it needs to walk. The lock
 * timers set by throws, abilities and attacks block MoveTo and RotateTo.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

[Serializable]
public class UnitView : MonoBehaviour
{
    /// <summary>
    /// Hits queued by ApplyDamage, each with its own countdown. DoUpdate applies an entry once its
    /// Delay drops below zero and then removes it.
    /// </summary>
    private readonly List<Damage> _damages = new List<Damage>();
    private Animation _anims;
    private NavMeshAgent _agent;
    private NavMeshObstacle _obstacle;
    private Transform _self;
    private Vector3 _lastPos;
    private Vector3 _lastTargetPos;
    private bool _needReposition;
    private OverHudTop _topOverHud;
    private OverHudBottom _bottomOverHud;
    private float _jumpHeight;
    private Vector3 _jumpFrom;
    private Vector3 _jumpTo;
    private float _jumpSpeed;
    protected FxSwitcher _fx;
    private EquipsView _equips;
    private Color _bodyColor;
    /// <summary>
    /// Yaw tolerance in degrees under which ForceRotateTo counts the unit as already facing its
    /// target. Init sets it to 4 for size-1 units and 8 for all others.
    /// </summary>
    private float _minAngle = 10;
    /// <summary>
    /// Countdowns in seconds that DoUpdate reduces every frame. While positive, RotateTo or MoveTo
    /// does nothing.
    /// </summary>
    private float _lockRotationTime = -1f;
    private float _lockMoveTime = -1f;
    /// <summary>
    /// Jump progress. DoJump sets it to 1, and DoUpdate counts it down toward 0. A value of -1
    /// means no jump is running.
    /// </summary>
    private float _jumpPos = -1;

    public GameObject TopOverHud;
    public GameObject BottomOverHud;
    public AnimDelay[] AnimDelays;
    public Color PvPColor;

    public float MoveAnimScale = 1f;

    [HideInInspector]
    public bool CanDrag { get; set; }

    public bool NowDraging { get; set; }
    public float Radius { get; private set; }
    public float Height { get; private set; }
    public bool IsJumping { get { return _jumpPos >= 0; } }

    public Renderer Body;
    public Renderer Sword;

    public int Size { get; set; }

    private void Awake()
    {
        // A cached agent shows that Awake already ran, so the components and HUD clones are not
        // set up twice.
        if (_agent != null) return;

        _agent = GetComponent<NavMeshAgent>();
        _obstacle = GetComponent<NavMeshObstacle>();
        _anims = GetComponentInChildren<Animation>();
        // A unit without a "dead" clip loses all of its animations. Every later animation call
        // checks for null and plays nothing.
        if (_anims != null && _anims.GetClip("dead") == null)
            _anims = null;

        _self = transform;

        Height = _agent.height;
        Radius = _agent.radius;

        var obj = Helper.Clone(TopOverHud, transform);
        if (obj != null)
        {
            _topOverHud = obj.GetComponent<OverHudTop>();
            var topHudPos = _topOverHud.transform.position;
            // The top HUD is set to a world height of the agent height plus 0.3.
            topHudPos.y = Height + 0.3f;
            _topOverHud.transform.position = topHudPos;
        }

        if (BottomOverHud != null)
        {
            obj = Helper.Clone(BottomOverHud, transform);
            if (obj != null)
                _bottomOverHud = obj.GetComponent<OverHudBottom>();
        }


        _fx = GetComponent<FxSwitcher>();
        _fx.Init();

        _equips = GetComponent<EquipsView>();
        if (_equips != null)
            _equips.EquipWeapon(string.Empty);

        // The body color is reapplied to the material every DoUpdate. When the material has no
        // _Color, or the alpha is near zero, white is used.
        _bodyColor = Body != null && Body.material.HasProperty("_Color") ? Body.material.color : Color.white;
        if (Helper.IsEqual(_bodyColor.a, 0f, 0.001f))
            _bodyColor = Color.white;

        // Sound channel 0 carries one-shot sounds, and channel 1 carries the looping stun sound.
        _sounds = GetComponents<AudioSource>();
    }

    public void SetUnitType(StaticData.UnitType type, int level)
    {
        _topOverHud.SetShield(type, level);
    }

    public void Init(StaticData.UnitModel data)
    {
        // The model speed is scaled by the global unit speed factor. DoUpdate then adds the Speed
        // buff each frame.
        _agent.speed = data.Speed * BattleController.UnitsSpeed;
        _agent.angularSpeed = data.AngularSpeed;

        if (_bottomOverHud != null)
            _bottomOverHud.Setup(data.HP, _agent.radius);

        _minAngle = (data.Size == 1 ? 0.5f : 1f) * 8f;

        _lastPos = Position;

        _topOverHud.SetTitle(string.Empty);
        _topOverHud.SetShield(StaticData.UnitType.None, 0);
    }

    public void EnableDragging(bool val)
    {
    }

    public void UsePvpColor()
    {
        _bodyColor = PvPColor;
    }

    public void SetArenaColor(Color c)
    {
        _bodyColor = c;
    }

    public void Die()
    {
        // A unit that dies in mid-jump is dropped straight to its landing height, and its shadow
        // is shown again.
        if (_jumpPos > 0)
        {
            _jumpPos = -1;
            var pos = _self.position;
            pos.y = _jumpTo.y;
            _self.position = pos;
            Stop();

            if (_bottomOverHud != null)
                _bottomOverHud.SetShadowVis(true);
        }

        if(_wasStunned)
            StopSound(Stun, 1);

        Stop();

        _topOverHud.SetTitle(string.Empty);
        if (_anims != null && _anims.GetClip("dead") != null)
        {
            _anims.Play("dead");
        }
        else
        {
            // When there is no death animation, the whole object is hidden.
            gameObject.SetActive(false);
        }
        // Turning the obstacle off lets other agents walk through the body.
        _obstacle.enabled = false;

        if (_fx != null)
        {
            _fx.StopAll();
            _fx.Play("dead", 3, -1);
        }

        StopSounds();
        PlaySound(Dead, 0, false, 0.3f);

        if (_bottomOverHud != null)
            _bottomOverHud.SetTargetVis(false);
    }

    private void StopSounds()
    {
        if (_sounds == null || _sounds.Length <= 0)
            return;

        // Only channels 0 and 1 are stopped. Any other AudioSource keeps playing.
        _sounds[0].Stop();

        if (_sounds.Length <= 1)
            return;

        _sounds[1].Stop();
    }

    private void PlaySound(AudioClip clip, int channel = 0, bool loop = false, float delay = 0.3f)
    {
        if (_sounds == null) return;
        if (_sounds.Length <= channel)
            return;

        // Nothing plays if the clip is missing, the source is disabled or its GameObject is
        // inactive. Otherwise the clip starts after delay seconds.
        if(clip != null && _sounds[channel].enabled && _sounds[channel].gameObject.activeSelf)
        {
            _sounds[channel].clip = clip;
            _sounds[channel].loop = loop;
            _sounds[channel].PlayDelayed(delay);
        }
    }

    public void PlayThrowSound(float delay)
    {
        PlaySound(Throw, 0, false, delay);
    }

    public void PlayStunSound(float delay)
    {
        PlaySound(Stun, 1, true, delay);
    }

    private void StopSound(AudioClip clip, int channel = 0)
    {
        if (_sounds == null) return;
        if (_sounds.Length <= channel) return;
        // The channel stops only if it is still playing this clip, so a sound that replaced it is
        // not cut off.
        if (clip != null && _sounds[channel].clip == clip)
        {
            _sounds[channel].Stop();
        }   
    }

    public void StopMoving()
    {
        if (_agent.enabled)
            _agent.ResetPath();

        _lastPos = Position;
        // A unit that stands still is an obstacle instead of an agent, so other agents path around
        // it.
        _agent.enabled = false;
        _obstacle.enabled = true;
        // A zero last target forces the next walking MoveTo to issue a new destination.
        _lastTargetPos = Vector3.zero;
    }

    public virtual int DoUpdate(int hp, StaticData.UnitModel data, BuffList buffs)
    {
        _fx.DoUpdate();

        // At zero hp only the fx update runs. Buffs, damage and jumps are all skipped.
        if (hp == 0)
            return 0;

        var dSpeed = buffs.GetValForStat(StaticData.BuffStat.Speed);

        if (_bottomOverHud != null)
            _bottomOverHud.SetTargetVis(buffs.HasTypeActived(StaticData.BuffType.HeroTarget));

        var speed = (data.Speed + dSpeed) * BattleController.UnitsSpeed;
        // Slow buffs cannot bring the speed below 0.2.
        if (speed < 0.2f) speed = 0.2f;
        _agent.speed = speed;

        var dHp = buffs.GetValForStat(StaticData.BuffStat.HP);

        if (buffs.HasTypeActived(StaticData.BuffType.Stun) && _anims != null)
        {
            // A stun starting during a jump waits until the jump has ended.
            if (_jumpPos <= 0)
            {
                StopMoving();
                _anims.CrossFade("stun", 0.3f);
                _fx.Play("stun", 0.3f, -1);
                _wasStunned = true;
            }
        }
        else if (_wasStunned)
            StopSound(Stun, 1);

        _lockRotationTime -= Time.deltaTime;
        _lockMoveTime -= Time.deltaTime;

        var thrBuff = buffs.GetBuffByType(StaticData.BuffType.Throw);
        if (thrBuff != null && thrBuff.ApplyDelay <= 0 && _anims != null)
        {
            StopMoving();
            _anims.CrossFade("throw", 0.3f);
            // The throw locks turning for the throw clip length minus 0.1 seconds, and locks
            // movement at least as long. The unit turns away from the force direction.
            _lockRotationTime = Mathf.Max(_lockRotationTime, _anims.GetClip("throw").length - 0.1f);
            _lockMoveTime = Mathf.Max(_lockMoveTime, _lockRotationTime);
            ForceRotateTo(Position - thrBuff.ForceDir);
        }

        for (int i = 0; i < buffs.Count; i++)
        {
            var buff = buffs[i];
            // Only buffs with a damage type and no area damage tick here.
            if (buff.DamageType == StaticData.DamageType.None || buff.AoeDamage > 0) continue;
            buff.DamageDelay -= Time.deltaTime;
            if (buff.DamageDelay < 0)
            {
                var damage = buff.GetDamage();

                // The popup shows the full tick before any HP buff absorbs part of it.
                _topOverHud.ShowDamage(-damage);
                
                if(dHp > 0)
                    damage = buffs.DecHealthBufs(damage);

                hp = Math.Max(0, hp - damage);
                buff.InitDamageDelay();
            }
        }

        UnitController attacker = null;

        for (int i = 0; i < _damages.Count; i++)
        {
            // A negative delay marks an entry that was already applied and is waiting for
            // RemoveAll.
            if (_damages[i].Delay < 0) continue;
            _damages[i].Delay -= Time.deltaTime;
            if (_damages[i].Delay < 0)
            {
                if (_damages[i].Value < 0)
                {
                    // A negative value is a heal, capped at the missing hp. With max HP 100, hp 90
                    // and value -25, the heal becomes -10 and hp ends at 100. At full hp it
                    // becomes 0 and no heal text is shown.
                    _damages[i].Value = -Math.Min(-_damages[i].Value, data.HP - hp);
                    if(_damages[i].Value < 0)
                        _topOverHud.ShowHeal(-_damages[i].Value);
                }
                else
                {
                    _topOverHud.ShowDamage(-_damages[i].Value);
                }

                hp = Math.Max(0, hp - _damages[i].Value);
                // The kill goes to the attacker of the last hit processed this frame that left hp
                // at zero.
                if (hp == 0) attacker = _damages[i].Attacker;
                _damages[i].Value = 0;
            }
        }

        _damages.RemoveAll(d => d.Delay < 0);

        if (hp > 0 && _jumpPos > 0)
        {
            _jumpPos -= _jumpSpeed * Time.deltaTime;
            if (_jumpPos <= 0f)
            {
                _self.position = _jumpTo;
                Stop();

                if (_bottomOverHud != null)
                    _bottomOverHud.SetShadowVis(true);
            }
            else
            {
                // p goes from 0 to 1 as _jumpPos falls. The height offset is _jumpHeight × p × (1
                // − p), which peaks at p = 0.5. A height of 16 gives a peak of 4 units. At a rate
                // of 0.9 per second, a jump lasts about 1.1 seconds.
                var p = 1f - _jumpPos;
                var diff = _jumpTo - _jumpFrom;
                var newPos = _jumpFrom + diff * p;
                newPos.y += _jumpHeight * p * _jumpPos;
                _self.position = newPos;
            }
        }

        if (attacker != null && hp == 0)
            attacker.AddKill();

        if (Body != null)
            Body.material.color = _bodyColor;

        return hp;
    }

    public Vector3 Position
    {
        get { return _self.position; }
        set
        {
            // Setting the position directly first stops agent movement, so the agent does not pull
            // the unit back. It also resets _lastPos, so the jump is not read as walking speed.
            if (_agent.enabled)
                StopMoving();
            _self.position = value;
            _lastPos = value;
        }
    }

    public void SyncPos(Vector3 pos)
    {
        // While the agent is enabled, the agent controls the position, so outside syncs are
        // ignored.
        if (!_agent.enabled)
        {
            _self.position = pos;
            _lastPos = pos;
        }
    }

    public void MoveTo(Vector3 pos)
    {
        if (_lockMoveTime > 0)
            return;

        // The first call after standing still only switches from obstacle to agent. The
        // destination is set on a later call.
        if (!_agent.enabled)
        {
            _obstacle.enabled = false;
            _agent.enabled = true;
            _needReposition = true;
            return;
        }

        // A new destination and a restart of the walk clip happen only when the target moves more
        // than 0.1.
        if((_lastTargetPos - pos).magnitude > 0.1f)
        {
            _agent.SetDestination(pos);
            if (_anims != null)
                _anims.Play("walk");
            _lastTargetPos = pos;
        }

        if (_anims != null)
            _anims["walk"].normalizedSpeed = MoveAnimScale * (_lastPos - Position).magnitude / Time.deltaTime;
        _lastPos = Position;
    }

    public void Stop()
    {
        StopMoving();
        _lastPos = Position;
    }

    public void PlayIdle()
    {
        if (_anims != null && _anims.GetClip("idle"))
        {
            _anims.CrossFade("idle", 0.3f);
        }
    }

    public void PlayAnim(string clipName)
    {
        if (_anims != null && _anims.GetClip(clipName))
        {
            _anims.CrossFade(clipName, 0.3f);
            _anims.PlayQueued("idle");
        }
    }

    public bool RotateTo(Vector3 pos)
    {
        if (_lockRotationTime > 0)
            return false;

        return ForceRotateTo(pos);
    }

    private void NormalizeQuaternion(ref Quaternion q)
    {
        var s = 0f;
        for (var i = 0; i < 4; i++)
            s += q[i]*q[i];

        // A quaternion with squared length below 0.001 cannot be normalized, so identity is used.
        // Otherwise each component is scaled by 1 over the length.
        if (s < 0.001f)
        {
            q = Quaternion.identity;
            return;
        }

        s = 1f/Mathf.Sqrt(s);
        for (var i = 0; i < 4; i++)
            q[i] *= s;
    }

    private bool ForceRotateTo(Vector3 pos)
    {
        var toPos = pos - _self.position;
        // The return value is true when the unit already faces the target or is within 0.1 of it,
        // and false while it is still turning.
        if (toPos.magnitude < 0.1f)
        {
            return true;
        }

        var quat = Quaternion.LookRotation(pos - _self.position, Vector3.up);

        var diffY = Mathf.Abs(quat.eulerAngles.y - _self.eulerAngles.y);
        if (diffY < _minAngle)
            return true;
        // The per-frame turn in radians is also the Lerp factor. With angularSpeed 120 and a frame
        // of 0.02 seconds, the turn is 2.4 degrees and each frame moves 0.042 of the way. Smaller
        // gaps are closed at once.
        var rotSpeed = Time.deltaTime * _agent.angularSpeed * Mathf.Deg2Rad;
        if (diffY > Mathf.Abs(rotSpeed * Mathf.Rad2Deg))
            _self.rotation = Quaternion.Lerp(_self.rotation, quat, rotSpeed);
        else if (!Helper.IsEqual(Mathf.Abs(diffY), 0f, 0.001f))
            _self.rotation = quat;
        return false;
    }

    private bool FullRotateTo(Vector3 pos)
    {
        if ((pos - _self.position).magnitude < 0.1f)
        {
            return true;
        }

        // The unit snaps straight to the target direction, including any vertical tilt, with no
        // gradual turn.
        _self.rotation = Quaternion.LookRotation(pos - _self.position, Vector3.up);
        return false;
    }

    public float GetAngleTo(Vector3 pos)
    {
        var toPos = pos - _self.position;
        toPos.y = 0;
        // The target is flattened to the ground plane. Targets closer than 1 unit count as 0
        // degrees away. The result is the absolute yaw difference in degrees.
        if(toPos.sqrMagnitude < 1f)
            return 0;

        return Mathf.Abs(Quaternion.LookRotation(toPos, Vector3.up).eulerAngles.y - _self.eulerAngles.y);
    }

    public void PlaySpecialIdle()
    {
        if(_anims != null && _anims.GetClip("idle_sp") != null)
        {
            _anims.CrossFade("idle_sp", 0.3f);
            _anims.PlayQueued("idle");
            PlaySound(Idle, 0, false, 0.3f);
        }
    }

    public float DoAttack(List<BattleImpact> impacts, out float animLength)
    {
        string anim = "attack1_0";

        // A unit whose animation was dropped in Awake plays no clip, so its attack has no length.
        if (_anims == null)
        {
            animLength = 0;
            return GetAnimDelay(anim);
        }

        // The last impact whose clip exists, or which falls back to attack2_0, picks the
        // animation. Each impact fx lasts for the longer of the clip and the ability lifetime.
        foreach (var impact in impacts)
        {
            if (!string.IsNullOrEmpty(impact.AnimClip))
            {
                if (_anims.GetClip(impact.AnimClip) != null)
                    anim = impact.AnimClip;
                else if (impact.AnimClip.StartsWith("attack2") && _anims.GetClip("attack2_0") != null)
                    anim = "attack2_0";
            }

            if (!string.IsNullOrEmpty(impact.FxName))
            {
                var fxTime = Mathf.Max(_anims.GetClip(anim).length, impact.AbilLifeTime);
                _fx.Play(impact.FxName, fxTime, 0.3f);
            }
        }

        // Attack sounds play about half the time. When a sound plays, a voice line replaces it one
        // time in eight.
        bool playSfx = UnityEngine.Random.Range(0f, 1f) < 0.5f;
        bool playVo = UnityEngine.Random.Range(0f, 1f) < 0.125f;

        var attackSfx = playSfx ? Attack0 : null;
        var attackVo = playSfx ? Attack0Vo : null;

        if (anim == "attack1_1" && playSfx)
        {
            attackVo = Attack1Vo;
            attackSfx = Attack1;
        }

        // The crit and ability clips set their sounds regardless of the random sound roll.
        if (anim == "attack1_2")
        {
            attackVo = CritVo;
            attackSfx = Crit;
        }

        if (anim == "attack2_0" && playSfx)
        {
            attackVo = Attack2Vo;
            attackSfx = Attack2;
        }

        if (anim == "ability" || anim == "ability1")
        {
            attackVo = Ability1Vo;
            attackSfx = Ability1;
        }

        if(anim == "ability2" && Ability2 != null)
        {
            attackSfx = Ability2;
        }

        if (anim == "ability3" && Ability3 != null)
        {
            attackSfx = Ability3;
        }

        if (anim.StartsWith("attack"))
        {
            // With the Sfx option at 2, attack fx always play. At 1 they play about 30% of the
            // time.
            if(Options.Instance.Sfx == 2 || (Options.Instance.Sfx == 1 && UnityEngine.Random.Range(0, 100) < 30))
            {
                if(anim.EndsWith("_2") && _fx.Crit != null)
                {
                    _fx.Play("crit", _anims.GetClip(anim).length, 0.3f);
                }
                else if(anim == "attack1_1" && _fx.Attack1 != null)
                {
                    _fx.Play("attack1", _anims.GetClip(anim).length, 0.3f);
                }
                else
                    PlayFx("attack", _anims.GetClip(anim).length, 0.3f);
            }
        }
        else
            _lockMoveTime = _anims.GetClip(anim).length;

        if(attackSfx != null)
        {
            if (playVo && attackVo != null)
            {
                PlaySound(attackVo, 0, false, 0.3f);
            }
            else
            {
                PlaySound(attackSfx, 0, false, 0.3f);
            }
        }

        _anims.CrossFade(anim, 0.3f);
        _anims.PlayQueued("idle");

        animLength = _anims.GetClip(anim).length;
        return GetAnimDelay(anim);
    }

    public bool CanMove()
    {
        return _lockMoveTime <= 0;
    }

    public virtual float PlayAbility(AbilityController ability, Vector3 target, AmmoView ammo)
    {
        // When movement is already locked, the running animation is left alone and the lock is not
        // extended. The return value still gives the ability duration.
        var ignoreLock = _lockMoveTime > 0;
        var anim = _anims != null ? _anims.GetClip(ability.Animation) : null;
        if (anim != null)
        {
            if (!ignoreLock)
                _anims.CrossFade(anim.name, 0.3f);

            // A clip that does not loop sets the duration itself. A looping clip, or no clip,
            // falls back to the ability lifetime.
            if (anim.wrapMode != WrapMode.Loop)
            {
                if (!ignoreLock)
                {
                    StopMoving();
                    _anims.PlayQueued("idle");
                    _lockMoveTime = Mathf.Max(_lockMoveTime, anim.length);
                }
                return anim.length;
            }
        }

        if (!ignoreLock)
            _lockMoveTime = Mathf.Max(_lockMoveTime, ability.LifeTime);
        return ability.LifeTime;
    }

    public void PlayFx(string fxName, float lifeTime, float delay)
    {
        if (_fx != null && !string.IsNullOrEmpty(fxName))
        {
            _fx.Play(fxName, lifeTime, delay);
        }
    }

    public void ApplyDamage(int damage, float delay, bool weapon, UnitController attacker)
    {
        // The hit is scaled by the global damage factor and rounded, so 25 at a factor of 1.2
        // becomes 30. Negative values act as heals in DoUpdate.
        var dmg = new Damage
                      {
                          Value = Mathf.RoundToInt(damage * BattleController.UnitsDamage),
                          Delay = delay,
                          Attacker = attacker
                      };
        _damages.Add(dmg);
        if (weapon)
        {
            // Only a positive weapon hit with a known attacker triggers the attacker's vampiric
            // effect.
            if(damage > 0 && attacker != null)
                attacker.ApplyVampiric();

            _fx.PlayRandomOnhit(delay);
        }
    }

    private float GetAnimDelay(string anim)
    {
        // The first entry with a matching name gives the hit delay. Unlisted animations use 0.3
        // seconds.
        foreach (var animDelay in AnimDelays)
        {
            if (animDelay.Anim == anim)
                return animDelay.Delay;
        }
        return 0.3f;
    }

    public void Victory()
    {
        if (_jumpPos > 0)
        {
            _jumpPos = -1;
            var pos = _self.position;
            pos.y = _jumpTo.y;
            _self.position = pos;
            Stop();

            if (_bottomOverHud != null)
                _bottomOverHud.SetShadowVis(true);
        }

        if (_fx != null)
            _fx.StopAll();

        StopMoving();
        if (_anims != null)
        {
            _anims.Stop();
            _anims.CrossFade("win", 0.3f);
            _anims.PlayQueued("idle");
        }

        StopSounds();
        PlaySound(Win, 0, false, 0.3f);
    }

    public void DoJump(Vector3 to, float speed, StaticData.TrajectoryType trajectory)
    {
        FullRotateTo(to);
        _jumpFrom = Position;
        _jumpTo = to;

        // Indirect jumps hide the ground shadow and follow an arc. Direct jumps move in a straight
        // line.
        if (trajectory == StaticData.TrajectoryType.Indirect)
        {
            if (_bottomOverHud != null)
                _bottomOverHud.SetShadowVis(false);
            _jumpHeight = 16;
        }
        else
            _jumpHeight = 0;
        // Speed is only a threshold. Above 1000 the jump lands on the next update. Otherwise the
        // rate is always 0.9 per second.
        _jumpPos = speed > 1000 ? 0.001f : 1;
        _jumpSpeed = 0.9f;
    }

    public void EquipMainHand(string prefab)
    {
        if (_equips != null)
            _equips.EquipWeapon(prefab);
    }

    public void SetArenaName(string nick)
    {
        _topOverHud.SetTitle(nick);
    }

    [Space(10f)]
    public AudioClip Dead;
    public AudioClip Win;
    public AudioClip Idle;
    public AudioClip Attack0;
    public AudioClip Attack0Vo;
    public AudioClip Attack1;
    public AudioClip Attack1Vo;
    public AudioClip Attack2;
    public AudioClip Attack2Vo;
    public AudioClip Crit;
    public AudioClip CritVo;
    public AudioClip Ability1;
    public AudioClip Ability1Vo;
    public AudioClip Ability2;
    public AudioClip Ability3;
    public AudioClip Stun;
    public AudioClip Throw;

    private AudioSource[] _sounds;
    private bool _wasStunned;
}
