/*
 * Base of the parsed tree: its virtual members act as an empty leaf, with no children, an empty
 * Value and Count 0, and JSONClass, JSONArray and JSONData override what they hold. The typed Get
 * helpers find a child through the string indexer and convert its Value text, falling back to
 * their default when that text does not parse as well. ToString walks the tree through the
 * abstract Write and the static Write and WriteString helpers to produce compact JSON.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace utils
{
    /// <summary>
    /// A parsed JSON value. A missing key or index gives null, and the Get helpers then return
    /// their default. Numbers may arrive as JSON numbers or as strings.
    /// </summary>
    public abstract class JSONNode
    {
        public virtual JSONNode this[string key]
        {
            get { return null; }
        }

        public virtual JSONNode this[int index]
        {
            get { return null; }
        }

        public virtual string Value
        {
            get { return string.Empty; }
        }

        public virtual int Count
        {
            get { return 0; }
        }

        public virtual IEnumerable<JSONNode> Childs
        {
            get { yield break; }
        }

        public virtual IEnumerable<KeyValuePair<string, JSONNode>> PairChilds
        {
            get { yield break; }
        }

        public int AsInt
        {
            // The cast truncates toward zero: "2.9" gives 2, "-2.9" gives -2; text that is not a
            // number gives 0.
            get { return (int)ToNumber(0); }
        }

        public float AsFloat
        {
            get { return (float)ToNumber(0); }
        }

        public JSONArray AsArray
        {
            get { return this as JSONArray; }
        }

        /// <summary>
        /// On a leaf node both Add overloads do nothing.
        /// </summary>
        public virtual void Add(JSONNode item)
        {
        }

        public virtual void Add(string key, JSONNode item)
        {
        }

        public int GetInt(string key, int def = 0)
        {
            // A quoted "5" gives 5, since Value holds the unquoted text; "12.7" gives 12.
            return (int)GetNumber(key, def);
        }

        public long GetLong(string key, long def = 0)
        {
            return (long)GetNumber(key, def);
        }

        public float GetFloat(string key, float def)
        {
            return (float)GetNumber(key, def);
        }

        public bool GetBool(string key, bool def)
        {
            var node = this[key];
            bool b;
            // bool.TryParse takes "true" or "false" in any case; other text goes to the number
            // path, where 2 gives true, 0 false, and "yes" the default.
            if (node != null && bool.TryParse(node.Value, out b))
                return b;
            return GetInt(key, def ? 1 : 0) != 0;
        }

        public string GetKey(string key, string def = "")
        {
            var node = this[key];
            return node == null ? def : node.Value;
        }

        public T GetEnum<T>(string key, T def) where T : struct
        {
            T result;
            // Enum.TryParse matches member names case-sensitively and also accepts numeric text,
            // so "3" gives 3 even when no member has that value; a missing key or an unmatched
            // name gives def.
            return System.Enum.TryParse(GetKey(key), out result) ? result : def;
        }

        public JSONArray GetArray(string key)
        {
            // A missing key or a non-array child gives a new empty array, so loops over its Count
            // run zero times.
            return this[key] as JSONArray ?? new JSONArray();
        }

        private double GetNumber(string key, double def)
        {
            var node = this[key];
            return node == null ? def : node.ToNumber(def);
        }

        private double ToNumber(double def)
        {
            double d;
            // Invariant culture with NumberStyles.Float: "1.5e2" gives 150, but "1,5" fails and
            // gives def.
            return double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out d) ? d : def;
        }

        public override string ToString()
        {
            var sb = new StringBuilder();
            Write(sb);
            return sb.ToString();
        }

        internal abstract void Write(StringBuilder sb);

        // A JSON null is kept as a null child.
        internal static void Write(StringBuilder sb, JSONNode node)
        {
            if (node == null)
                sb.Append("null");
            else
                node.Write(sb);
        }

        // Writes a JSON string, with everything outside printable ASCII as \uXXXX.
        internal static void WriteString(StringBuilder sb, string s)
        {
            sb.Append('"');
            foreach (var c in s)
            {
                if (c == '"' || c == '\\')
                    sb.Append('\\').Append(c);
                else if (c < ' ' || c > '~')
                    sb.Append("\\u").Append(((int)c).ToString("x4"));
                else
                    sb.Append(c);
            }
            sb.Append('"');
        }

        public static implicit operator JSONNode(string s)
        {
            return new JSONData(s, true);
        }

        public static implicit operator JSONNode(int i)
        {
            // Written with invariant culture and unquoted, so the value stays a JSON number.
            return new JSONData(i.ToString(CultureInfo.InvariantCulture), false);
        }

        public static implicit operator JSONNode(bool b)
        {
            return new JSONData(b ? "true" : "false", false);
        }

        public static implicit operator string(JSONNode node)
        {
            // A null node gives null; a JSONClass or JSONArray gives the base Value, an empty
            // string.
            return ReferenceEquals(node, null) ? null : node.Value;
        }
    }
}
