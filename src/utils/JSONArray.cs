/*
 * An ordered list node: the parser appends elements through Add, and Write emits them back in the
 * same order, comma separated.
 */
using System.Collections.Generic;
using System.Text;

namespace utils
{
    public class JSONArray : JSONNode
    {
        private readonly List<JSONNode> _list = new List<JSONNode>();

        public override JSONNode this[int index]
        {
            // An index outside 0..Count-1 gives null instead of throwing, the same as a stored
            // JSON null.
            get { return index >= 0 && index < _list.Count ? _list[index] : null; }
        }

        public override int Count
        {
            get { return _list.Count; }
        }

        public override IEnumerable<JSONNode> Childs
        {
            get { return _list; }
        }

        public override void Add(JSONNode item)
        {
            _list.Add(item);
        }

        internal override void Write(StringBuilder sb)
        {
            sb.Append('[');
            for (var i = 0; i < _list.Count; i++)
            {
                if (i > 0)
                    sb.Append(',');
                Write(sb, _list[i]);
            }
            sb.Append(']');
        }
    }
}
