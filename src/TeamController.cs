using System;
using System.Collections.Generic;
using System.Linq;
using StaticData;
using UnityEngine;
using Random = UnityEngine.Random;

/// <summary>
/// Управление юнитами в команде
/// </summary>
public class TeamController
{
    /// <summary>
    /// Every unit created by any Load method or CreateUnitController lands here; Health, reports,
    /// AoE and presets all iterate this list, and DoCleanup destroys their objects and empties it.
    /// </summary>
    private readonly List<UnitController> _units = new List<UnitController> ();
    private readonly List<SupportController> _supports = new List<SupportController>();

    /// <summary>
    /// Stays null in arena battles, so every use of it has to allow for null.
    /// </summary>
    private ShipController _ship;

    /// <summary>
    /// Forwarded to each unit when it is created, so a handler assigned after the units are loaded
    /// never reaches those units.
    /// </summary>
    public Action<List<BattleImpact>, Team, Vector3, float> OnCheckAoe;
    public Action<BattleBuff, UnitController> OnApplyAura;

    /// <summary>
    /// Здоровье всех юнитов команды
    /// </summary>
    public int Health { get; private set; }

    /// <summary>
    /// Урон нанесенный командой игрока
    /// </summary>
    public int Injury { get { return _maxHealth - Health; } }

    private readonly Team _team;					 // принадлежность команде
    private int _maxHealth;
    /// <summary>
    /// Holds the cell grid for both sides: the player's side uses cells 0-47 and the enemy's side
    /// uses 48 and up, so an enemy cell is its local index plus 48.
    /// </summary>
    private IBattleCells _coordinator;				 // всего 48 ячеек в бою

    public TeamController(Team team)
    {
        _team = team;
    }

    /// <summary>
    /// Этот юнит - Капитан (герой)
    /// </summary>
    public UnitController Hero { get; private set; }

    /// <summary>
    /// Пришли юниты, ранее не отобрали - рандомно навсех сажем
    /// </summary>
    public int Load(UserData.UserShip userShip, IList<UserData.UserCrew> userCrew, IBattleCells coordinator)
    {
        // The coordinator is stored before the null check so that ChangePreset and the CreateUnit
        // overloads still have a grid when the crew list is missing.
        _coordinator = coordinator;

        if (userCrew == null)
            return 0;

        // создадим корабль
        _ship = new ShipController(userShip, _coordinator.GetShipPos(_team));

        // создаем юнитов по конфигу
        foreach (var u in userCrew)
        {
            if (u.Type == CrewType.Unit)
            {
                // A position above NumCells is turned into -1 inside CreateUnit, which means a
                // random cell is chosen.
                var unit = CreateUnit(u.CrewID, u.Position);
                // в режиме кучи вражеский юнит скрываем и убираем с поля
                if (_team == Team.Enemy && _coordinator.IsHeap)
                {
                    // Health is still counted below, so a hidden heap enemy adds to the starting
                    // total even though it is off the field.
                    unit.View.gameObject.SetActive(false);
                    _coordinator.RemoveUnit(unit.View);
                }

                // Health here is only the starting sum; DoUpdate recalculates it every tick from
                // the units that are not spawned.
                Health += unit.Health;

                if (unit.Model.UnitType == UnitType.Hero)
                    Hero = unit;
            }
            else
            {
                SupportController support = CreateSupportFromCrew(u.CrewID);
                _supports.Add(support);
            }
        }

        // _maxHealth is set once from the loaded total, so Injury shows the damage taken since
        // loading.
        _maxHealth = Health;

        return _units.Count;
    }

    /// <summary>
    /// Пришли юниты - случайно их расставить
    /// </summary>
    public int LoadAdventure(UserData.UserShip userShip, IList<AdventureCrewModel> userCrew, IBattleCells coordinator)
    {
        _coordinator = coordinator;

        if (userCrew == null)
            return 0;

        // создадим корабль
        _ship = new ShipController(userShip, coordinator.GetShipPos(_team));

        // создаем юнитов по конфигу
        foreach (var u in userCrew)
        {
            if (u.Type == CrewType.Unit)
            {
                // A cell of -1 tells CreateUnit to choose a random free cell; only adventure 24
                // uses the configured positions.
                var unit = CreateUnit(u, BattleScreensManager.AdventureId == 24 ? u.Position : -1, u.ID);

                Health += unit.Health;

                if (unit.Model.UnitType == UnitType.Hero)
                    Hero = unit;
            }
            else
            {
                SupportController support = CreateSupportFromId(u.CrewID);
                _supports.Add(support);
            }
        }

        _maxHealth = Health;

        return _units.Count;
    }

