// Stand-in server: answers every path the client sends, from the static tables and the player's own tables.
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;

namespace GameServer
{
    sealed class Game
    {
        private static readonly string[] Res3 = { "Wood", "Stone", "Gold" };
        private static readonly string[] Stars = { "None", "First", "Second", "Third", "Fourth" };
        private readonly Tables _t;
        private readonly string _seasonedDevice;
        private readonly JsonArray _opponents;
        private readonly JsonNode _store;
        private readonly JsonNode _newPlayer;
        private readonly JsonNode _seasonedPlayer;
        private readonly JsonArray _tutorial;
        private readonly Dictionary<string, string> _lang;
        private readonly Dictionary<string, Player> _players = new Dictionary<string, Player>();
        private readonly List<(string[] Pattern, Func<Player, string[], JsonNode> Handler)> _routes = new List<(string[], Func<Player, string[], JsonNode>)>();
        private int _now;

        /// <summary>
        /// The player whose DeviceID is md5("BriveLio" + seasonedPlayerId), as the client computes it,
        /// starts from the seasoned tables; every other DeviceID from a new player's.
        /// </summary>
        public Game(string dir, string seasonedPlayerId)
        {
            JsonNode Read(string file) => JsonNode.Parse(File.ReadAllText(Path.Combine(dir, file)));
            _t = new Tables(dir);
            _opponents = Read("pvp.json").AsArray();
            _store = Read("store.json");
            _newPlayer = Read("player/new.json");
            _seasonedPlayer = Read("player/seasoned.json");
            _tutorial = Read("tutorial.json").Arr("Main");
            _lang = Directory.GetFiles(Path.Combine(dir, "lang"), "*.json").ToDictionary(Path.GetFileNameWithoutExtension, File.ReadAllText);
            if (seasonedPlayerId != null)
                _seasonedDevice = Convert.ToHexStringLower(MD5.HashData(Encoding.UTF8.GetBytes("BriveLio" + seasonedPlayerId)));

            Route("user", (p, a) => p.User);
            foreach (var (path, key) in new[] { ("user/buildings", "Buildings"), ("user/units", "Units"), ("user/support", "Support"), ("user/ships", "Ships"),
                         ("user/crew", "Crew"), ("user/adventures", "Adventures"), ("user/inventory", "Inventory"), ("user/objectives", "Objectives"),
                         ("user/achievements", "Achievements"), ("user/heroabilities", "HeroAbilities"), ("user/potions", "UserPotions"),
                         ("port/tools", "UserTools"), ("garbage", "Garbage"), ("user/prefs", "UserPrefs") })
                Route(path, (p, a) => Out(key, p.Data[key]));
            Route("user/res", (p, a) => p.Res);
            Route("user/progress", (p, a) => p.Progress);
            Route("daily", (p, a) => p.Data["Daily"]);
            Route("user/stats", (p, a) => p.Stats);

            Route("user/buildings/upgrade/*/*", Upgrade);
            Route("user/buildings/speedup/*", Speedup);
            Route("user/buildings/cancel/*", Cancel);
            Route("user/res/gather/*", Gather);
            Route("market/*/*/*", Market);
            Route("user/workers/buy", BuyWorker);
            Route("garbage/collect/*", CollectGarbage);
            Route("pay/google/*/*", (p, a) =>
            {
                // The skulls of the product bought, as the store lists them.
                p.Inc(p.Res, "Real", _store[a[0]] != null ? _store.Int(a[0]) : throw new GameError("unknown product " + a[0]));
                return Out("UserRes", p.Res);
            });

            Route("inn/buy/*", (p, a) => BuyUnit(p, Int(a[0]), null));
            Route("inn/buy/*/*", (p, a) => BuyUnit(p, Int(a[0]), a[1]));
            Route("inn/fire/*", Fire);
            Route("voodoo/res/*/*", Resurrect);
            Route("voodoo/buy/*/*", (p, a) => BuyBoxes(p, "UserPotions", "Potions", "Real", a));
            Route("voodoo/drink/*/*", Drink);
            Route("user/units/*/reset", ResetTalents);
            Route("user/units/*/talents/*", UpTalents);
            Route("equip/wear/*/*/*", Wear);
            Route("equip/sell/*", SellEquip);
            Route("equip/buy/*", BuyEquip);
            Route("equip/enlarge", Enlarge);

            Route("port/buy/*/*/*", BuyShip);
            Route("port/sell/*", SellShip);
            Route("port/repair/*", Repair);
            Route("port/use/*/*", UseBox);
            Route("port/upgrade/*/*", ShipTalents);
            Route("port/reset/*", ShipReset);
            Route("port/tools/buy/*/*", (p, a) => BuyBoxes(p, "UserTools", "Tools", "Gold", a));

            Route("crew/unit/*/*", CrewUnit);
            Route("crew/support/*/*", CrewSupport);
            Route("crew/reserve/unit/*", (p, a) =>
            {
                p.List("Crew").RemoveAll(c => c.Str("Type") == "Unit" && c.Int("CrewID") == Int(a[0]));
                return null;
            });
            Route("crew/reserve/support/*/*", (p, a) =>
            {
                p.List("Crew").RemoveAll(c => c.Str("Type") == "Support" && c.Int("CrewID") == Int(a[0]) && c.Int("UserShip") == Int(a[1]));
                return null;
            });
            Route("crew/position/*/unit/*", (p, a) =>
            {
                var c = p.List("Crew").FirstOrDefault(x => x.Str("Type") == "Unit" && x.Int("CrewID") == Int(a[0])) ?? throw new GameError("unit not in a crew");
                c["Position"] = Int(a[1]);
                return null;
            });
            Route("armory/buy/*/*", Recharge);
            Route("armory/upgrade/*/*", UpgradeSupport);

            Route("adventure/start/*/*/*", StartAdventure);
            Route("*/kill/*/*", Kill);
            Route("*/finish", Finish);
            Route("*/support/*", (p, a) =>
            {
                var s = p.Support(Int(a[1]));
                s["Count"] = Math.Max(0, s.Int("Count") - 1);
                return null;
            });
            Route("pvpa/search/*", Search);
            Route("pvpa/select/*", (p, a) =>
            {
                var o = p.Data["Pvp"];
                if (o == null || o.Str("ID") != a[0])
                    throw new GameError("no such opponent");
                p.Data["Battle"] = new JsonObject
                {
                    ["Mode"] = "pvpa", ["Ship"] = p.Data["PvpShip"].DeepClone(),
                    ["Enemies"] = new JsonArray(o.Arr("Crew").Select(c => new JsonObject { ["ID"] = c.Int("CrewID"), ["Unit"] = c.Int("UnitID") }).ToArray()),
                    ["Killed"] = new JsonArray(), ["Fallen"] = new JsonArray()
                };
                return o;
            });
            // No arena server stands here: no address, so the arena screen stays unconnected.
            Route("arena/server", (p, a) => null);
            Route("user/rating", Rating);

            Route("user/setname/*", (p, a) =>
            {
                p.User["Name"] = Uri.UnescapeDataString(a[0].Replace('+', ' '));
                return null;
            });
            Route("tutorial/set/*", (p, a) =>
            {
                // The steps passed since the one saved last give the rewards that the game's tutorial script adds on the client.
                var steps = _tutorial.Select(x => x.Str("Name")).ToList();
                var from = steps.IndexOf(p.User.Str("Tutor"));
                var to = a[0] == "-" ? steps.Count : steps.IndexOf(a[0]);
                foreach (var reward in _tutorial.Take(to).Skip(from < 0 ? steps.Count : from).Where(x => x["Actions"] != null).SelectMany(x => x.Arr("Actions")).Where(x => x.Str("Type") == "Reward"))
                    foreach (var k in Res3.Append("Real"))
                        p.Add(k, reward.Int(k));
                p.User["Tutor"] = a[0];
                return null;
            });
            Route("user/prefs/*/*", (p, a) =>
            {
                var prefs = p.List("UserPrefs");
                prefs.RemoveAll(x => x.Str("Key") == a[0]);
                prefs.Add(new JsonObject { ["Key"] = a[0], ["Value"] = a[1] });
                return null;
            });
            Route("user/achievements/reward/*", (p, a) =>
            {
                var ach = p.List("Achievements").ById(Int(a[0]), "Achievement") ?? throw new GameError("no achievement");
                var m = _t.Row("achievements", ach.Int("Achievement"));
                if (ach.Bool("Done") || ach.Int("Value") < m.Int("Value"))
                    throw new GameError("achievement not reached");
                ach["Done"] = true;
                p.Inc(p.Res, "Real", m.Int("RewardReal"));
                p.Inc(p.User, "Experience", m.Int("RewardExp"));
                return Out("UserRes", p.Res, "User", p.User);
            });
            Route("user/objectives/reward/*", (p, a) => Objective(p, Int(a[0]), true));
            Route("user/objectives/reset/*", (p, a) => Objective(p, Int(a[0]), false));
        }

