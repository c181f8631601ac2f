// Stand-in server: one player's tables, kept in memory; the commands change them and the reads return them.
using System.Text.Json.Nodes;

namespace GameServer
{
    sealed class Player
    {
        public static readonly string[] Sizes = { "Small", "Medium", "Big" };
        private readonly Tables _t;

        /// <summary>
        /// Timers in the data files count from now (0 = none); here they become Unix times. Building
        /// types the file leaves out stand at level 0, and objectives and achievements the file leaves
        /// out start from the static tables.
        /// </summary>
        public Player(Tables t, JsonObject data, int id, int now)
        {
            _t = t;
            Data = data;
            ShiftTimers(data, now);
            User["ID"] = id;
            var buildings = List("Buildings");
            foreach (var type in t.Rows("buildings").Select(x => x.Str("Type")).Distinct())
            {
                if (Building(type) == null)
                    buildings.Add(new JsonObject { ["Type"] = type, ["Level"] = 0 });
            }
            foreach (var b in buildings)
                b["Timer"] ??= 0;
            Data["Objectives"] ??= t.Rows("objectives").DeepClone();
            Data["Achievements"] ??= new JsonArray(t.Rows("achievements")
                .Select(x => new JsonObject { ["Achievement"] = x.Int("ID"), ["Value"] = 0, ["Done"] = false }).ToArray());
        }

        public JsonObject Data { get; set; }
        public JsonNode User => Data["User"];
        public JsonNode Res => Data["UserRes"];
        public JsonNode Progress => Data["UserProgress"];
        public JsonNode Stats => Data["Stats"];

        public JsonArray List(string key)
        {
            return Data.Arr(key);
        }

        public int NewId(string list)
        {
            return List(list).Select(x => x.Int("ID")).DefaultIfEmpty().Max() + 1;
        }

        public JsonNode Building(string type)
        {
            return List("Buildings").FirstOrDefault(x => x.Str("Type") == type);
        }

        public int Level(string type)
        {
            return Building(type)?.Int("Level") ?? throw new GameError("no building " + type);
        }

        public JsonNode Unit(int id)
        {
            return List("Units").ById(id) ?? throw new GameError("no unit " + id);
        }

        public JsonNode UnitModel(JsonNode unit)
        {
            return _t.Row("units", unit.Int("Unit"));
        }

        public bool IsHero(int unitId)
        {
            var u = List("Units").ById(unitId);
            return u != null && UnitModel(u).Str("UnitType") == "Hero";
        }

        public JsonNode Support(int id)
        {
            return List("Support").ById(id) ?? throw new GameError("no support " + id);
        }

        public JsonNode Ship(int id)
        {
            return List("Ships").ById(id) ?? throw new GameError("no ship " + id);
        }

        public void Inc(JsonNode n, string key, int by = 1)
        {
            n[key] = n.Int(key) + by;
        }

        public void Spend(string kind, int value)
        {
            if (Res.Int(kind) < value)
                throw new GameError("not enough " + kind);
            Inc(Res, kind, -value);
        }

        /// <summary>All four prices are checked before any is taken.</summary>
        public void Spend(int wood, int stone, int gold, int real)
        {
            if (Res.Int("Wood") < wood || Res.Int("Stone") < stone || Res.Int("Gold") < gold || Res.Int("Real") < real)
                throw new GameError("not enough resources");
            Spend("Wood", wood);
            Spend("Stone", stone);
            Spend("Gold", gold);
            Spend("Real", real);
        }

        /// <summary>
        /// Adds a reward of any RewardType. Wood, stone and gold stop at the warehouse capacity; the
        /// part that does not fit is returned.
        /// </summary>
        public int Add(string kind, int value)
        {
            switch (kind)
            {
                case "Exp":
                    Inc(User, "Experience", value);
                    return 0;
                case "Equip":
                    AddEquip(value);
                    return 0;
                case "Real":
                    Inc(Res, kind, value);
                    return 0;
            }
            var room = Math.Max(0, _t.Building("WareHouse", Level("WareHouse")).Int("Capacity" + kind) - Res.Int(kind));
            Inc(Res, kind, Math.Min(value, room));
            return Math.Max(0, value - room);
        }

        public JsonNode AddEquip(int equip)
        {
            var e = new JsonObject { ["ID"] = NewId("Inventory"), ["Equip"] = equip, ["Charges"] = _t.Row("equip", equip).Int("ChargeAmount") };
            List("Inventory").Add(e);
            return e;
        }