    /// <summary>
    /// Пришли юниты - случайно их расставить
    /// </summary>
    public int LoadAsyncPvp(UserData.UserShip userShip, IList<PvpCrewModel> userCrew, IBattleCells coordinator)
    {
        _coordinator = coordinator;

        if (userCrew == null)
            return 0;

        // создадим корабль
        _ship = new ShipController(userShip, coordinator.GetShipPos(_team));

        // создаем юнитов по конфигу
        foreach (var u in userCrew)
        {
            if (u.Type == CrewType.Unit)
            {
                // The PvP position is passed straight through, so a negative value in the data
                // means a random cell on the team's 48-cell side.
                var unit = CreateUnit(u, u.Position, u.ID);

                Health += unit.Health;

                if (unit.Model.UnitType == UnitType.Hero)
                    Hero = unit;

                // Marks enemy units visually as opponents in async PvP.
                if (_team == Team.Enemy)
                    unit.View.UsePvpColor();
            }
            else
            {
                SupportController support = CreateSupportFromId(u.Unit);
                _supports.Add(support);
            }
        }

        _maxHealth = Health;

        return _units.Count;
    }

    public int LoadArena(utils.JSONArray arena, IBattleCells coordinator)
    {
        _coordinator = coordinator;
        if (arena == null)
            return 0;
        // The arena has no ship, so supports created later would receive a null ship; this method
        // creates no supports.
        _ship = null;

        for (int i = 0, n = arena.Count; i < n; i++)
        {
            // The model's Position of i*8 is never used for placement, because the cell argument
            // below overrides it.
            var unitModel = new AdventureCrewModel
                {
                    CrewID = arena[i].GetInt("Captain", 0),
                    Position = i*8,
                    Cloth = 0,
                    MainHand = 0,
                    OffHand = 0
                };
            // Each participant gets its own row of 8: i=0 goes to cell 1, i=1 to cell 9, i=2 to
            // cell 17. Off the heap an enemy adds 48, so i=1 becomes cell 57.
            var unit = CreateUnit(unitModel, 1 + i*8, arena[i].GetInt("ID", 0));

            Health += unit.Health;

            if (unit.CrewId == DataStorage.UserInfo.ID)
            {
                Hero = unit;
                // The server is told the local player is ready as soon as the player's own unit
                // exists. The message is built as JSON by hand from the crew id.
                Server.Instance.Push("{\"Ready\":"+unit.CrewId+"}");
            }

            // Every unit except the local player's gets the team colour; the local player's unit
            // keeps its own look.
            if (Hero != unit)
                unit.View.SetArenaColor(_team == Team.Enemy? Color.blue : Color.red);

            unit.ArenaName = arena[i].GetKey("Name", string.Empty);
        }

        _maxHealth = Health;

        return _units.Count;
    }

    /// <summary>
    /// UnityEngine сам view не создает, поэтому создадим
    /// </summary>
    public UnitView CreateUnitView(UnitModel unitModel)
    {
        var unitView = CharactersStorage.Instance.Instantiate(unitModel.Prefub);

		// In the arena every view gets UnitType.None at level 0, so type and level are not shown
		// there.
		if (BattleScreensManager.Arena != null)
			unitView.SetUnitType (UnitType.None, 0);
		else
        	unitView.SetUnitType(unitModel.UnitType, unitModel.Level);

        return unitView;
    }

    /// <summary>
    /// По готовому view - создаем юнит
    /// </summary>
    public UnitController CreateUnitController(UnitView unitView, UnitModel unitModel, UserData.EquipUnit userUnit, long crewId = 0)
    {
        var unit = new UnitController(unitView, unitModel, userUnit, crewId, _team);

        // The current delegate values are combined, not referenced, so later changes to OnCheckAoe
        // or OnApplyAura do not reach units that already exist.
        unit.OnCheckAoe += OnCheckAoe;
        unit.OnApplyAura += OnApplyAura;

        _units.Add(unit);

        return unit;
    }

