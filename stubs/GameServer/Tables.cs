// Stand-in server: the static tables read from data/static, served as they are and used to price commands.
using System.Text.Json.Nodes;

namespace GameServer
{
    sealed class Tables
    {
        private readonly Dictionary<string, JsonNode> _files = new Dictionary<string, JsonNode>();

        public Tables(string dir)
        {
            foreach (var f in Directory.GetFiles(Path.Combine(dir, "static"), "*.json"))
                _files[Path.GetFileNameWithoutExtension(f)] = JsonNode.Parse(File.ReadAllText(f));
        }

        /// <summary>The reply of static/{name}, or null for an unknown table.</summary>
        public JsonNode Reply(string name)
        {
            return _files.GetValueOrDefault(name);
        }

        /// <summary>The rows of a table, also when the reply wraps them in an object.</summary>
        public JsonArray Rows(string name)
        {
            var f = _files[name];
            return f as JsonArray ?? f.AsObject().First().Value.AsArray();
        }

        public JsonNode Row(string table, int id)
        {
            return Rows(table).ById(id) ?? throw new GameError("no " + table + " row " + id);
        }

        public JsonNode Building(string type, int level)
        {
            return Rows("buildings").FirstOrDefault(x => x.Str("Type") == type && x.Int("Level") == level);
        }

        /// <summary>The next level of a unit, ability or support: the same Avatar one Level up.</summary>
        public JsonNode Next(string table, JsonNode row)
        {
            return Rows(table).FirstOrDefault(x => x.Int("Avatar") == row.Int("Avatar") && x.Int("Level") == row.Int("Level") + 1);
        }

        public JsonNode ShipExp(int ship, int level)
        {
            return Rows("shipsexp").FirstOrDefault(x => x.Int("ID") == ship && x.Int("Level") == level);
        }

        public double Const(string name, double def = 0)
        {
            var c = _files["constants"];
            return c[name] != null ? c.Num(name) : def;
        }
    }
}