        /// <summary>
        /// The JSON answer of a GET path for a DeviceID. A command works on a copy of the player's
        /// tables, so one that fails changes nothing.
        /// </summary>
        public string Answer(string path, string deviceId)
        {
            lock (_players)
            {
                _now = (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds();
                var s = path.Trim('/').Split('/');
                if (s.Length == 2 && s[0] == "static")
                    return (_t.Reply(s[1]) ?? throw new GameError("no table " + s[1], 404)).ToJsonString();
                if (s.Length == 2 && s[0] == "lang")
                    return _lang.GetValueOrDefault(s[1]) ?? _lang["en"];
                if (s.Length == 2 && s[0] == "server" && s[1] == "time")
                    return Out("Time", _now).ToJsonString();

                var p = GetPlayer(deviceId ?? string.Empty);
                p.Tick(_now);
                foreach (var (pattern, handler) in _routes)
                {
                    if (pattern.Length != s.Length || pattern.Where((x, i) => x != "*" && x != s[i]).Any())
                        continue;
                    var keep = p.Data.DeepClone().AsObject();
                    try
                    {
                        return (handler(p, s.Where((x, i) => pattern[i] == "*").ToArray()) ?? new JsonObject()).ToJsonString();
                    }
                    catch
                    {
                        p.Data = keep;
                        throw;
                    }
                }
                throw new GameError("unknown path " + path, 404);
            }
        }

        private Player GetPlayer(string deviceId)
        {
            if (!_players.TryGetValue(deviceId, out var p))
            {
                var data = (string.Equals(deviceId, _seasonedDevice, StringComparison.OrdinalIgnoreCase) ? _seasonedPlayer : _newPlayer).DeepClone().AsObject();
                _players[deviceId] = p = new Player(_t, data, _players.Count + 1, _now);
            }
            return p;
        }

        private void Route(string pattern, Func<Player, string[], JsonNode> handler)
        {
            _routes.Add((pattern.Split('/'), handler));
        }

        private static int Int(string s)
        {
            return int.TryParse(s, out var i) ? i : throw new GameError("not a number: " + s);
        }

        /// <summary>An answer from key/value pairs; a null key leaves the pair out.</summary>
        private static JsonObject Out(params object[] kv)
        {
            var o = new JsonObject();
            for (var i = 0; i + 1 < kv.Length; i += 2)
            {
                if (kv[i] is string key)
                    o[key] = kv[i + 1] switch { JsonNode n => n.DeepClone(), int n => n, string t => t, _ => null };
            }
            return o;
        }

        /// <summary>Mode "2" pays the model's crystal price, any other its gold price.</summary>
        private static void Pay(Player p, string mode, JsonNode model, string crystals, string gold)
        {
            if (mode == "2")
                p.Spend("Real", model.Int(crystals));
            else
                p.Spend("Gold", model.Int(gold));
        }

        /// <summary>Size 1 small, 2 medium, else big.</summary>
        private static string Size(string number)
        {
            return Player.Sizes[Math.Clamp(Int(number), 1, 3) - 1];
        }

        #region Buildings and resources

        private static JsonNode Building(Player p, string type)
        {
            return p.Building(type) ?? throw new GameError("no building " + type);
        }

        private JsonNode NextBuilding(Player p, string type)
        {
            return _t.Building(type, p.Level(type) + 1) ?? throw new GameError("max level");
        }

        private JsonNode Upgrade(Player p, string[] a)
        {
            var b = Building(p, a[0]);
            var next = NextBuilding(p, a[0]);
            if (b.Int("Timer") > 0)
                throw new GameError("upgrade running");
            if (next.Int("TawnHallLevel") > p.Level("Main"))
                throw new GameError("town hall level too low");
            if (a[1] == "2")
            {
                p.Spend("Real", next.Int("RealCost"));
                p.LevelUp(b);
            }
            else
            {
                if (p.List("Buildings").Count(x => x.Int("Timer") > 0) >= p.Res.Int("Workers"))
                    throw new GameError("no free worker");
                p.Spend(next.Int("WoodCost"), next.Int("StoneCost"), next.Int("GoldCost"), 0);
                b["Timer"] = _now + next.Int("BuildingTime");
            }
            p.Count("Upgrades");
            return Out("UserBuilding", b, "UserRes", p.Res);
        }

        private JsonNode Speedup(Player p, string[] a)
        {
            var b = Building(p, a[0]);
            var next = NextBuilding(p, a[0]);
            if (b.Int("Timer") == 0)
                throw new GameError("no upgrade running");
            // The price of SpeedupWindow.
            p.Spend("Real", Rush(b.Int("Timer"), next.Int("SpeedUpCost"), next.Int("BuildingTime")));
            p.LevelUp(b);
            return Out("UserBuilding", b, "UserRes", p.Res);
        }

        /// <summary>The skulls to finish at once: 1 + the part of the cost for the time left of the whole time.</summary>
        private int Rush(int timer, int cost, int time)
        {
            return 1 + (int)Math.Round((float)((timer - _now) * cost) / time);
        }

        private JsonNode Cancel(Player p, string[] a)
        {
            var b = Building(p, a[0]);
            if (b.Int("Timer") == 0)
                throw new GameError("no upgrade running");
            var next = NextBuilding(p, a[0]);
            foreach (var k in Res3)
                p.Add(k, next.Int(k + "Cost"));
            b["Timer"] = 0;
            return Out("UserRes", p.Res);
        }

        /// <summary>
        /// One batch of ProductionAmount per collect once a ProductionPeriod has passed; what the
        /// warehouse cannot take waits in the mine.
        /// </summary>
        private JsonNode Gather(Player p, string[] a)
        {
            var m = _t.Building(a[0], p.Level(a[0]));
            var kind = m.Str("ProductType");
            if (kind.Length == 0 || m.Int("Level") == 0)
                throw new GameError("nothing to gather");
            var made = _now - p.Res.Int(kind + "Timer") >= m.Int("ProductionPeriod") ? m.Int("ProductionAmount") : 0;
            if (made > 0)
                p.Res[kind + "Timer"] = _now;
            p.Res["Mine" + kind] = p.Add(kind, p.Res.Int("Mine" + kind) + made);
            return Out("UserRes", p.Res);
        }

        /// <summary>Market.cs's prices: the rate constant "give_get" per unit got, or the crystal scale when paying crystals.</summary>
        private JsonNode Market(Player p, string[] a)
        {
            var names = new[] { "wood", "stone", "gold", "real" };
            if (!names.Contains(a[0]) || !names.Contains(a[1]) || a[0] == a[1])
                throw new GameError("unknown trade");
            var v = float.Parse(a[2].Replace(',', '.'), CultureInfo.InvariantCulture);
            int cost;
            if (a[0] == "real")
                cost = v < 10 ? 1 : v < 6001 ? (int)(0.046744574f * (v - 10) + 1) : v < 51001 ? (int)(0.007688889f * (v - 6000) + 281) : (int)(0.0036225491f * (v - 51000) + 627);
            else
            {
                var rate = (float)_t.Const(a[0] + "_" + a[1], 0.1);
                cost = (int)(v * (rate < 1 ? 0.01f : rate));
            }
            if (cost <= 0 || v < 1)
                throw new GameError("nothing to trade");
            p.Spend(Cap(a[0]), cost);
            p.Add(Cap(a[1]), (int)v);
            return Out("UserRes", p.Res);
        }

        private static string Cap(string s)
        {
            return char.ToUpperInvariant(s[0]) + s.Substring(1);
        }

        private JsonNode BuyWorker(Player p, string[] a)
        {
            var workers = p.Res.Int("Workers");
            if (workers >= 4)
                throw new GameError("all workers hired");
            p.Spend("Real", (int)_t.Const("WorkerPrice" + (workers + 1)));
            p.Inc(p.Res, "Workers");
            return Out("UserRes", p.Res);
        }

        private JsonNode CollectGarbage(Player p, string[] a)
        {
            var g = p.List("Garbage").FirstOrDefault(x => x.Int("Place") == Int(a[0]) && x.Int("Timer") == 0) ?? throw new GameError("nothing there");
            p.Add(g.Str("Type"), g.Int("Value"));
            // The find floats back an hour later.
            g["Timer"] = _now + 3600;
            return Out("UserRes", p.Res, "Garbage", p.List("Garbage"));
        }

        #endregion

        #region Units, inn, voodoo, equipment

        /// <summary>
        /// inn/buy/{id}/1 hires for gold, /2 for crystals. inn/buy/{id} is the tutorial's free pick
        /// of a hero in ChoiseHero, beside the hero the first battle was fought with; no hero twice.
        /// </summary>
        private JsonNode BuyUnit(Player p, int id, string mode)
        {
            var m = _t.Row("units", id);
            var units = p.List("Units");
            var hero = m.Str("UnitType") == "Hero";
            if (hero && units.Any(u => p.UnitModel(u).Int("Avatar") == m.Int("Avatar")))
                throw new GameError("hero already hired");
            if (mode != null)
            {
                if (m.Str("ShopType") is not ("MainHeroes" or "InnSoldiers"))
                    throw new GameError("not for hire");
                if (m.Str("RestrictionType") is "" or "NeedInn" && p.Level("Inn") < m.Int("RestrictionValue"))
                    throw new GameError("inn level too low");
                if (!hero && units.Count(u => !p.IsHero(u.Int("ID"))) >= _t.Building("Camp", p.Level("Camp")).Int("CapacityUnits"))
                    throw new GameError("camp full");
                Pay(p, mode, m, "PriceCrystals", "PriceGold");
            }
            var unit = new JsonObject
            {
                ["ID"] = p.NewId("Units"), ["Unit"] = id, ["Exp"] = 0, ["Cadaver"] = false, ["ResTimer"] = 0, ["Talents"] = 0,
                ["BoughtTalents"] = 0, ["MainHand"] = 0, ["OffHand"] = 0, ["Cloth"] = 0
            };
            units.Add(unit);
            var abilities = hero ? _t.Rows("unitabilities").Where(x => x.Int("Unit") == id)
                .Select(x => new JsonObject { ["UserUnit"] = unit.Int("ID"), ["Ability"] = x.Int("Ability") }).ToList() : new List<JsonObject>();
            foreach (var h in abilities)
                p.List("HeroAbilities").Add(h);
            return Out("Unit", unit, "HeroAbilities", new JsonArray(abilities.Select(x => x.DeepClone()).ToArray()), "UserRes", p.Res);
        }

        private JsonNode Fire(Player p, string[] a)
        {
            var id = Int(a[0]);
            p.List("Units").Remove(p.Unit(id));
            p.List("Crew").RemoveAll(c => c.Str("Type") == "Unit" && c.Int("CrewID") == id);
            p.List("HeroAbilities").RemoveAll(h => h.Int("UserUnit") == id);
            return Out("UserRes", p.Res);
        }

        private JsonNode Resurrect(Player p, string[] a)
        {
            var u = p.Unit(Int(a[0]));
            if (!u.Bool("Cadaver"))
                throw new GameError("unit is alive");
            var m = p.UnitModel(u);
            Pay(p, a[1], m, "ResPriceCrystals", "ResPriceGold");
            u["Cadaver"] = false;
            u["ResTimer"] = 0;
            return Out("Unit", u, "UserRes", p.Res);
        }

        private JsonNode Drink(Player p, string[] a)
        {
            var u = p.Unit(Int(a[0]));
            var size = Size(a[1]);
            var potions = p.Data["UserPotions"];
            if (potions.Int(size + "Count") <= 0)
                throw new GameError("no potion");
            p.Inc(potions, size + "Count", -1);
            p.GiveExp(u, (int)_t.Const("Potions" + size + "Exp"));
            return Out("UserUnit", u, "UserPotions", potions);
        }

        /// <summary>Potions (crystals) and tool boxes (gold), capped per day by MaxBuy.</summary>
        private JsonNode BuyBoxes(Player p, string key, string prefix, string currency, string[] a)
        {
            var size = Size(a[0]);
            var count = Int(a[1]);
            var box = p.Data[key];
            if (count <= 0 || box.Int(size + "Buy") + count > _t.Const(prefix + size + "MaxBuy"))
                throw new GameError("purchase limit");
            p.Spend(currency, count * (int)_t.Const(prefix + size + "Price", Math.Clamp(Int(a[0]), 1, 3)));
            p.Inc(box, size + "Count", count);
            p.Inc(box, size + "Buy", count);
            if (box.Int(size + "Timer") == 0)
                box[size + "Timer"] = _now + 86400;
            return Out(key, box, "UserRes", p.Res);
        }

        private void PayReset(Player p, int level)
        {
            p.Spend("Real", (int)_t.Const("TalentsResetPricePerLevel", 1) * (level - 1));
        }

        private JsonNode ResetTalents(Player p, string[] a)
        {
            var u = p.Unit(Int(a[0]));
            var level = p.UnitModel(u).Int("Level");
            PayReset(p, level);
            foreach (var h in p.List("HeroAbilities").Where(x => x.Int("UserUnit") == u.Int("ID")))
            {
                var cur = _t.Row("abilities", h.Int("Ability"));
                h["Ability"] = _t.Rows("abilities").FirstOrDefault(x => x.Int("Avatar") == cur.Int("Avatar") && x.Int("Level") == 1)?.Int("ID") ?? cur.Int("ID");
            }
            u["Talents"] = (level - 1) * 5 + u.Int("BoughtTalents");
            return Out("UserRes", p.Res);
        }

        /// <summary>Each listed avatar goes one level up for level/2 + 1 talents, as CmdUnitUpAbils counts.</summary>
        private JsonNode UpTalents(Player p, string[] a)
        {
            var u = p.Unit(Int(a[0]));
            foreach (var avatar in a[1].Split(':').Select(Int))
            {
                var h = p.List("HeroAbilities").FirstOrDefault(x => x.Int("UserUnit") == u.Int("ID") && _t.Row("abilities", x.Int("Ability")).Int("Avatar") == avatar)
                        ?? throw new GameError("no ability " + avatar);
                var cur = _t.Row("abilities", h.Int("Ability"));
                var next = _t.Next("abilities", cur) ?? throw new GameError("max level");
                var price = cur.Int("Level") / 2 + 1;
                if (u.Int("Talents") < price)
                    throw new GameError("not enough talents");
                p.Inc(u, "Talents", -price);
                h["Ability"] = next.Int("ID");
            }
            return Out("Unit", u);
        }

        /// <summary>Slot 1 main hand, 2 off hand, 3 cloth; item 0 takes the slot off. An item worn elsewhere moves.</summary>
        private JsonNode Wear(Player p, string[] a)
        {
            var u = p.Unit(Int(a[1]));
            var slot = a[2] switch { "1" => "MainHand", "2" => "OffHand", "3" => "Cloth", _ => throw new GameError("no slot " + a[2]) };
            var id = Int(a[0]);
            if (id > 0)
            {
                var e = p.List("Inventory").ById(id) ?? throw new GameError("no item " + id);
                var m = _t.Row("equip", e.Int("Equip"));
                if (m.Str("Type") != (slot == "Cloth" ? "Armor" : slot))
                    throw new GameError("item does not fit the slot");
                if (m.Int("MinUnitLevel") > p.UnitModel(u).Int("Level"))
                    throw new GameError("unit level too low");
                foreach (var other in p.List("Units").Where(x => x.Int(slot) == id))
                    other[slot] = 0;
            }
            u[slot] = id;
            return Out("Unit", u);
        }

        private JsonNode SellEquip(Player p, string[] a)
        {
            var id = Int(a[0]);
            var e = p.List("Inventory").ById(id) ?? throw new GameError("no item " + id);
            foreach (var u in p.List("Units"))
            {
                foreach (var slot in new[] { "MainHand", "OffHand", "Cloth" }.Where(s => u.Int(s) == id))
                    u[slot] = 0;
            }
            p.List("Inventory").Remove(e);
            p.Add("Gold", _t.Row("equip", e.Int("Equip")).Int("SellPrice"));
            return Out("UserRes", p.Res);
        }

        /// <summary>The first positive cost in the order wood, stone, gold, real, as ShopWindow checks it.</summary>
        private JsonNode BuyEquip(Player p, string[] a)
        {
            var m = _t.Row("equip", Int(a[0]));
            var kind = new[] { "Wood", "Stone", "Gold", "Real" }.FirstOrDefault(k => m.Int(k + "Cost") > 0) ?? throw new GameError("not for sale");
            var worn = p.List("Units").SelectMany(u => new[] { u.Int("MainHand"), u.Int("OffHand"), u.Int("Cloth") }).ToHashSet();
            if (p.List("Inventory").Count(x => !worn.Contains(x.Int("ID"))) >= p.Res.Int("Inventory"))
                throw new GameError("inventory full");
            p.Spend(kind, m.Int(kind + "Cost"));
            return Out("UserEquip", p.AddEquip(m.Int("ID")), "UserRes", p.Res);
        }

        /// <summary>CmdEnlargeInventory's price: InventoryUpgradeCost doubled for every enlargement already bought.</summary>
        private JsonNode Enlarge(Player p, string[] a)
        {
            var step = (int)_t.Const("InventoryEnlargeCount");
            var size = p.Res.Int("Inventory");
            if (size + step > _t.Const("InventoryMaxCapacity"))
                throw new GameError("inventory at its largest");
            p.Spend("Real", (int)_t.Const("InventoryUpgradeCost") << ((size - (int)_t.Const("InventoryStartCapacity")) / step));
            p.Inc(p.Res, "Inventory", step);
            return Out("UserRes", p.Res);
        }

        #endregion

        #region Ships, crew, armory

        private JsonNode BuyShip(Player p, string[] a)
        {
            var m = _t.Row("ships", Int(a[0]));
            if (p.List("Ships").Count >= new[] { "ShipPlace1", "ShipPlace2", "ShipPlace3" }.Count(x => p.Level(x) > 0))
                throw new GameError("no free berth");
            Pay(p, a[1], m, "RealCost", "GoldCost");
            var ship = new JsonObject
            {
                ["ID"] = p.NewId("Ships"), ["Ship"] = m.Int("ID"), ["Name"] = Int(a[2]), ["Level"] = 1, ["Exp"] = 0, ["Talents"] = 0, ["Capacity"] = 0,
                ["Support"] = 0, ["RepairBonus"] = 0, ["Hold"] = 0, ["Timer"] = 0,
                ["SkinAvatar"] = _t.Rows("shipsskins").ById(m.Int("ID"))?.Int("Avatar") ?? m.Int("ID")
            };
            p.List("Ships").Add(ship);
            return Out("UserShip", ship, "UserRes", p.Res);
        }

        /// <summary>A ship sells for half its gold price; the last ship is kept.</summary>
        private JsonNode SellShip(Player p, string[] a)
        {
            var ship = p.Ship(Int(a[0]));
            if (p.List("Ships").Count < 2)
                throw new GameError("the last ship cannot be sold");
            p.List("Crew").RemoveAll(c => c.Int("UserShip") == ship.Int("ID"));
            p.List("Ships").Remove(ship);
            p.Add("Gold", _t.Row("ships", ship.Int("Ship")).Int("GoldCost") / 2);
            return Out("UserRes", p.Res);
        }

        /// <summary>The price of ShipItem.</summary>
        private JsonNode Repair(Player p, string[] a)
        {
            var ship = p.Ship(Int(a[0]));
            if (ship.Int("Timer") > _now)
            {
                var e = _t.ShipExp(ship.Int("Ship"), ship.Int("Level"));
                p.Spend("Real", Rush(ship.Int("Timer"), e.Int("RepairCost"), e.Int("RepairTime")));
            }
            ship["Timer"] = 0;
            return Out("UserRes", p.Res);
        }

        private JsonNode UseBox(Player p, string[] a)
        {
            var size = a[0] == "small" ? "Small" : a[0] == "medium" ? "Medium" : "Big";
            var ship = p.Ship(Int(a[1]));
            var tools = p.Data["UserTools"];
            if (tools.Int(size + "Count") <= 0)
                throw new GameError("no box");
            p.Inc(tools, size + "Count", -1);
            p.GiveShipExp(ship, (int)_t.Const("Tools" + size + "Exp"));
            return Out("UserShip", ship, "UserTools", tools);
        }

        /// <summary>Codes 1 capacity, 2 support, 3 repair bonus, else hold; each costs 2 + level/2 talents, up to the model's Max.</summary>
        private JsonNode ShipTalents(Player p, string[] a)
        {
            var ship = p.Ship(Int(a[0]));
            var m = _t.Row("ships", ship.Int("Ship"));
            foreach (var code in a[1].Split(':').Select(Int))
            {
                var key = code switch { 1 => "Capacity", 2 => "Support", 3 => "RepairBonus", _ => "Hold" };
                var cost = 2 + ship.Int(key) / 2;
                if (ship.Int(key) >= m.Int(key == "RepairBonus" ? "MaxRepair" : "Max" + key))
                    throw new GameError("max level");
                if (ship.Int("Talents") < cost)
                    throw new GameError("not enough talents");
                p.Inc(ship, "Talents", -cost);
                p.Inc(ship, key);
            }
            return Out("UserShip", ship, "UserRes", p.Res);
        }

        /// <summary>Gives back 3 talents a level and sends the soldiers and supports of that ship to the reserve.</summary>
        private JsonNode ShipReset(Player p, string[] a)
        {
            var ship = p.Ship(Int(a[0]));
            var level = ship.Int("Level");
            PayReset(p, level);
            ship["Talents"] = 3 * (level - 1);
            foreach (var k in new[] { "Capacity", "Support", "RepairBonus", "Hold" })
                ship[k] = 0;
            p.List("Crew").RemoveAll(c => c.Int("UserShip") == ship.Int("ID") && (c.Str("Type") == "Support" || !p.IsHero(c.Int("CrewID"))));
            return Out("UserRes", p.Res);
        }

        /// <summary>A hero becomes the captain (replacing the ship's captain); a soldier needs a free place.</summary>
        private JsonNode CrewUnit(Player p, string[] a)
        {
            var id = Int(a[0]);
            var ship = p.Ship(Int(a[1]));
            p.Unit(id);
            var hero = p.IsHero(id);
            var crew = p.List("Crew");
            bool OnShip(JsonNode c) => c.Int("UserShip") == ship.Int("ID") && c.Str("Type") == "Unit";
            crew.RemoveAll(c => c.Str("Type") == "Unit" && c.Int("CrewID") == id || hero && OnShip(c) && p.IsHero(c.Int("CrewID")));
            if (!hero && crew.Count(c => OnShip(c) && !p.IsHero(c.Int("CrewID"))) >= _t.Row("ships", ship.Int("Ship")).Int("Capacity") + ship.Int("Capacity"))
                throw new GameError("ship is full");
            crew.Add(new JsonObject { ["UserShip"] = ship.Int("ID"), ["CrewID"] = id, ["Type"] = "Unit", ["Position"] = -1 });
            return null;
        }

        private JsonNode CrewSupport(Player p, string[] a)
        {
            var id = Int(a[0]);
            var ship = p.Ship(Int(a[1]));
            p.Support(id);
            var crew = p.List("Crew");
            crew.RemoveAll(c => c.Str("Type") == "Support" && c.Int("CrewID") == id && c.Int("UserShip") == ship.Int("ID"));
            if (crew.Count(c => c.Str("Type") == "Support" && c.Int("UserShip") == ship.Int("ID")) >= _t.Row("ships", ship.Int("Ship")).Int("Support") + ship.Int("Support"))
                throw new GameError("no free support place");
            crew.Add(new JsonObject { ["UserShip"] = ship.Int("ID"), ["CrewID"] = id, ["Type"] = "Support", ["Position"] = -1 });
            return null;
        }

        /// <summary>armory/buy takes the support's model id and fills it to Capacity, paying per missing charge.</summary>
        private JsonNode Recharge(Player p, string[] a)
        {
            var s = p.List("Support").ById(Int(a[0]), "Support") ?? throw new GameError("no support " + a[0]);
            var m = _t.Row("support", s.Int("Support"));
            var diff = m.Int("Capacity") - s.Int("Count");
            if (a[1] == "2")
                p.Spend("Real", diff * m.Int("RealCost"));
            else
                p.Spend(diff * m.Int("WoodCost"), diff * m.Int("StoneCost"), diff * m.Int("GoldCost"), 0);
            s["Count"] = m.Int("Capacity");
            return Out("Support", s, "UserRes", p.Res);
        }

        /// <summary>CmdUpgradeSupport's price: the largest unit cost (or RealCost) times Capacity times the coefficient.</summary>
        private JsonNode UpgradeSupport(Player p, string[] a)
        {
            var s = p.Support(Int(a[0]));
            var next = _t.Next("support", _t.Row("support", s.Int("Support"))) ?? throw new GameError("max level");
            if (p.Level("Armory") < next.Int("RestrictionValue"))
                throw new GameError("armory level too low");
            if (a[1] == "2")
                p.Spend("Real", (int)Math.Round(next.Int("RealCost") * next.Int("Capacity") * (float)_t.Const("SupportUpgradeRealCoef", 1)));
            else
            {
                var price = (int)Math.Round(Res3.Max(k => next.Int(k + "Cost")) * next.Int("Capacity") * (float)_t.Const("SupportUpgradeResourcesCoef", 1));
                p.Spend(Res3.FirstOrDefault(k => next.Int(k + "Cost") > 0) ?? "Gold", price);
            }
            s["Support"] = next.Int("ID");
            return Out("Support", s, "UserRes", p.Res);
        }

        #endregion

        #region Battles

        /// <summary>adventure/start/{adventure}/{userShip}/{stars as a number}: the enemies are that tier's crew.</summary>
        private JsonNode StartAdventure(Player p, string[] a)
        {
            var adventure = _t.Row("adventures", Int(a[0]));
            var ship = p.Ship(Int(a[1]));
            if (ship.Int("Timer") > _now)
                throw new GameError("ship under repair");
            p.Data.Remove("Battle");
            var battle = Battle(p, "adventure");
            battle["Ship"] = ship.Int("ID");
            SetTier(battle, adventure.Int("ID"), Stars[Math.Clamp(Int(a[2]), 1, 4)]);
            if (battle.Arr("Enemies").Count == 0)
                throw new GameError("no such tier");
            return null;
        }

        /// <summary>The battle in play; one the client began without a start (the first ship, enemies still unknown) is opened here.</summary>
        private static JsonNode Battle(Player p, string mode)
        {
            return p.Data["Battle"] ??= new JsonObject
            {
                ["Mode"] = mode, ["Ship"] = p.List("Ships")[0].Int("ID"), ["Enemies"] = new JsonArray(), ["Killed"] = new JsonArray(), ["Fallen"] = new JsonArray()
            };
        }

        private void SetTier(JsonNode battle, int adventure, string stars)
        {
            battle["Adventure"] = adventure;
            battle["Stars"] = stars;
            battle["Enemies"] = new JsonArray(_t.Rows("adventurescrew").Where(x => x.Int("Adventure") == adventure && x.Str("Stars") == stars && x.Str("Type") == "Unit")
                .Select(x => new JsonObject { ["ID"] = x.Int("ID"), ["Unit"] = x.Int("CrewID") }).ToArray());
        }

        /// <summary>
        /// {mode}/kill/own|enemy/{crewId}: an own unit falls (a hero revives after ResTimer); an enemy
        /// counts for objectives. In an adventure begun without a start the first enemy tells the tier.
        /// </summary>
        private JsonNode Kill(Player p, string[] a)
        {
            var battle = Battle(p, a[0]);
            var id = Int(a[2]);
            if (a[1] == "own")
            {
                var u = p.Unit(id);
                var m = p.UnitModel(u);
                u["Cadaver"] = true;
                u["ResTimer"] = m.Int("ResTimer") > 0 ? _now + m.Int("ResTimer") : 0;
                battle.Arr("Fallen").Add(id);
                return null;
            }
            if (battle.Arr("Enemies").Count == 0 && a[0] == "adventure")
            {
                var row = _t.Rows("adventurescrew").ById(id) ?? throw new GameError("no enemy " + id);
                SetTier(battle, row.Int("Adventure"), row.Str("Stars"));
            }
            var enemy = battle.Arr("Enemies").ById(id) ?? throw new GameError("no enemy " + id);
            if (battle.Arr("Killed").Any(x => (int)x == id))
                return null;
            battle.Arr("Killed").Add(id);
            p.Count("Kills");
            var avatar = _t.Row("units", enemy.Int("Unit")).Int("Avatar");
            foreach (var o in p.List("Objectives").Where(x => x.Str("Type") == "Kill" && (x.Int("Avatar") == 0 || x.Int("Avatar") == avatar) && x.Int("Current") < x.Int("Value")))
                p.Inc(o, "Current");
            return null;
        }

        /// <summary>
        /// The battle is won when every enemy was reported killed. A win pays the tier's rewards (or
        /// the opponent's), a lost battle sends the ship for repair. The crew that was alive when it began gets the experience.
        /// </summary>
        private JsonNode Finish(Player p, string[] a)
        {
            var battle = Battle(p, a[0]);
            var win = battle.Arr("Enemies").Count > 0 && battle.Arr("Enemies").All(e => battle.Arr("Killed").Any(k => (int)k == e.Int("ID")));
            var ship = p.Ship(battle.Int("Ship"));
            var prog = p.Progress;
            var exp = 0;
            JsonNode won = null;
            if (battle.Str("Mode") == "pvpa")
            {
                var r = p.Data["Pvp"]?["Reward"];
                var div = _t.Row("divisions", prog.Int("Division"));
                var before = prog.Int("Rating");
                p.Inc(p.Stats, "PvpaAttacks");
                if (win && r != null)
                {
                    foreach (var k in Res3)
                        p.Add(k, r.Int(k) + r.Int(k) * div.Int("Bonus" + k) / 100);
                    exp = r.Int("Exp");
                    p.Inc(prog, "Rating", r.Int("WinRating"));
                    p.Inc(p.Stats, "PvpaWins");
                }
                else if (r != null)
                    prog["Rating"] = Math.Max(0, prog.Int("Rating") - r.Int("LoseRating"));
                prog["Division"] = _t.Rows("divisions").FirstOrDefault(d => d.Int("PointsMin") <= prog.Int("Rating") && prog.Int("Rating") <= d.Int("PointsMax"))?.Int("ID") ?? prog.Int("Division");
                p.Data["RatingChange"] = prog.Int("Rating") - before;
            }
            else if (win)
            {
                var id = battle.Int("Adventure");
                var stars = battle.Str("Stars");
                foreach (var r in _t.Rows("adventuresreward").Where(x => x.Int("Adventure") == id && x.Str("Stars") == stars))
                {
                    if (r.Str("Type") == "Exp")
                        exp += r.Int("Value");
                    else
                        p.Add(r.Str("Type"), r.Int("Value"));
                }
                var adv = _t.Row("adventures", id);
                // The map opens the tier after the record and a win's repeat plays Second (a boss's Fourth) again,
                // so the record stays one below it.
                stars = Stars[Math.Min(Array.IndexOf(Stars, stars), adv.Str("Type") == "Boss" ? 3 : 1)];
                won = p.List("Adventures").ById(id, "Adventure");
                if (won == null)
                    p.List("Adventures").Add(won = new JsonObject { ["Adventure"] = id, ["Stars"] = stars });
                else if (Array.IndexOf(Stars, stars) > Array.IndexOf(Stars, won.Str("Stars")))
                    won["Stars"] = stars;
                if (adv.Int("Act") == prog.Int("Act") && adv.Int("Island") == prog.Int("Island"))
                {
                    var sameAct = _t.Rows("adventures").Any(x => x.Int("Act") == prog.Int("Act") && x.Int("Island") == prog.Int("Island") + 1);
                    if (!sameAct && _t.Rows("adventures").Any(x => x.Int("Act") == prog.Int("Act") + 1))
                    {
                        p.Inc(prog, "Act");
                        prog["Island"] = 1;
                    }
                    else
                        p.Inc(prog, "Island");
                }
                // As ResultScreen does: the first daily slot with this adventure rests for 15 hours.
                var daily = p.Data["Daily"];
                var slot = Enumerable.Range(1, 3).FirstOrDefault(i => daily.Int("Ad" + i) == id);
                if (slot > 0)
                {
                    daily["Ad" + slot] = 0;
                    daily["AdTimer" + slot] = _now + 54000;
                }
            }
            else
                p.Inc(p.Stats, "AdvLose");

            if (win)
                p.Count("Wins");
            else
                ship["Timer"] = _now + _t.ShipExp(ship.Int("Ship"), ship.Int("Level")).Int("RepairTime");
            var crew = p.List("Crew").Where(c => c.Str("Type") == "Unit" && c.Int("UserShip") == ship.Int("ID")).Select(c => p.Unit(c.Int("CrewID"))).ToList();
            foreach (var u in crew.Where(u => !u.Bool("Cadaver") || battle.Arr("Fallen").Any(f => (int)f == u.Int("ID"))))
                p.GiveExp(u, exp);
            p.Inc(p.User, "Experience", exp);
            p.Data.Remove("Battle");
            p.Data.Remove("Pvp");
            return Out("UserRes", p.Res, "Inventory", p.List("Inventory"), "ShipCrew", new JsonArray(crew.Select(u => u.DeepClone()).ToArray()),
                "User", Out("Experience", p.User.Int("Experience")), "UserShip", ship, won != null ? "UserAdventure" : null, won,
                "UserProgress", prog, "Exp", exp, "ExpFull", exp.ToString());
        }

        /// <summary>
        /// The next opponent of data/pvp.json (skipping gives the one after). The stakes follow the
        /// ratings; the loot is a fifth of the opponent's stores; the experience is what its crew is worth.
        /// </summary>
        private JsonNode Search(Player p, string[] a)
        {
            // A search while an offered opponent is still unfought is a skip, paid at the price shown with it.
            var price = (int)_t.Const("PvpSearchPrice");
            if (p.Data["Pvp"] != null)
                p.Spend("Gold", price);
            var next = p.Data.Int("PvpNext");
            p.Data["PvpNext"] = next + 1;
            var o = _opponents[next % _opponents.Count];
            var crew = o.Arr("Crew");
            var answer = Out("ID", o.Str("ID"), "Name", o.Str("Name"), "Division", o.Int("Division"), "Ship", o.Int("Ship"), "ShipLevel", o.Int("ShipLevel"),
                "ShipSkin", o.Int("ShipSkin"), "UserRes", p.Res,
                "Reward", Out("WinRating", Math.Clamp(15 + (o.Int("Rating") - p.Progress.Int("Rating")) / 20, 5, 30), "LoseRating", 10,
                    "Exp", crew.Sum(c => _t.Row("units", c.Int("UnitID")).Int("ExpReward")), "Wood", o.Int("Wood") / 5, "Stone", o.Int("Stone") / 5, "Gold", o.Int("Gold") / 5),
                "Crew", crew, "Support", o["Support"], "NextPrice", price.ToString());
            p.Data["Pvp"] = answer.DeepClone();
            p.Data["PvpShip"] = Int(a[0]);
            return answer;
        }

        /// <summary>
        /// user/objectives/reward|reset/{place}: a done objective pays its reward and its tier in points; a reset is
        /// allowed once ObjectivesReset has passed and sets the next one a day on. The first objective of the static
        /// table the player does not hold takes the place.
        /// </summary>
        private JsonNode Objective(Player p, int place, bool reward)
        {
            var list = p.List("Objectives");
            var o = place >= 0 && place < list.Count ? list[place] : throw new GameError("no objective " + place);
            var type = o.Str("RewardType");
            var got = new JsonArray();
            if (reward)
            {
                if (o.Int("Current") < o.Int("Value"))
                    throw new GameError("objective not done");
                p.Add(type, o.Int("RewardValue"));
                if (type == "Equip")
                    got.Add(p.List("Inventory").Last().DeepClone());
                p.Inc(p.Progress, "ObjectivesPoints", Array.IndexOf(Stars, o.Str("Stars")));
            }
            else if (p.Progress.Int("ObjectivesReset") > _now)
                throw new GameError("no reset yet");
            else
                p.Progress["ObjectivesReset"] = _now + 86400;
            string Key(JsonNode x) => x.Str("Type") + x.Int("Avatar") + x.Str("Stars");
            var next = _t.Rows("objectives").FirstOrDefault(r => list.All(x => Key(x) != Key(r))) ?? o;
            list[place] = next.DeepClone();
            list[place]["Current"] = 0;
            return Out("Objectives", list, "UserRes", p.Res, "UserProgress", p.Progress, "Inventory", got);
        }

        private JsonNode Rating(Player p, string[] a)
        {
            var exp = p.User.Int("Experience");
            var me = Out("Name", p.User.Str("Name"), "Wins", p.Stats.Int("PvpaWins"), "Rating", p.Progress.Int("Rating"), "Division", p.Progress.Int("Division"),
                "Level", _t.Rows("experience").Where(x => x.Int("Exp") <= exp).Select(x => x.Int("Level")).DefaultIfEmpty(1).Max());
            var rows = _opponents.Select(o => Out("Name", o.Str("Name"), "Wins", o.Int("Wins"), "Rating", o.Int("Rating"), "Division", o.Int("Division"), "Level", o.Int("Level")))
                .Append(me).OrderByDescending(x => x.Int("Rating")).ToList();
            foreach (var r in rows)
            {
                // The opponents play no battles here; the player's row shows what its last PvP battle made.
                r["Change"] = r == me ? p.Data.Int("RatingChange") : 0;
                r["Clan"] = string.Empty;
                r["Siege"] = 0;
            }
            return Out("Rating", new JsonArray(new JsonArray(rows.ToArray<JsonNode>())));
        }

        #endregion
    }
}