    // создадим юнита из списка взятого с конфига
    private UnitController CreateUnit(AdventureCrewModel advUnit, int cell, long crewId)
    {
        var unitModel = DataStorage.Units[advUnit.CrewID];

        // для приключений будет указана позиция
        if (cell < 0)
        {
            // рандомно разместим на поле, но на безопасной полосе - для них 48 ячеек
            cell = _team == Team.Enemy? _coordinator.GetEnemyRandomPlace() : _coordinator.GetPlayerRandomPlace();
            // цикл для того чтобы в рандоме ячейка не сажалась на ячейку занятую кораблем
            for (var tryCell = 0; _coordinator.IsCellBusy(cell, unitModel.Size) && tryCell < 96; cell = (cell + 1) % _coordinator.NumCells, tryCell++);
        }

		// The random cell above is used without this 48 offset, so an enemy random pick that is
		// not on the heap also gets shifted by 48.
		if (!_coordinator.IsHeap)
            cell += _team == Team.Enemy ? 48 : 0;

        // создадим view
        var unitView = CreateUnitView(unitModel);
        // Only the player's own units can be dragged.
        unitView.CanDrag = _team == Team.PLayer;
        // на поле его
        _coordinator.PlaceUnit(cell, unitModel.Size, unitView);
        // остальные параметры в контроллер
        return CreateUnitController(unitView, unitModel, advUnit, crewId);
    }

    // создадим юнита из списка взятого с конфига
    private UnitController CreateUnit(PvpCrewModel pvpUnit, int cell, long crewId)
    {
        var unitModel = DataStorage.Units[pvpUnit.Unit];

        // для пвп будут указаны ячейки и большая часть с одной стороны
        if (cell < 0)
        {
            // слегка рандомно разместим на поле, но на безопасной полосе - для них 48 ячеек
            cell = Random.Range(0, 48);
            // цикл для того чтобы в рандоме ячейка не сажалась на ячейку занятую кораблем
            for (int tryCell = 0; _coordinator.IsCellBusy(cell + (_team == Team.Enemy ? 48 : 0), unitModel.Size) && tryCell < 48*2; cell = (cell + 1) % 48, tryCell++);
        }

        // заменим сторону
        cell += _team == Team.Enemy ? 48 : 0;

        var unitView = CreateUnitView(unitModel);
        unitView.CanDrag = _team == Team.PLayer;
        _coordinator.PlaceUnit(cell, unitModel.Size, unitView);

		// Turns the unit toward the mirrored cell on the opposing side. Local cell c faces cell
		// 47-c, so enemy cell 50 (local 2) looks at player cell 45.
		unitView.transform.rotation = Quaternion.LookRotation (_coordinator.GetPos (47-cell%48, _team == Team.Enemy ? Team.PLayer : Team.Enemy) - unitView.transform.position, Vector3.up);

        // остальные параметры в контроллер
        return CreateUnitController(unitView, unitModel, pvpUnit, crewId);
    }

    // создадим юнита из списка взятого с конфига
    private UnitController CreateUnit(long crewId, int cell)
    {
        var unit = HelperDataStorage.GetUserUnitById(crewId);
        var unitModel = HelperDataStorage.GetUnitByCrewId(crewId);

        // A position beyond the grid is treated like a missing one, and a random cell is chosen
        // instead.
        if (cell > _coordinator.NumCells)
            cell = -1;

        // для приключений будет указана позиция
        if (cell < 0)
        {
			// рандомно разместим на поле, но на безопасной полосе - для них 48 ячеек
			cell = Random.Range(0, 48);
			// цикл для того чтобы в рандоме ячейка не сажалась на ячейку занятую кораблем
			for (int tryCell = 0; _coordinator.IsCellBusy(cell + (_team == Team.Enemy ? 48 : 0), unitModel.Size) && tryCell < 48*2; cell = (cell + 1) % 48, tryCell++);
        }

        // заменим сторону
        cell += _team == Team.Enemy ? 48 : 0;

        var unitView = CreateUnitView(unitModel);
        unitView.CanDrag = _team == Team.PLayer;
        _coordinator.PlaceUnit(cell, unitModel.Size, unitView);

		unitView.transform.rotation = Quaternion.LookRotation (_coordinator.GetPos (47-cell%48, _team == Team.Enemy ? Team.PLayer : Team.Enemy) - unitView.transform.position, Vector3.up);

        var crew = CreateUnitController(unitView, unitModel, unit, crewId);

        // баф от трупа у которого смерть наступила раньше - теперь действует все время
        if (unit.Cadaver)
        {
            crew.DoCadaver();
        }

        return crew;
    }

