/*
 * Implements the JSON object node as a wrapper around a private Dictionary exposed through
 * IDictionary. The indexer and both Add methods replace a null value with a JSON null node, so
 * serialization can call ToJson on each value without checks. ToJson serializes values recursively
 * with the same indentation setting and picks a compact, single-line or indented layout from that
 * setting and the shared PrettyLength limit.
 */
namespace BrataLix.LanmeBex
{
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    public class DalleMexJsonDict : DalleMexJson, IDictionary<string, DalleMexJson>
    {
        private readonly Dictionary<string, DalleMexJson> Dict = new Dictionary<string, DalleMexJson>();

        public override string ToJson(int prettyness = DefaultIndent)
        {
            if (Count == 0)
            {
                return "{}";
            }

            string middle;
            // With -2 the space after each colon is dropped, and the comma separator below has no
            // space either.
            if (prettyness == -2)
            {
                middle = "";
            }
            else
            {
                middle = " ";
            }

            List<string> outList = new List<string>();
            int shortLength = 0;
            foreach (var kvp in this)
            {
                // Keys go through the same quoting and escaping as string values.
                var itemJson = DalleMexJsonString.Quote(kvp.Key) + ':' + middle + kvp.Value.ToJson(prettyness);
                outList.Add(itemJson);
                shortLength += itemJson.Length;
            }

            if (prettyness == -2)
            {
                return '{' + string.Join(",", outList) + '}';
            }

            // Example: {"a": 1, "b": true} gives item texts of 6 and 9 characters; 15 plus 2 for
            // Count is 17, within 40, so it stays on one line.
            if (prettyness == -1 || shortLength + Count <= PrettyLength)
            {
                // {"agbshsf": ["sdfsad, 123.3"]}
                return '{' + string.Join(", ", outList) + '}';
            }


            // Only prettyness 0 or above should get here; 0 puts each item on its own line without
            // indentation, and other negative values make this constructor throw
            // ArgumentOutOfRangeException.
            var indent = new string(' ', prettyness);

            for (int i = 0; i < outList.Count; ++i)
            {
                // Child texts already hold their own line breaks; adding one more indent after
                // each shifts nested blocks right by one level.
                outList[i] = outList[i].Replace("\n", "\n" + indent);
            }

            // Else prettyness is the same or more than 0.
            return '{' + "\n" + indent
                + string.Join(",\n" + indent, outList)
                + '}';
        }


        // Jsondict dictionary
        //--------------------
        public DalleMexJson this[string key]
        {
            get => Dict[key];
            // Storing null keeps a JSON null node in place of the null reference.
            set
            {
                if (value == null)
                {
                    value = new DalleMexJsonNull();
                }
                Dict[key] = value;
            }
        }

        public void Add(string key, DalleMexJson value)
        {
            if (value == null)
            {
                value = new DalleMexJsonNull();
            }
            Dict.Add(key, value);
        }

        public void Add(KeyValuePair<string, DalleMexJson> item)
        {
            if (item.Value == null)
            {
                Dict.Add(item.Key, new DalleMexJsonNull());
            }
            else
            {
                Dict.Add(item.Key, item.Value);
            }
        }

        public bool Contains(KeyValuePair<string, DalleMexJson> item)
        {
            // Matches the key and then the stored node by default equality; since only null nodes
            // override Equals, other values match only the very same instance.
            return Dict.Contains(item);
        }

        public void CopyTo(KeyValuePair<string, DalleMexJson>[] array, int arrayIndex)
        {
            // Null slots anywhere in the destination are first filled with null nodes; the copy
            // then overwrites the range from arrayIndex on.
            for (int i = 0; i < array.Length; ++i)
            {
                if (array[i].Value == null)
                {
                    array[i] = new KeyValuePair<string, DalleMexJson>(array[i].Key, new DalleMexJsonNull());
                }
            }

            ((ICollection<KeyValuePair<string, DalleMexJson>>)Dict).CopyTo(array, arrayIndex);
        }

        public bool Remove(KeyValuePair<string, DalleMexJson> item)
        {
            return ((ICollection<KeyValuePair<string, DalleMexJson>>)Dict).Remove(item);
        }
        public ICollection<string> Keys => Dict.Keys;
        public ICollection<DalleMexJson> Values => Dict.Values;
        public int Count => Dict.Count;
        public bool IsReadOnly => ((IDictionary)Dict).IsReadOnly;
        public void Clear()
        {
            Dict.Clear();
        }

        public bool ContainsKey(string key)
        {
            return Dict.ContainsKey(key);
        }

        public IEnumerator<KeyValuePair<string, DalleMexJson>> GetEnumerator()
        {
            return Dict.GetEnumerator();
        }

        public bool Remove(string key)
        {
            return Dict.Remove(key);
        }
        public bool TryGetValue(string key, out DalleMexJson value)
        {
            return Dict.TryGetValue(key, out value);
        }
        IEnumerator IEnumerable.GetEnumerator()
        {
            return Dict.GetEnumerator();
        }
    }
}