        /// <summary>Adds experience; each full ExpLevel moves the unit to its next level model, except at every tenth level.</summary>
        public void GiveExp(JsonNode unit, int exp)
        {
            Inc(unit, "Exp", exp);
            for (var m = UnitModel(unit); m.Int("ExpLevel") > 0 && unit.Int("Exp") >= m.Int("ExpLevel") && m.Int("Level") % 10 != 0; m = UnitModel(unit))
            {
                var next = _t.Next("units", m);
                if (next == null)
                    break;
                Inc(unit, "Exp", -m.Int("ExpLevel"));
                unit["Unit"] = next.Int("ID");
                if (next.Str("UnitType") == "Hero")
                    Inc(unit, "Talents", 5);
            }
        }

        /// <summary>The ship rules of CmdShipUseBox: each level takes its threshold and gives 3 talents.</summary>
        public void GiveShipExp(JsonNode ship, int exp)
        {
            Inc(ship, "Exp", exp);
            while (_t.ShipExp(ship.Int("Ship"), ship.Int("Level") + 1) != null && ship.Int("Exp") >= _t.ShipExp(ship.Int("Ship"), ship.Int("Level")).Int("Exp"))
            {
                Inc(ship, "Exp", -_t.ShipExp(ship.Int("Ship"), ship.Int("Level")).Int("Exp"));
                Inc(ship, "Level");
                Inc(ship, "Talents", 3);
            }
            if (_t.ShipExp(ship.Int("Ship"), ship.Int("Level") + 1) == null)
                ship["Exp"] = Math.Min(ship.Int("Exp"), _t.ShipExp(ship.Int("Ship"), ship.Int("Level")).Int("Exp"));
        }

        public void LevelUp(JsonNode building)
        {
            Inc(building, "Level");
            building["Timer"] = 0;
            if (building.Str("Type") == "Armory")
                GrantSupports();
        }

        /// <summary>The armory hands out the first level of every support its level allows.</summary>
        public void GrantSupports()
        {
            var owned = List("Support");
            foreach (var s in _t.Rows("support").Where(x => x.Int("Level") == 1 && x.Int("RestrictionValue") <= Level("Armory")))
            {
                if (owned.Any(x => _t.Row("support", x.Int("Support")).Int("Avatar") == s.Int("Avatar")))
                    continue;
                owned.Add(new JsonObject { ["ID"] = NewId("Support"), ["Support"] = s.Int("ID"), ["Count"] = s.Int("Capacity") });
            }
        }

        /// <summary>Counts towards the achievements that follow the named stand-in counter.</summary>
        public void Count(string stat)
        {
            foreach (var a in List("Achievements"))
            {
                if (!a.Bool("Done") && _t.Row("achievements", a.Int("Achievement")).Str("Stat") == stat)
                    Inc(a, "Value");
            }
        }

        /// <summary>Applies every timer that has run out: upgrades, revivals, finds, purchase periods, dailies.</summary>
        public void Tick(int now)
        {
            bool Done(JsonNode n, string key) => n.Int(key) > 0 && n.Int(key) <= now;
            foreach (var b in List("Buildings").Where(x => Done(x, "Timer")).ToList())
                LevelUp(b);
            foreach (var u in List("Units").Where(x => x.Bool("Cadaver") && Done(x, "ResTimer")))
            {
                u["Cadaver"] = false;
                u["ResTimer"] = 0;
            }
            foreach (var g in List("Garbage").Where(x => Done(x, "Timer")))
                g["Timer"] = 0;
            foreach (var box in new[] { Data["UserPotions"], Data["UserTools"] })
            {
                foreach (var s in Sizes.Where(s => Done(box, s + "Timer")))
                {
                    box[s + "Timer"] = 0;
                    box[s + "Buy"] = 0;
                }
            }
            var dailies = _t.Rows("adventures").Where(x => x.Int("Act") == 0).ToList();
            for (var i = 1; i <= 3; i++)
            {
                if (!Done(Data["Daily"], "AdTimer" + i))
                    continue;
                Data["Daily"]["Ad" + i] = dailies[(i - 1) % dailies.Count].Int("ID");
                Data["Daily"]["AdTimer" + i] = 0;
            }
        }

        private static void ShiftTimers(JsonNode n, int now)
        {
            if (n is JsonArray a)
            {
                foreach (var x in a)
                    ShiftTimers(x, now);
            }
            else if (n is JsonObject o)
            {
                foreach (var (key, v) in o.ToList())
                {
                    if ((key.Contains("Timer") || key == "ObjectivesReset") && o.Int(key) != 0)
                        o[key] = now + o.Int(key);
                    else
                        ShiftTimers(v, now);
                }
            }
        }
    }
}