    // создадим бафф из списка взятого с конфига
    private SupportController CreateSupportFromCrew(long crewId)
    {
        var us = HelperDataStorage.GetUserSupportById(crewId);
        var sup = HelperDataStorage.GetSupportByCrewId(crewId);

        // The support gets this team's ship, which is null in the arena.
        var support = new SupportController(sup, us, _ship) { Team = _team };

        return support;
    }

    // создадим бафф из списка взятого с конфига
    private SupportController CreateSupportFromId(long supportId)
    {
        var us = new UserData.UserSupport();
        var sup = DataStorage.Supports[supportId];
        // The support's charges are filled to the model's full capacity, because there is no saved
        // user record to read them from.
        us.Count = sup.Capacity;

        var support = new SupportController(sup, us, _ship) { Team = _team };

        return support;
    }

    /// <summary>
    /// Сейчас поиск по TRAINER_ID - в том числе и корабить
    /// Если генерить отчеты из разных параметров - будет глюк с выбиванием корабля
    /// </summary>
    public string GetHealthJson()
    {
        // Builds a comma-separated list of unit entries with no brackets; the caller has to wrap
        // it.
        var reportPacket = String.Empty;

        foreach (var unit in _units)
        {
            // кэпа передают отдельно
            if (unit == Hero)
                continue;
            if (!String.IsNullOrEmpty(reportPacket))
                reportPacket += ",";
            reportPacket += unit.GetHealthJson();
        }

        return reportPacket;
    }

    /// <summary>
    /// Сейчас поиск по TRAINER_ID - в том числе и корабить
    /// Если генерить отчеты из разных параметров - будет глюк с выбиванием корабля
    /// </summary>
    public string GetPosJson()
    {
        // This uses the unit's health JSON as well, and it includes the hero as well.
        var reportPacket = String.Empty;

        foreach (var unit in _units)
        {
            if (!String.IsNullOrEmpty(reportPacket))
                reportPacket += ",";
            reportPacket += unit.GetHealthJson();
        }

        return reportPacket;
    }

    public int GetExpForKill()
    {
        var exp = 0;

        foreach (var unit in _units)
        {
            // Only units that are dead when this is called add their experience reward.
            if (unit.IsDead)
                exp += unit.Model.ExpReward;
        }

        return exp;
    }

    public string GetPointsJson()
    {
        var reportPacket = String.Empty;

        foreach (var crew in _units)
        {
            if (!String.IsNullOrEmpty(reportPacket))
                reportPacket += ",";
            reportPacket += crew.GetPointsJson();
        }

        return reportPacket;
    }

    /// <summary>
    /// Стартануть бой
    /// </summary>
    public void Start()
    {
        // Units start before supports.
        foreach (var unit in _units)
            unit.StartLive();

        foreach (var support in _supports)
            support.StartLive();
    }

    public bool IsDead { get { return Health <= 0; } }

	public bool IsServerDead()
	{
        // на арене проверять ничего не надо
        if (BattleScreensManager.Arena != null)
            return true;
		foreach (var unit in _units)
		{
			// если только задепилось не спавнен - еще не готов к бою
			if (!unit.IsSpawned && !unit.IsServerDead)
				return false;
		}
		// если пустой список то оно не спавнено а серверу выдаст в отчет тру
		return _units.Count > 0;
	}

    public void DoUpdate(BattleController battle)
    {
        foreach (var support in _supports)
            support.DoUpdate (battle);

        if (_ship != null)
            _ship.DoUpdate ();

        // Health is rebuilt every tick, so spawned units never count and IsDead follows the
        // current state.
        Health = 0;

        foreach (var unit in _units)
        {
            // Each unit updates before its health is added, so the sum uses this tick's values.
            unit.DoUpdate (battle);

            if (!unit.IsSpawned)
                Health += unit.Health;
        }
    }

    public void Victory()
    {
        foreach (var crew in _units)
            crew.Victory ();
    }

    public void Defeat()
    {
        foreach (var crew in _units)
            crew.Defeat ();
    }

    public int GetHealth()
    {
        return Health;
    }

	public int SupportCount { get { return _supports.Count; }}

    public SupportController GetSupport(int idx)
    {
        // Throws if idx is outside 0 to SupportCount-1.
        return _supports [idx];
    }

