/*
 * Runs one battle between a player team and an enemy team, each held in a TeamController, and
 * routes events between them. Load fills both teams from the battle data, Start begins play, and
 * Update runs every frame: it ticks delayed support impacts, updates each team, and declares
 * victory or calls OnFinish once a side is dead. In arena mode, local input is not applied
 * directly but pushed to the server as JSON. Incoming server messages are parsed each frame, and a
 * message stamped with a later step waits in a one-message queue until the fixed-step counter
 * reaches it. Teams report area effects and auras back through events, and this class sends them
 * on to the affected side.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using utils;
using Random = UnityEngine.Random;

public class BattleController : IPlace
{
	private Vector3 _position;
	private Vector3 _enemyShipPos;
	private bool _isStarted;

	private readonly TeamController _player = new TeamController( Team.PLayer );
	private readonly TeamController _enemy = new TeamController( Team.Enemy );
	/// <summary>
	/// Starts at 1 and grows by each team's loaded unit count; it divides the special-idle
	/// interval, so starting at 1 keeps that divisor above zero.
	/// </summary>
	private int _numUnits = 1;

	/// <summary>
	/// The first special idle plays after 2 seconds; after that the timer resets to 38 / _numUnits,
	/// e.g. 19 units give a 2 second interval.
	/// </summary>
	private float _specialIdleTimer = 2f;
	/// <summary>
	/// Countdown in seconds to the next arena sync push; Load raises it to 1.5 when an arena hero
	/// is chosen.
	/// </summary>
	private float _syncHealth = 1f;

	private IBattleCells _cells;
	/// <summary>
	/// In arena mode, the unit this client controls, which may be on either team; its CrewId stamps
	/// every pushed message through NetUser.
	/// </summary>
	private UnitController _arenaHero;
	public Action<bool> OnFinish;
	/// <summary>
	/// Fixed-step counter, advanced only by DoFixedUpdate in a started arena battle; it is written
	/// into outgoing messages and compared with each incoming Step.
	/// </summary>
	private int _curUpdateStep;
	/// <summary>
	/// Global speed and damage multipliers, read in Load and clamped to at least 0.1.
	/// </summary>
	public static float UnitsSpeed = 1f;
	public static float UnitsDamage = 1f;

	private bool _isPaused;

	/// <summary>
	/// Support impacts waiting on a delay; Update ticks them per team and removes each one after it
	/// has fired.
	/// </summary>
	private readonly List<DelayedBattleImpacs> _delayedImpacts = new List<DelayedBattleImpacs>();

	/// <summary>
	/// Both teams report AoE and aura requests here, so either side's effects can be redirected to
	/// the correct team.
	/// </summary>
	public BattleController()
	{
		_player.OnCheckAoe += OnCheckAoe;
		_player.OnApplyAura += OnApplyAura;
		_enemy.OnCheckAoe += OnCheckAoe;
		_enemy.OnApplyAura += OnApplyAura;
	}

	public UnitController Hero
	{
		get { return _arenaHero ?? _player.Hero; }
	}

	public UnitController EnemyHero
	{
		get { return _enemy.Hero; }
	}

	public TeamController PlayerTeam
	{
		get { return _player; }
	}

	public TeamController EnemyTeam
	{
		get { return _enemy; }
	}

	public void Load( BattleData data, IBattleCells coordinator )
	{
		// A missing constant yields 1; the clamp below keeps the multiplier from reaching zero or
		// going negative.
		UnitsSpeed = DataStorage.GetConstant( "UnitsSpeedCoef", 1f );
		UnitsSpeed = Mathf.Max( UnitsSpeed, 0.1f );
		UnitsDamage = DataStorage.GetConstant( "UnitsDamageCoef", 1f );
		UnitsDamage = Mathf.Max( UnitsDamage, 0.1f );
		_cells = coordinator;
		// Arena data selects arena loading for both teams; the arena hero is only picked while the
		// arena screen is active.
		if ( data.ArenaTeam0 != null )
		{
			_numUnits += _player.LoadArena( data.ArenaTeam0, coordinator );
			_numUnits += _enemy.LoadArena( data.ArenaTeam1, coordinator );
			if ( BattleScreensManager.Arena != null )
			{
				// The player-team hero is preferred, otherwise the enemy hero, so the client may
				// control either side.
				_arenaHero = _player.Hero ?? _enemy.Hero;
				_syncHealth = 1.5f;
			}
		}
		else
		{
			_numUnits += _player.Load( data.UserShip, data.UserCrew, _cells );
			// The enemy source is the first non-empty list: PvP crew, then adventure crew, else
			// the regular enemy crew.
			if ( data.PvpCrew != null && data.PvpCrew.Count > 0 )
				_numUnits += _enemy.LoadAsyncPvp( data.EnemyShip, data.PvpCrew, _cells );
			else if ( data.AdvCrew != null && data.AdvCrew.Count > 0 )
				_numUnits += _enemy.LoadAdventure( data.EnemyShip, data.AdvCrew, _cells );
			else
				_numUnits += _enemy.Load( data.EnemyShip, data.EnemyCrew, _cells );
		}
		_position = _cells.GetShipPos( Team.PLayer ).position;
	}

	/// <summary>
	/// Resets the step counter so incoming message steps are compared from zero.
	/// </summary>
	public void Start()
	{
		_isStarted = true;
		_curUpdateStep = 0;
		_player.Start();
		_enemy.Start();
	}

	/// <summary>
	/// Called from Update only before Start. A Helper.SyncRand roll below 50 out of 0 to 100 picks
	/// the player team, otherwise the enemy team.
	/// </summary>
	private void UpdateSpecialIdle()
	{
		_specialIdleTimer -= Time.deltaTime;
		if ( _specialIdleTimer < 0 )
		{
			_specialIdleTimer = 38.0f / _numUnits;
			var rand = Helper.SyncRand( 0, 100 );
			if ( rand < 50 )
				_player.PlayRandomSpecialIdle();
			else
				_enemy.PlayRandomSpecialIdle();
		}
	}

	public bool Pause
	{
		get { return _isPaused; }
		// Pausing stops every unit of both teams; unpausing only clears the flag, and Update then
		// resumes.
		set
		{
			_isPaused = value;
			if ( _isPaused )
			{
				foreach ( var unitController in _player.GetUnit() )
					unitController.Stop();

				foreach ( var unitController in _enemy.GetUnit() )
					unitController.Stop();
			}
		}
	}

	/// <summary>
	/// The player team is searched first; the result is null when neither team has the crew id.
	/// </summary>
	public UnitController GetUnitByCrewId( int crewId )
	{
		var unit = _player.GetUnitByCrewId( crewId );
		if ( unit == null )
			unit = _enemy.GetUnitByCrewId( crewId );
		return unit;
	}

	/// <summary>
	/// A single held-back message whose Step is ahead of the local counter; only the first such
	/// message is kept.
	/// </summary>
	private JSONNode _queue;

	private void ParseIngameData( string what, JSONNode data )
	{
		// Messages without a User id are dropped.
		int userId = data.GetInt( "User", 0 );
		if (userId == 0 )
			return;
		int step = data.GetInt("Step", 0);
		// A message from a later step is stored and ParseNetData stops reading, e.g. step 12
		// arriving at counter 10 waits two fixed steps and is replayed first.
		if ( step > _curUpdateStep )
		{
			if ( _queue == null)
				_queue = data;
			return;
		}
		// The message is now due, so the queue slot is freed before it is applied.
		_queue = null;
		var crew = GetUnitByCrewId( userId );
		if ( crew == null )
			return;
		if ( what == "set_target" )
		{
			int targetId = data.GetInt( "Target", 0 );
			crew.SetUserTarget( GetUnitByCrewId( targetId ) );
		}
		else if ( what == "use" )
		{
			var to = data.GetArray("To");
			var targetId = data.GetInt("Target", 0);
			var pos = new Vector3(to[0].AsFloat, to[1].AsFloat, to[2].AsFloat);
			// A Target of 0 means a point-targeted use with no unit.
			var target = targetId > 0 ? GetUnitByCrewId(targetId) : null;
			var ability = crew.GetAbility(data.GetInt("Action", 0));
			crew.UseAbility(ability, pos, target);
		}
		else if (what == "sync" && step > _curUpdateStep - 5)
		{
			// Sync data is applied only when at most four steps old: at counter 20, steps 16 to 20
			// apply and step 15 is ignored.
			var ar = data.GetArray("ar");
			for ( int i = 0; i < ar.Count; i++ )
			{
				var crewInfo = ar[i];
				var unit = GetUnitByCrewId( crewInfo.GetInt( "crew", 0 ) );
				// Dead units and the local hero are skipped, leaving the hero's health and
				// position under local control.
				if(unit.IsDead || unit == Hero )
					continue;
				unit.SyncHealth( crewInfo.GetInt( "hp", 0 ) );
				// A synced health at or below zero kills the unit here.
				if ( unit.Health <= 0 )
					unit.Die();
				var pos = crewInfo.GetArray( "pos" );
				unit.SyncPos( new Vector3( pos[0].AsFloat, pos[1].AsFloat, pos[2].AsFloat ) );
			}
		}
		else if ( what == "move" )
		{
			var to = data.GetArray("To");
			var pos = new Vector3(to[0].AsFloat, to[1].AsFloat, to[2].AsFloat);
			crew.UserMoveTo( pos );
		}
	}

	private readonly Dictionary<int, int> _syncHpData = new Dictionary<int, int>();
	private readonly Dictionary<int, Vector3> _syncPosData = new Dictionary<int, Vector3>();

	/// <summary>
	/// Drains server data each frame, reading the queued message before new data. A Ready id marks
	/// that unit as arena-ready, a What key is parsed as game input, and Rewards open the arena
	/// result screen using _selfWinner from SendArenaResultInfo.
	/// </summary>
	private void ParseNetData()
	{
		while ( Server.Instance.HaveData || _queue != null )
		{
			var answer = _queue ?? Server.Instance.GetData();

			int ready = answer.GetInt( "Ready", 0 );
			if ( ready > 0 )
			{
				var unit = GetUnitByCrewId( ready );
				unit.ArenaReady = true;
			}
			string what = answer.GetKey( "What", string.Empty );
			if ( !string.IsNullOrEmpty( what ) )
			{
				ParseIngameData( what, answer );
				// Reading stops while a message is held, so later messages are not applied before
				// it.
				if(_queue != null)
					return;
			}

			var rewards = answer[ "Rewards" ];
			if ( rewards != null )
			{
				var screen = ScreenManager.Instance.GetScreen( "arena_result" ) as ResultArena;
				if ( screen != null )
					screen.Answer = rewards;
				// The screen name is "arena_result " followed by win or lose.
				ScreenManager.Instance.SwitchScreen( "arena_result " + ( _selfWinner ? "win" : "lose" ) );
			}
		}
	}

	public void Update()
	{
		if ( _isPaused )
			return;

		// In arena mode the server is pumped every frame and messages are parsed while either team
		// still has health.
		if ( BattleScreensManager.Arena != null )
		{
			Server.Instance.DoUpdate();
			if ( PlayerTeam.Health > 0 || EnemyTeam.Health > 0 )
				ParseNetData();
		}

		if ( !_isStarted )
		{
			UpdateSpecialIdle();
			// Before start, an arena battle starts by itself once the timestamp passes
			// ArenaStartTimer + 20.
			if ( BattleScreensManager.Arena != null &&
				 BattleScreensManager.ArenaStartTimer + 20 < UnixTimeStamp.TimeStamp )
				Start();
		}
		else if ( BattleScreensManager.Arena != null )
		{
			_syncHealth -= Time.deltaTime;
			if ( _syncHealth < 0 )
			{
				// The next sync comes after 0.9 to 1.9 seconds; once the result is awaited, the
				// added 1000000 effectively stops further sync pushes.
				_syncHealth = 0.8f + UnityEngine.Random.Range( 0.1f, 1.1f ) + ( _waitArenaResult ? 1000000 : 0 );
				var data = PlayerTeam.GetHealthJson();
				var data2 = EnemyTeam.GetHealthJson();
				// Builds "ar":[...] with a comma between the parts only when both are non-empty.
				var json = ",\"ar\":[" + data;
				if ( !string.IsNullOrEmpty( data ) && !string.IsNullOrEmpty( data2 ) )
					json += ",";

				json += _enemy.GetHealthJson() + "]";
				Server.Instance.Push( "{\"What\":\"sync\"," + NetUser + json + "}" );
			}
		}

		// Once a team is dead, only dead teams are updated, and finishing waits until that team is
		// also server-dead. Arena battles send their result once and return without calling
		// OnFinish.
		if ( _player.IsDead || _enemy.IsDead )
		{
			if ( _enemy.IsDead )
				_enemy.DoUpdate( this );
			if ( _player.IsDead )
				_player.DoUpdate( this );
			if ( OnFinish != null && _enemy.IsDead && _enemy.IsServerDead() )
			{
				if ( BattleScreensManager.Arena != null )
				{
					if ( !_waitArenaResult && _isStarted )
						SendArenaResultInfo( true );
					return;
				}
				// Clearing OnFinish makes it fire only once; Defeat checks the same field.
				OnFinish( true );
				OnFinish = null;
			}
			if ( OnFinish != null && _player.IsDead && _player.IsServerDead() )
			{
				if ( BattleScreensManager.Arena != null )
				{
					if ( !_waitArenaResult && _isStarted )
						SendArenaResultInfo( false );
					return;
				}

				OnFinish( false );
				OnFinish = null;
			}
			return;
		}
		// The player's delayed impacts tick before the enemy updates and the enemy's before the
		// player updates; if the enemy dies in its update, the player's update is skipped and the
		// player wins.
		UpdateDelayedForTeam( Team.PLayer );
		_enemy.DoUpdate( this );
		if ( _enemy.IsDead )
		{
			_player.Victory();
		}
		else
		{
			UpdateDelayedForTeam( Team.Enemy );
			_player.DoUpdate( this );
		}
		// Drops impacts that fired this frame, whose delay went below zero.
		_delayedImpacts.RemoveAll( x => x.Delay < 0f );
		if ( _player.IsDead )
		{
			_enemy.Victory();
		}
	}

	public void DoFixedUpdate()
	{
		if ( _isStarted && BattleScreensManager.Arena != null )
		{
			_curUpdateStep++;
		}
	}

	private bool _waitArenaResult;
	private bool _selfWinner;

	/// <summary>
	/// Winner is 1 for the player team and 2 for the enemy team; _selfWinner is true when the arena
	/// hero's team won. TeamExp always comes from the team opposing the arena hero. Setting
	/// _waitArenaResult prevents a second send and stalls sync pushes.
	/// </summary>
	private void SendArenaResultInfo( bool playerWin )
	{
		_waitArenaResult = true;
		var winner = ",\"Winner\":" + ( playerWin ? 1 : 2 );
		_selfWinner = ( playerWin && _arenaHero.Team == Team.PLayer) || (!playerWin && _arenaHero.Team == Team.Enemy);
		var exp = ",\"TeamExp\":";
		if ( _arenaHero.Team == Team.PLayer )
			exp += _enemy.GetExpForKill();
		else
			exp += _player.GetExpForKill();
		var playerPoints = _player.GetPointsJson();
		var enemyPoints = _enemy.GetPointsJson();
		var points = ",\"Points\":[" + playerPoints;
		if ( !string.IsNullOrEmpty( playerPoints ) && !string.IsNullOrEmpty( enemyPoints ) )
			points += ",";
		points += _enemy.GetPointsJson() + "]";
		Server.Instance.Push( "{\"End\":{" + NetUser + winner + exp + points + "}}" );
	}

	/// <summary>
	/// Sector and line effects always land on the team opposing the attacker.
	/// </summary>
	private void ProcessAoeSector( BattleImpact impact, Team attacker, Vector3 from,float delay )
	{
		if ( attacker == Team.PLayer )
			_enemy.ProcessAoeSector( impact, from, delay );
		else
			_player.ProcessAoeSector( impact, from, delay );
	}

	private void ProcessAoeLine( BattleImpact impact, Team attacker, Vector3 from, float delay )
	{
		if ( attacker == Team.PLayer )
			_enemy.ProcessAoeLine( impact, from, delay );
		else
			_player.ProcessAoeLine( impact, from, delay );
	}

	/// <summary>
	/// A circle with Heal above zero lands on the attacker's own team, any other circle on the
	/// opposing team.
	/// </summary>
	private void ProcessAoeCircle( BattleImpact impact, Team attacker, Vector3 from, float delay )
	{
		if ( impact.Heal > 0 )
		{
			if ( attacker == Team.PLayer )
				_player.ProcessAoeCircle( impact, from, delay );
			else
				_enemy.ProcessAoeCircle( impact, from, delay );
		}
		else if ( attacker == Team.PLayer )
			_enemy.ProcessAoeCircle( impact, from, delay );
		else
			_player.ProcessAoeCircle( impact, from, delay );
	}

	/// <summary>
	/// Impacts with zero AoE damage and a zero radius are skipped; Sector and Line telegraphs route
	/// by shape, and every other telegraph is treated as a circle.
	/// </summary>
	private void OnCheckAoe( List<BattleImpact> impacts, Team attacker, Vector3 from, float delay )
	{
		foreach (var impact in impacts)
		{
			if ( ( impact.AoeDamage == 0 && Helper.IsEqual( impact.AoeRadius, 0 ) ) )
				continue;
			if ( impact.AoeTelegraphType == StaticData.TelegraphType.Sector )
				ProcessAoeSector( impact, attacker, from, delay );
			else if ( impact.AoeTelegraphType == StaticData.TelegraphType.Line )
				ProcessAoeLine( impact, attacker, from, delay );
			else
				ProcessAoeCircle( impact, attacker, from, delay );
		}
	}

	/// <summary>
	/// Enemy auras go to the opposing team and Friend auras to the source's own team; other target
	/// types are ignored.
	/// </summary>
	private void OnApplyAura( BattleBuff aura, UnitController from )
	{
		if ( aura.AuraTargetType == StaticData.TargetType.Enemy )
		{
			if ( from.Team == Team.PLayer )
				_enemy.ApplyAura( aura, from );
			else
				_player.ApplyAura( aura, from );
		}
		if ( aura.AuraTargetType == StaticData.TargetType.Friend )
		{
			if ( from.Team == Team.PLayer )
				_player.ApplyAura( aura, from );
			else
				_enemy.ApplyAura( aura, from );
		}
	}

	public Team GetEnemyTeam( Team team )
	{
		return team == Team.Enemy ? Team.PLayer : Team.Enemy;
	}

	public IEnumerable<UnitController> GetEnemyForTeam( Team team )
	{
		if ( team == Team.PLayer )
			return _enemy.GetUnit();
		return _player.GetUnit();
	}

	public int GetTeamHealth( Team team )
	{
		return team == Team.Enemy ? _enemy.GetHealth() : _player.GetHealth();
	}

	private string _netUser;

	/// <summary>
	/// Rebuilt on every read so each push carries the current step, e.g. crew 7 at step 42 gives
	/// "User":7,"Step":42.
	/// </summary>
	private string NetUser
	{
		get
		{
			_netUser = "\"User\":" + _arenaHero.CrewId + ",\"Step\":" + _curUpdateStep;
			return _netUser;
		}
	}

	/// <summary>
	/// The clicked view is looked up in both teams. A support applies to a friend or an enemy
	/// according to its target type. Otherwise, in arena mode a hero on the enemy team targets the
	/// clicked player-team unit, and the choice is pushed to the server instead of being set
	/// locally.
	/// </summary>
	public void SelectTarget( UnitView view, SupportController support )
	{
		var my = _player.GetUnit( view );
		var target = _enemy.GetUnit( view );

		if ( my == null && target == null )
			return;
		if ( support != null )
		{
			if ( support.Model.TargetType == StaticData.TargetType.Friend && my != null )
				support.ApplyToTarget( my );
			if ( support.Model.TargetType == StaticData.TargetType.Enemy && target != null )
				support.ApplyToTarget( target );
		}
		else
		{
			if ( !Hero.IsDead )
			{
				if ( BattleScreensManager.Arena != null )
				{
					if ( Hero.Team == Team.Enemy )
						target = my;
					if ( target != null )
						Server.Instance.Push( "{\"What\":\"set_target\"," + NetUser + ",\"Target\":" + target.CrewId + "}" );
				}
				else
				{
					if ( target != null )
						Hero.SetUserTarget( target );
				}
			}
		}
	}

	public int SupportCount
	{
		get { return _player.SupportCount; }
	}

	public SupportController GetSupport( int idx )
	{
		return _player.GetSupport( idx );
	}

	/// <summary>
	/// In arena mode only a use message is pushed, with the ability ID or 0 for other actions, and
	/// nothing is applied locally. Offline, the action is passed both as ability and as support,
	/// and the cast that does not match gives null.
	/// </summary>
	public void UseBattleAction( IBattleAction action, Vector3 to, UnitController lineTarget )
	{
		if ( BattleScreensManager.Arena != null )
		{
			if ( _isStarted && !Hero.IsDead )
			{
				var model = action as AbilityController;
				var id = 0;
				if ( model != null )
					id = model.Model.ID;
				if ( lineTarget != null )
					Server.Instance.Push( "{\"What\":\"use\"," + NetUser + ",\"To\":" + Helper.Vec3ToJson( to ) + ",\"Target\":" + lineTarget.CrewId + ",\"Action\":" + id + "}" );
				else
					Server.Instance.Push( "{\"What\":\"use\"," + NetUser + ",\"To\":" + Helper.Vec3ToJson(to) + ",\"Target\":0,\"Action\":" + id + "}" );
			}
			return;
		}
		Hero.UseAbility( action as AbilityController, to, lineTarget );
		UseSupport( action as SupportController, to );
	}

	/// <summary>
	/// ApplyToPoint returns the impacts and a delay; a negative delay applies them at once,
	/// otherwise they wait in _delayedImpacts.
	/// </summary>
	public void UseSupport( SupportController support, Vector3 target )
	{
		if ( support != null )
		{
			float delay;
			var d = new DelayedBattleImpacs
			{
				Impacts = support.ApplyToPoint( target, out delay ),
				Attacker = support.Team,
				Delay = delay,
				Target = target,
				Action = support
			};
			if ( delay < 0f )
			{
				ApplyImpacts( d );
				return;
			}
			_delayedImpacts.Add( d );
		}
	}

	private void UpdateDelayedForTeam( Team team )
	{
		// Each impact fires on the frame its delay drops below zero; Update removes it afterwards.
		foreach (var battleImpac in _delayedImpacts.Where( x => x.Attacker == team ))
		{
			battleImpac.Delay -= Time.deltaTime;
			if (battleImpac.Delay < 0f )
			{
				ApplyImpacts(battleImpac);
			}
		}
	}

	private void ApplyImpacts( DelayedBattleImpacs impacts )
	{
		SupportModel model = null;
		// Only support actions are applied; any other action is ignored.
		if(impacts.Action is SupportController)
			model = (impacts.Action as SupportController).Model;
		if(model == null)
			return;
		// Area effects from supports are centred on the attacking ship. For friendly supports the
		// attacker is swapped to the other team so the AoE routing lands on the caster's own side;
		// a healing circle keeps its attacker, as circle routing already sends heals to that side.
		var t = impacts.Attacker == Team.PLayer ? PlayerTeam.Ship : EnemyTeam.Ship;
		if(model.TargetType == StaticData.TargetType.Friend && !( model.Heal > 0 && model.Telegraph != StaticData.TelegraphType.Line && model.Telegraph != StaticData.TelegraphType.Sector ) )
			OnCheckAoe(impacts.Impacts, GetEnemyTeam(impacts.Attacker), t.Position,model.Delay);
		else
			OnCheckAoe( impacts.Impacts, impacts.Attacker, t.Position, model.Delay );

		// Spawned units join the attacker's team, are marked as spawned with the model's lifetime,
		// and are moved clear of other units before they start.
		if ( model.SpawnId > 0 )
		{
			var spawnTeam = impacts.Attacker == Team.PLayer ? _player : _enemy;
			var spawn = DataStorage.Units[ model.SpawnId ];
			if (model.SpawnCount == 1)
			{
				var spawnView = spawnTeam.CreateUnitView(spawn);
				var spawnUnit = spawnTeam.CreateUnitController(spawnView, spawn, null);
				spawnUnit.IsSpawned = true;
				spawnView.transform.position = impacts.Target;
				spawnUnit.LifeTime = model.LifeTime;
				FoundPlaceForSpawn( spawnUnit );
				spawnUnit.StartLive();
			}
			else
			{
				// Several spawns are spread evenly around the target from a random start angle,
				// e.g. 4 spawns sit 90 degrees apart, each at 0.1 to 1 times AoeRange from the
				// target.
				float startAngle = Helper.SyncRand( 0, 360 ) * Mathf.Deg2Rad;
				for (int i = 0; i < model.SpawnCount; i++)
				{
					var spawnView = spawnTeam.CreateUnitView(spawn);
					var spawnUnit = spawnTeam.CreateUnitController(spawnView, spawn, null);
					spawnUnit.IsSpawned = true;
					startAngle += Mathf.PI * 2f / model.SpawnCount;
					float length = Helper.SyncRand( 0.1f, 1f );
					var pos = impacts.Target + new Vector3(length * model.AoeRange * Mathf.Cos(startAngle), 0, length * model.AoeRange * Mathf.Sin(startAngle));
					spawnView.transform.position = pos;
					spawnUnit.LifeTime = model.LifeTime;
					FoundPlaceForSpawn(spawnUnit);
					spawnUnit.StartLive();
				}
			}
		}
	}

	public Vector3 Position
	{
		get { return _position; }
	}
	
	/// <summary>
	/// Acts only while OnFinish is set, forcing a player loss and firing OnFinish once.
	/// </summary>
	public void Defeat()
	{
		if (OnFinish == null)
			return;
		_enemy.Victory();
		_player.Defeat();
		OnFinish(false);
		OnFinish = null;
	}

	/// <summary>
	/// Units already moved in the current push chain, so each unit moves at most once per
	/// PushingUnits call.
	/// </summary>
	private List<UnitController> _pushed = new List<UnitController>();

	public void PushingUnits( UnitController center )
	{
		_pushed.Clear();
		_pushed.Add( center );
		Pushing( center );
	}

	/// <summary>
	/// Every unit closer than the two radii plus 0.3 on the horizontal plane is moved that distance
	/// outward from its own position. Radii of 0.5 at a distance of 1.0 are pushed 1.3 further,
	/// ending 2.3 apart. Units pushed in this call then push their neighbours in turn.
	/// </summary>
	private void Pushing( UnitController center )
	{
		var start = _pushed.Count;
		foreach (var enemy in _enemy.GetUnit())
		{
			if(_pushed.Contains(enemy))
				continue;
			Vector3 d = enemy.Position - center.Position;
			d.y = 0f;
			float magnitude = d.magnitude;
			// Units at almost the same spot get a fixed direction, since a zero offset has no
			// direction.
			if ( magnitude < 0.01f )
				d = Vector3.one;
			if ( magnitude < enemy.Radius + center.Radius + 0.3f )
			{
				var pos = enemy.Position + d.normalized * ( enemy.Radius + center.Radius + 0.3f );
				pos.y = enemy.Position.y;
				enemy.Position = pos;
				_pushed.Add( enemy );
			}
		}

		foreach ( var unit in _player.GetUnit() )
		{
			if ( _pushed.Contains( unit ) )
				continue;
			Vector3 d = unit.Position - center.Position;
			d.y = 0f;
			float magnitude = d.magnitude;
			if ( magnitude < 0.01f )
				d = Vector3.one;
			if ( magnitude < unit.Radius + center.Radius + 0.3f )
			{
				var pos = unit.Position + d.normalized * ( unit.Radius + center.Radius + 0.3f );
				pos.y = unit.Position.y;
				unit.Position = pos;
				_pushed.Add( unit );
			}
		}
		var end = _pushed.Count;
		for(int i = start; i < end;i++)
			Pushing(_pushed[i]);
	}

	/// <summary>
	/// Clamps the spawn's x and z into the rectangle between the first player cell and either the
	/// last player cell (heap layout) or the first enemy cell. The push direction points toward the
	/// enemy side for player spawns and back for enemy spawns.
	/// </summary>
	private void FoundPlaceForSpawn( UnitController spawn )
	{
		var startPos = _cells.GetPos( 0, Team.PLayer );
		var endPos = _cells.IsHeap?_cells.GetPos(_cells.NumCells - 1, Team.PLayer): _cells.GetPos( 0, Team.Enemy );
		var pos = spawn.Position;
		pos.x = Mathf.Clamp( pos.x, Mathf.Min( startPos.x, endPos.x ), Mathf.Max( startPos.x, endPos.x ) );
		pos.z = Mathf.Clamp( pos.z, Mathf.Min( startPos.z, endPos.z ), Mathf.Max( startPos.z, endPos.z ) );
		var dir = spawn.Team == Team.Enemy ? startPos - endPos : endPos - startPos;
		dir.y = 0f;
		dir = dir.normalized;
		spawn.Position = pos;
		// RepositionUnit runs before the counter check, so it is called at most four times.
		for ( int i = 0; RepositionUnit( spawn, dir ) && i < 3; i++ )
		{
		}
	}

	/// <summary>
	/// For each unit overlapping the spawn's current spot by full 3D distance, the spot moves to
	/// just past that unit along dir; a later overlap replaces an earlier one. Returns whether
	/// anything moved.
	/// </summary>
	private bool RepositionUnit( UnitController spawn, Vector3 dir )
	{
		var pushed = false;
		var pos = spawn.Position;
		foreach ( var unit in _player.GetUnit() )
		{
			var delta = unit.Position - pos;
			if ( delta.magnitude < unit.Radius + spawn.Radius + 0.3f )
			{
				pos = unit.Position + dir * ( unit.Radius + spawn.Radius + 0.3f );
				pushed = true;
			}
		}
		foreach ( var unit in _enemy.GetUnit() )
		{
			var delta = unit.Position - pos;
			if ( delta.magnitude < unit.Radius + spawn.Radius + 0.3f )
			{
				pos = unit.Position + dir * ( unit.Radius + spawn.Radius + 0.3f );
				pushed = true;
			}
		}
		spawn.Position = pos;
		return pushed;
	}

	/// <summary>
	/// Rejects points more than 2 units outside the battle rectangle. Offline the hero moves at
	/// once; in arena mode a move message is pushed.
	/// </summary>
	public void UserMoveTo( Vector3 pos )
	{
		var startPos = _cells.GetPos( 0, Team.PLayer );
		var endPos = _cells.IsHeap?_cells.GetPos(_cells.NumCells - 1, Team.PLayer): _cells.GetPos( 0, Team.Enemy );
		var minX = Mathf.Min(startPos.x, endPos.x) - 2f;
		var maxX = Mathf.Max(startPos.x, endPos.x) + 2f;
		var minZ = Mathf.Min(startPos.z, endPos.z) - 2f;
		var maxZ = Mathf.Max(startPos.z, endPos.z) + 2f;
		if(pos.x < minX || pos.x > maxX || pos.z < minZ || pos.z > maxZ)
			return;
 
		if ( _isStarted && !Hero.IsDead )
		{
			if ( BattleScreensManager.Arena == null )
				Hero.UserMoveTo( pos );
			else
				Server.Instance.Push( "{\"What\":\"move\"," + NetUser + ",\"To\":" + Helper.Vec3ToJson( pos ) + "}" );
		}
	}
}
