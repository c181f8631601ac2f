/*
 * Turns JSON text into a JSONNode tree. Parse starts at index 0 and passes one cursor by ref
 * through ParseValue, ParseString, SkipSpace and More, each moving it past what it consumed.
 * Objects become JSONClass, arrays JSONArray, strings and other scalars JSONData, and a JSON null
 * a null child. Every malformed case throws, including running past the end of the text, and
 * Parse's catch turns each exception into its result.
 */
using System;
using System.Globalization;
using System.Text;

namespace utils
{
    /// <summary>
    /// A small recursive-descent JSON parser. Parse gives null for text that is not JSON.
    /// </summary>
    public static class JSON
    {
        public static JSONNode Parse(string text)
        {
            var i = 0;
            try
            {
                var node = ParseValue(text, ref i);
                SkipSpace(text, ref i);
                // Text left after the first value fails the whole parse: "1 2" stops with the
                // cursor at 2 of 3 and gives null.
                return i == text.Length ? node : null;
            }
            catch (Exception)
            {
                return null;
            }
        }

        private static void SkipSpace(string s, ref int i)
        {
            while (i < s.Length && char.IsWhiteSpace(s[i]))
                i++;
        }

        // After an item: true on a comma, false on the closing bracket.
        private static bool More(string s, ref int i, char close)
        {
            SkipSpace(s, ref i);
            // Reading past the end throws IndexOutOfRangeException, so an unclosed object or array
            // ends in Parse's catch.
            var c = s[i++];
            if (c == ',')
                return true;
            if (c == close)
                return false;
            throw new FormatException();
        }

        private static JSONNode ParseValue(string s, ref int i)
        {
            SkipSpace(s, ref i);
            switch (s[i])
            {
                case '{':
                    var obj = new JSONClass();
                    i++;
                    SkipSpace(s, ref i);
                    // The empty case is handled first because the do-while below always demands a
                    // key.
                    if (s[i] == '}')
                    {
                        i++;
                        return obj;
                    }
                    do
                    {
                        SkipSpace(s, ref i);
                        // Keys must be quoted strings; ParseString throws on anything else.
                        var key = ParseString(s, ref i);
                        SkipSpace(s, ref i);
                        if (s[i++] != ':')
                            throw new FormatException();
                        // A repeated key keeps the last value, since JSONClass.Add overwrites.
                        obj.Add(key, ParseValue(s, ref i));
                    } while (More(s, ref i, '}'));
                    return obj;
                case '[':
                    var arr = new JSONArray();
                    i++;
                    SkipSpace(s, ref i);
                    if (s[i] == ']')
                    {
                        i++;
                        return arr;
                    }
                    do
                    {
                        arr.Add(ParseValue(s, ref i));
                    } while (More(s, ref i, ']'));
                    return arr;
                case '"':
                    return new JSONData(ParseString(s, ref i), true);
            }
            var start = i;
            // A bare token takes letters, digits, signs and dots, so "-1.5e3" is read whole; a
            // stray comma gives an empty token, which fails below.
            while (i < s.Length && (char.IsLetterOrDigit(s[i]) || s[i] == '-' || s[i] == '+' || s[i] == '.'))
                i++;
            var token = s.Substring(start, i - start);
            double d;
            if (token == "null")
                return null;
            if (token == "true" || token == "false" || double.TryParse(token, NumberStyles.Float, CultureInfo.InvariantCulture, out d))
                return new JSONData(token, false);
            throw new FormatException();
        }

        private static string ParseString(string s, ref int i)
        {
            if (s[i++] != '"')
                throw new FormatException();
            var sb = new StringBuilder();
            char c;
            while ((c = s[i++]) != '"')
            {
                if (c == '\\')
                {
                    c = s[i++];
                    // Escapes not listed here, such as \" \\ and \/, keep the escaped character
                    // itself.
                    switch (c)
                    {
                        case 'b': c = '\b'; break;
                        case 'f': c = '\f'; break;
                        case 'n': c = '\n'; break;
                        case 'r': c = '\r'; break;
                        case 't': c = '\t'; break;
                        case 'u':
                            c = (char)int.Parse(s.Substring(i, 4), NumberStyles.HexNumber);
                            i += 4;
                            break;
                    }
                }
                sb.Append(c);
            }
            return sb.ToString();
        }
    }
}