	/// <summary>
	/// A cone of AoeRadius from the attacker, opening AoeAngle radians on each side of the
	/// direction to AoeCenter; the unit's radius extends the reach.
	/// </summary>
	public void ProcessAoeSector(BattleImpact impact, Vector3 from, float delay)
    {
        foreach (var u in _units)
        {
            // пропускаем уже мертвых
            if (u.IsDead)
                continue;
			// если юнит в дистанции ауры - примените на него ауру
            if ((u.Position - from).magnitude - u.Radius > impact.AoeRadius)
                continue;
            // если юнит в угле ауры - примените на него ауру
            var d1 = impact.AoeCenter - from;
            var d2 = u.Position - from;
            // Gives NaN if a unit stands exactly at the origin or at AoeCenter; NaN fails the
            // angle check, so that unit still counts as inside the cone.
            var a = Mathf.Acos(Vector3.Dot(d1, d2) / d1.magnitude / d2.magnitude);
            if (Mathf.Abs(a) > impact.AoeAngle)
                continue;
            // Heal is added for every unit that was hit, even when that unit took no damage.
            var ud = u.ApplyAoe(impact, u.Position - from, delay);
            if (ud > 0)
            {
                impact.AoeDoesDamage += ud;
                impact.AoeCountTargets++;
            }
            if (impact.Heal > 0)
                impact.AoeDoesHeal += impact.Heal;
        }
    }

	/// <summary>
	/// Uses the same angle test as ProcessAoeSector but has no radius limit, so it can count more
	/// targets than the sector would actually hit.
	/// </summary>
	public int NumAoeSectorTargets(Vector3 target, Vector3 from, float angle)
    {
        var countTargets = 0;
        foreach (var u in _units)
        {
            // пропускаем уже мертвых
            if (u.IsDead)
                continue;
            // если юнит в угле ауры - примените на него ауру
            Vector3 d1 = target - from;
            Vector3 d2 = u.Position - from;
            float ang = Mathf.Acos(Vector3.Dot(d1, d2) / d1.magnitude / d2.magnitude);
            if (Mathf.Abs(ang) > angle)
                continue;
			countTargets++;
        }
        return countTargets;
    }

    /// <summary>
    /// Кастуем из А в Б энергию - дистанция видимости b
    /// </summary>
	public UnitController GetLineTarget(Vector3 from, Vector3 to, float lineSize)
    {
        UnitController nearestUnit = null;
        float nearestUnitSqrMagnitude = 0;
        foreach (var u in _units)
        {
            // пропускаем уже мертвых
            if (u.IsDead)
                continue;
            // проекция позиции юнита на линию от > до
            var d = (Vector3.Cross(u.Position - from, to - from).magnitude)/(to - from).magnitude;
            // радиус цели засчитываем
            d -= u.Radius;
            // проверка на boundbox
            if (d >= lineSize)
                continue;
            // выбираем ближайшего юнита на линии
            var sqrMagnitude = (u.Position - from).sqrMagnitude;
            if (nearestUnit == null || sqrMagnitude < nearestUnitSqrMagnitude)
            {
                nearestUnit = u;
                nearestUnitSqrMagnitude = sqrMagnitude;
            }
        }
        // Returns null if no living unit is within lineSize of the line.
        return nearestUnit;
    }

    // действие аора
	public void ProcessAoeLine(BattleImpact impact, Vector3 from, float delay)
    {
        UnitController nearestUnit = null;
        float nearestUnitSqrMagnitude = 0;
        foreach (var u in _units)
        {
            // пропускаем уже мертвых
            if (u.IsDead)
                continue;
            // проекция позиции юнита на линию от > до
            var d = (Vector3.Cross(u.Position - from, impact.AoeCenter - from).magnitude)/(impact.AoeCenter - from).magnitude;
            // радиус цели засчитываем
            d -= u.Radius;

            // For line AoE, AoeAngle is used as the half-width of the line, not as an angle.
            if (d >= impact.AoeAngle)
                continue;
            // секущий выстрел - выбивается только 1 ближайший юнит по прямой
            if (impact.UseNearestTarget)
            {
                var sqrMagnitude = (u.Position - from).sqrMagnitude;
                if (nearestUnit == null || sqrMagnitude < nearestUnitSqrMagnitude)
                {
                    nearestUnit = u;
                    nearestUnitSqrMagnitude = sqrMagnitude;
                }
            }
            else
            {
                var ud = u.ApplyAoe(impact, u.Position - from, delay);
                if (ud > 0)
                {
                    impact.AoeDoesDamage += ud;
                    impact.AoeCountTargets++;
                }
                if (impact.Heal > 0)
                    impact.AoeDoesHeal += impact.Heal;
            }
        }
        // если секущий выстрел и выбралась цель - наотвесь ей и выходим - больше целей быть не может
        if (nearestUnit != null)
            nearestUnit.ApplyAoe(impact, nearestUnit.Position - from, delay);
    }

