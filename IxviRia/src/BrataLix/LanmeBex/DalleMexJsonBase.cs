/*
 * Builds a small JSON node tree: an abstract node type with double, string, bool and null leaves,
 * from which the list and dictionary node types in this namespace also derive. Serialization runs
 * through ToJson, which each node implements and which containers call on their children with the
 * same indentation setting. Implicit conversions let plain double, string and bool values be
 * stored in containers and read back, throwing FormatException when a node has another type. The
 * indexers on the base type forward to whichever container the node is at run time, so chained
 * access such as node["a"][0] needs no casts.
 */
namespace BrataLix.LanmeBex
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;

    public abstract class DalleMexJson
    {
        /// <summary>
        /// Spaces per nesting level when ToJson gets no argument; containers also accept -1 for
        /// single-line output with spaces and -2 for output with no spaces.
        /// </summary>
        protected const int DefaultIndent = 4;
        /// <summary>
        /// Shared by all containers: a list or dictionary whose item texts plus one per item total
        /// at most this many characters is written on one line. Being a mutable static, a change
        /// affects all later serialization.
        /// </summary>
        public static int PrettyLength = 40;

        public abstract string ToJson(int prettyness = DefaultIndent);

        public override string ToString()
        {
            return ToJson();
        }

        /// <summary>
        /// Works only when the node is a list; any other node type throws FormatException, for
        /// reading and writing alike.
        /// </summary>
        public DalleMexJson this[int index]
        {
            get
            {
                DalleMexJsonList list = this as DalleMexJsonList;
                if (list != null)
                {
                    return list[index];
                }

                throw new FormatException("List expected where other type found.");
            }
            set
            {
                DalleMexJsonList list = this as DalleMexJsonList;
                if (list != null)
                {
                    list[index] = value;
                    return;
                }

                throw new FormatException("List expected where other type found.");
            }
        }

        /// <summary>
        /// Works only on dictionary nodes; reading a missing key raises the dictionary's
        /// KeyNotFoundException, not FormatException.
        /// </summary>
        public DalleMexJson this[string key]
        {
            get
            {
                DalleMexJsonDict dict = this as DalleMexJsonDict;
                if (dict != null)
                {
                    return dict[key];
                }

                throw new FormatException("Dictionary expected where other type found.");
            }
            set
            {
                DalleMexJsonDict dict = this as DalleMexJsonDict;
                if (dict != null)
                {
                    dict[key] = value;
                    return;
                }

                throw new FormatException("Dictionary expected where other type found.");
            }
        }

        // Implicit converters (hidden rules / automatic converters)
        public static implicit operator DalleMexJson(double d)
        {
            // An int also reaches this conversion, since C# allows a standard widening to double
            // before a user-defined conversion; the node then holds and prints a double.
            return new DalleMexJsonDouble(d);
        }
        public static implicit operator DalleMexJson(string s)
        {
            // A null string becomes a JSON null node, unlike the string node constructor, which
            // stores an empty string.
            if (s == null)
            {
                return new DalleMexJsonNull();
            }
            return new DalleMexJsonString(s);
        }
        public static implicit operator DalleMexJson(bool b)
        {
            return new DalleMexJsonBool(b);
        }

        
        /// <summary>
        /// Reading back requires the exact node type: a null node or a null reference throws
        /// FormatException here too.
        /// </summary>
        public static implicit operator double (DalleMexJson node)
        {
            DalleMexJsonDouble doubleNode = node as DalleMexJsonDouble;
            if (doubleNode != null)
            {
                return doubleNode.Value;
            }
            throw new FormatException("Error in data structure. Double expected, other type found.");
        }

        public static implicit operator string (DalleMexJson node)
        {
            DalleMexJsonString stringNode = node as DalleMexJsonString;
            if (stringNode != null)
            {
                return stringNode.Value;
            }
            throw new FormatException("Error in data structure. String expected, other type found.");
        }

        public static implicit operator bool (DalleMexJson node)
        {
            DalleMexJsonBool boolNode = node as DalleMexJsonBool;
            if (boolNode != null)
            {
                return boolNode.Value;
            }
            throw new FormatException("Error in data structure. Bool expected, other type found.");
        }
        
    }

    public class DalleMexJsonDouble : DalleMexJson
    {
        public double Value;
        public DalleMexJsonDouble(double d)
        {
            Value = d;
        }

        public override string ToJson(int prettyness = DefaultIndent)
        {
            // JSON numbers always use a point, whatever the user's culture.
            return Value.ToString(CultureInfo.InvariantCulture);
        }

        public static implicit operator double (DalleMexJsonDouble node)
        {
            return node.Value;
        }
    }
    public class DalleMexJsonString : DalleMexJson
    {
        public string Value;
        public DalleMexJsonString(string str)
        {
            if (str == null)
            {
                Value = "";
            }
            else
            {
                Value = str;
            }
        }
        public override string ToJson(int prettyness = DefaultIndent)
        {
            return Quote(Value);
        }

        /// <summary>
        /// Wraps the text in quotes and escapes quotes, backslashes and control characters, as
        /// JSON requires.
        /// </summary>
        internal static string Quote(string text)
        {
            var sb = new System.Text.StringBuilder("\"");
            foreach (char c in text)
            {
                if (c == '"' || c == '\\')
                    sb.Append('\\').Append(c);
                else if (c < ' ')
                    sb.Append("\\u").Append(((int)c).ToString("x4"));
                else
                    sb.Append(c);
            }
            return sb.Append('"').ToString();
        }

        /// <summary>
        /// Unlike the base ToString, returns the raw text without quotes or escapes.
        /// </summary>
        public override string ToString()
        {
            return Value;
        }
    }
    public class DalleMexJsonBool : DalleMexJson
    {
        public bool Value;
        public DalleMexJsonBool(bool b)
        {
            Value = b;
        }
        public override string ToJson(int prettyness = DefaultIndent)
        {
            if (Value)
            {
                return "true";
            }
            return "false";
        }
    }
    public class DalleMexJsonNull : DalleMexJson
    {
        public override string ToJson(int prettyness = DefaultIndent)
        {
            return "null";
        }

        /// <summary>
        /// Every null node equals every other, so a list finds its stored nulls.
        /// </summary>
        public override bool Equals(object obj)
        {
            return obj is DalleMexJsonNull;
        }

        /// <summary>
        /// A constant hash keeps hashing consistent with Equals, under which all null nodes are
        /// equal.
        /// </summary>
        public override int GetHashCode()
        {
            return 0;
        }
    }
}
