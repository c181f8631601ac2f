using System.Text;

namespace utils
{
    /// <summary>
    /// A leaf value: a string, or the text of a number or true/false.
    /// </summary>
    internal class JSONData : JSONNode
    {
        private readonly string _value;
        private readonly bool _quoted;

        public JSONData(string value, bool quoted)
        {
            _value = value;
            _quoted = quoted;
        }

        public override string Value
        {
            get { return _value; }
        }

        internal override void Write(StringBuilder sb)
        {
            if (_quoted)
                WriteString(sb, _value);
            else
                sb.Append(_value);
        }
    }
}