	public int NumAoeLineTargets(Vector3 target, Vector3 from, float range)
    {
        var countTargets = 0;
        foreach (var u in _units)
        {
            // пропускаем уже мертвых
            if (u.IsDead)
                continue;
            // проекция позиции юнита на линию от > до
            var d = (Vector3.Cross(u.Position - from, target - from).magnitude) / (target - from).magnitude;
            // радиус цели засчитываем
            d -= u.Radius;

            if (d >= range)
                continue;
			countTargets++;
        }
        return countTargets;
    }

    // действие аора
	public void ProcessAoeCircle(BattleImpact impact, Vector3 from, float delay)
    {
        foreach (var u in _units)
        {
            // пропускаем уже мертвых
            if (u.IsDead)
                continue;
            // если юнит в дистанции ауры - примените на него ауру
            if ((u.Position - impact.AoeCenter).magnitude - u.Radius > impact.AoeRadius)
                continue;
            // The direction passed to the unit is measured from the circle's centre, not from the
            // attacker.
            var ud = u.ApplyAoe(impact, u.Position - impact.AoeCenter, delay);
            if (ud > 0)
			{
				impact.AoeCountTargets++;
                impact.AoeDoesDamage += ud;
			}
            if (impact.Heal > 0)
                impact.AoeDoesHeal += impact.Heal;
        }
    }

    public int NumAoeCircleTargets(Vector3 center, float radius)
    {
        var countTargets = 0;
        foreach (var u in _units)
        {
            // пропускаем уже мертвых
            if (u.IsDead)
                continue;
            // если юнит в дистанции ауры - примените на него ауру
            if ((u.Position - center).magnitude - u.Radius > radius)
                continue;
			countTargets++;
        }
        return countTargets;
    }

	// действие аора
	public void ApplyAura(BattleBuff aura, UnitController from)
    {
        foreach (var u in _units)
        {
            // себя не ауришь
            if (u == from)
                continue;
            // пропускаем уже мертвых
            if (u.IsDead)
                continue;
            // ауру не всем можно дать!
            if (aura.AuraUnitType != UnitType.None && u.Model.UnitType != aura.AuraUnitType)
                continue;
            // все подошло - можно ауру применять
            var buff = aura.CreateAuraBuf();
            u.AddBuff(buff, from);
            // если проклятие добавим эффект поверх всех
            if (buff.Type == BuffType.Curse)
                u.PlayFx("buff", buff.LifeTime + 0.3f);
        }
    }

    public IEnumerable<UnitController> GetUnit()
    {
        return _units;
    }

    public UnitController GetUnit(UnitView view)
    {
        return _units.FirstOrDefault(x => x.View == view);
    }

    public UnitController GetUnit(long userUnitId)
    {
        return _units.FirstOrDefault(x => x.Equip.ID == userUnitId);
    }

    public UnitController GetUnitByCrewId(long crewId)
    {
        return _units.FirstOrDefault (x => x.CrewId == crewId);
    }

	public bool ArenaReady()
	{
		foreach (var u in _units)
		{
			if (!u.ArenaReady)
				return false;
		}
		return true;
	}

    public void SortUnits()
    {
        // Sorts by damage dealt, highest first.
        _units.Sort((x, y) => y.DoesDamage - x.DoesDamage);
    }

    public void PlayRandomSpecialIdle()
    {
        if (_units.Count == 0)
            return;
        var i = Random.Range(0, _units.Count);
        _units[i].PlaySpecialIdle();
    }

    public int DoesDamage()
    {
        return _units.Sum(unit => unit.DoesDamage);
    }

    public void DoCleanup()
    {
        foreach (var unit in _units)
            UnityEngine.Object.DestroyImmediate(unit.View.gameObject);
        _units.Clear();
        if (_ship != null && _ship.View != null)
            UnityEngine.Object.DestroyImmediate(_ship.View.gameObject);
        _ship = null;
    }

