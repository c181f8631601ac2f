/*
 * A JSON object node: keys map to child nodes in a Dictionary, the string indexer looks them up,
 * and Write emits the pairs as an object with escaped keys.
 */
using System.Collections.Generic;
using System.Text;

namespace utils
{
    public class JSONClass : JSONNode
    {
        private readonly Dictionary<string, JSONNode> _dict = new Dictionary<string, JSONNode>();

        public override JSONNode this[string key]
        {
            get
            {
                JSONNode node;
                // An absent key and a key holding JSON null both give null, so the Get helpers
                // fall back to their default in either case.
                return _dict.TryGetValue(key, out node) ? node : null;
            }
        }

        public override int Count
        {
            get { return _dict.Count; }
        }

        public override IEnumerable<JSONNode> Childs
        {
            // Childs gives the values only; PairChilds keeps their keys.
            get { return _dict.Values; }
        }

        public override IEnumerable<KeyValuePair<string, JSONNode>> PairChilds
        {
            get { return _dict; }
        }

        // A key added again replaces the earlier value.
        public override void Add(string key, JSONNode item)
        {
            _dict[key] = item;
        }

        internal override void Write(StringBuilder sb)
        {
            sb.Append('{');
            var first = true;
            // Pairs come out in the Dictionary's enumeration order, which the library does not
            // promise to match insertion order.
            foreach (var pair in _dict)
            {
                if (!first)
                    sb.Append(',');
                first = false;
                WriteString(sb, pair.Key);
                sb.Append(':');
                Write(sb, pair.Value);
            }
            sb.Append('}');
        }
    }
}