    public void ChangePreset(int sel)
    {
        // The grid is cleared first so each preset starts from empty cells. The order of the calls
        // below decides which unit type gets the first pick of cells.
        _coordinator.Clear();
        if (sel == 0)
        {
            SetupRangers(sel);
            SetupTanks(sel);
            SetupFighters(sel);
            SetupInfantry(sel);
            SetupDamager(sel);
        }
        else if (sel == 1)
        {
            SetupTanks(sel);
            SetupDamager(sel);
            SetupFighters(sel);
            SetupInfantry(sel);
            SetupRangers(sel);
        }
        else if (sel == 2)
        {
            SetupTanks(sel);
            SetupFighters(sel);
            SetupInfantry(sel);
            SetupDamager(sel);
            SetupRangers(sel);
        }
        // затем капитана
        var cell = Random.Range(0, 48);
        // This loop has no limit on tries, and Hero must be set, or it throws.
        for (; _coordinator.IsCellBusy(cell, Hero.Model.Size); cell = (cell + 1) % 48);
        _coordinator.PlaceUnit(cell, Hero.Model.Size, Hero.View);
    }

    private void SetupUnits(int[] cells, IList<UnitController> units)
    {
        var idx = 0;
        foreach (var unit in units)
        {
            // Moves forward through the preset list until it finds a free cell; a unit for which
            // every remaining listed cell is busy stays where it was.
            for (; idx < 48 && _coordinator.IsCellBusy(cells[idx], unit.Model.Size); idx++);
            // Preset cells are placed without the enemy offset, so the presets are laid out for
            // the player's side.
            if (idx < 48)
                _coordinator.PlaceUnit(cells[idx], unit.Model.Size, unit.View);
        }
    }

    private void SetupRangers(int sel)
    {
        var rangers = _units.FindAll(x => x.Model.UnitType == UnitType.Range);
        if (sel == 0)
        {
            var places = new[]
            {
                0, 44, 4, 40, 8, 
                1, 45, 5, 41, 9, 
                2, 46, 6, 42, 10,
                3, 47, 7, 43, 11,
                36, 12, 32, 16, 28, 20, 24,
                37, 13, 33, 17, 29, 21, 25,
                38, 14, 34, 18, 30, 22, 26,
                39, 15, 35, 19, 31, 23, 27
            };
            SetupUnits(places, rangers);
        }
        else
        {
            var places = new[]
            {
                36, 12, 32, 16, 28, 20, 24,
                0, 44, 4, 40, 8, 
                37, 13, 33, 17, 29, 21, 25,
                1, 45, 5, 41, 9, 
                38, 14, 34, 18, 30, 22, 26,
                2, 46, 6, 42, 10,
                39, 15, 35, 19, 31, 23, 27,
                3, 47, 7, 43, 11
            };
            SetupUnits(places, rangers);
        }
    }

    private void SetupTanks(int sel)
    {
        var tanks = _units.FindAll(x => x.Model.UnitType == UnitType.Tank);
        if (sel == 0)
        {
            var places = new[]
            {
                0, 44, 4, 40, 8, 36, 12, 32, 16, 28, 20, 24,
                1, 45, 5, 41, 9, 37, 13, 33, 17, 29, 21, 25,
                2, 46, 6, 42, 10, 38, 14, 34, 18, 30, 22, 26,
                3, 47, 7, 43, 11, 39, 15, 35, 19, 31, 23, 27
            };
            SetupUnits(places, tanks);
        }
        else if (sel == 1)
        {
            var places = new[]
            {
                20, 21, 24, 25,
                16, 17, 28, 29,
                22, 23, 26, 27,
                12, 13, 32, 33,
                18, 19, 30, 31,
                8, 9, 36, 37,
                14, 15, 34, 35,
                4, 5, 40, 41,
                10, 11, 38, 39,
                0, 1, 44, 45, 
                6, 7, 42, 43,
                2, 3, 46, 47,
            };
            SetupUnits(places, tanks);
        }
        else
        {
            var places = new[]
            {
                23, 35, 3, 47, 43, 7, 39, 19, 27, 11, 31, 15,
                22, 34, 2, 46, 42, 6, 38, 18, 26, 10, 30, 14,
                21, 33, 1, 45, 41, 5, 37, 17, 25, 9, 29, 13,
                20, 32, 0, 44, 40, 4, 36, 16, 24, 8, 28, 12
            };
            SetupUnits(places, tanks);
        }
    }

    private void SetupFighters(int sel)
    {
        var fighters = _units.FindAll(x => x.Model.UnitType == UnitType.Fighter);
        if (sel == 0)
        {
            var places = new[]
            {
                23, 31, 15, 35, 27, 11, 39, 19, 7, 43, 3, 47,
                22, 30, 14, 34, 26, 10, 38, 18, 6, 42, 2, 46, 
                21, 29, 13, 33, 25, 9, 37, 17, 5, 41, 1, 45,
                20, 28, 12, 32, 24, 8, 36, 16, 4, 40, 0, 44
            };
            SetupUnits(places, fighters);
        }
        else if (sel == 1)
        {
            var places = new[]
            {
                3, 47, 
                7, 43, 
                11, 39, 
                15, 35,
                19, 31,
                23, 27,
                2, 46, 
                6, 42,
                10, 38,
                14, 34,
                18, 30,
                22, 26,
                1, 45,
                5, 41,
                9, 37,
                13, 33,
                17, 29,
                21, 25,
                0, 44,
                4, 40, 
                8, 36,
                12, 32,
                16, 28,
                20, 24
            };
            SetupUnits(places, fighters);
        }
        else
        {
            var places = new[]
            {
                22, 34, 2, 46, 42, 6, 38, 18, 26, 10, 30, 14,
                21, 33, 1, 45, 41, 5, 37, 17, 25, 9, 29, 13,
                23, 35, 3, 47, 43, 7, 39, 19, 27, 11, 31, 15,
                20, 32, 0, 44, 40, 4, 36, 16, 24, 8, 28, 12
            };
            SetupUnits(places, fighters);
        }
    }

    private void SetupInfantry(int sel)
    {
        var infantry = _units.FindAll(x => x.Model.UnitType == UnitType.Infantry);
        var places = new[]
            {
                23, 31, 15, 35, 27, 11, 39, 19, 7, 43, 3, 47,
                22, 30, 14, 34, 26, 10, 38, 18, 6, 42, 2, 46,
                21, 29, 13, 33, 25, 9, 37, 17, 5, 41, 1, 45,
                20, 28, 12, 32, 24, 8, 36, 16, 4, 40, 0, 44
            };
        SetupUnits(places, infantry);
    }

    private void SetupDamager(int sel)
    {
        var damagers = _units.FindAll(x => x.Model.UnitType == UnitType.DamageDealer);
        if (sel == 0)
        {
            var places = new[]
            {
                23, 27, 15, 11, 35, 39, 19, 31, 7, 43, 3, 47,
                22, 26, 14, 10, 34, 38, 18, 30, 6, 42, 2, 46,
                21, 25, 13, 9, 33, 37, 17, 29, 5, 41, 1, 45,
                20, 24, 12, 8, 32, 36, 16, 28, 4, 40, 0, 44
            };
            SetupUnits(places, damagers);
        }
        else if (sel == 1)
        {
            var places = new[]
            {
                3, 47, 
                7, 43, 
                11,
                2, 46, 
                6, 42,
                10,
                1, 45,
                5, 41,
                9, 
                0, 44,
                4, 40,
                8, 
                39, 15, 35, 19, 31, 23, 27,
                38, 14, 34, 18, 30, 22, 26, 
                37, 13, 33, 17, 29, 21, 25, 
                36, 12, 32, 16, 28, 20, 24
            };
            SetupUnits(places, damagers);
        }
        else
        {
            var places = new[]
            {
                2, 46, 
                6, 42,
                10,
                1, 45,
                5, 41,
                9, 
                0, 44,
                4, 40,
                8, 
                39, 15, 35, 19, 31, 23, 27,
                38, 14, 34, 18, 30, 22, 26, 
                37, 13, 33, 17, 29, 21, 25, 
                3, 47, 
                7, 43, 
                11,
                36, 12, 32, 16, 28, 20, 24,
            };
            SetupUnits(places, damagers);
        }
    }
    public ShipController Ship
	{
		get
		{
			return _ship;
		}
	}
}

class WeaponController
{
    public WeaponModel Weapon;
    public UnitController Target;
    public float AttackCooldown;
}
