/*
 * Implements the JSON array node as a wrapper around a private List exposed through IList. The
 * indexer setter, Add and Insert turn a null reference into a JSON null node, and Contains,
 * IndexOf and Remove do the same with their argument, so searching for null finds stored null
 * nodes through their value equality. ToJson writes children recursively and chooses compact,
 * single-line or indented output by the same rules as the dictionary node; ToJsonOld builds
 * bracketed text in one StringBuilder with a marker between items.
 */
namespace BrataLix.LanmeBex
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;

    public class DalleMexJsonList : DalleMexJson, IList<DalleMexJson>
    {
        // No dictionary - no record of positions changes nor deleted positions.
        private readonly List<DalleMexJson> Items = new List<DalleMexJson>();

        public override string ToJson(int prettyness = DefaultIndent)
        {
            if (Count == 0)
            {
                return "[]";
            }

            List<string> outList = new List<string>();
            int shortLength = 0;
            foreach (var item in this)
            {
                // Each child is serialized with the same setting, so a nested list enters this
                // method again one level down.
                var itemJson = item.ToJson(prettyness);
                outList.Add(itemJson);
                shortLength += itemJson.Length;
            }

            if (prettyness == -2)
            {
                return '[' + string.Join(",", outList) + ']';
            }

            // Example: [123.3, "sdfsad"] has item texts of 5 and 8 characters; 13 plus 2 items is
            // 15, within 40, so it prints on one line.
            if (prettyness == -1 || shortLength + Count <= PrettyLength)
            {
                // [123.3, "sdfsad", > 3+4
                return '[' + string.Join(", ", outList) + ']';
            }


            // Reached only for prettyness 0 or above in normal use; other negative values throw
            // ArgumentOutOfRangeException here.
            var indent = new string(' ', prettyness);

            for (int i = 0; i < outList.Count; ++i)
            {
                // Indents the inner lines of nested children by one more level.
                outList[i] = outList[i].Replace("\n", "\n" + indent);
            }

            // Else prettyness is the same or more than 0.
            return '[' + "\n" + indent
                + string.Join(",\n" + indent, outList)
                + ']';
        }

        // Depracated (as of DalleMexJe) ToJson
        public string ToJsonOld(int prettyness = 2)
        {
            if (Count == 0)
            {
                return "[]";
            }
            StringBuilder sb = new StringBuilder();
            // Items are marked by a control character, which JSON text never holds unescaped, so
            // the newlines inside nested children are not taken for item separators.
            foreach (var item in this)
            {
                sb.Append("\u001e" + item.ToJson(prettyness));
            }
            // The leading mark of the first item becomes the opening bracket. Count is not zero
            // here, so sb is not empty.
            sb[0] = '[';
            if (prettyness == -2)
            {
                sb.Replace("\u001e", ",");
            }
            else if (prettyness == -1 || sb.Length + Count <= PrettyLength)
            {
                // sb.Length already holds one character per item (the bracket plus the markers),
                // so items weigh one character more here than in ToJson's test.
                sb.Replace("\u001e", ", ");
            }
            else
            {
                // Items go on their own lines indented by prettyness spaces, e.g. items 1 and 2
                // with prettyness 2 give "[\n  1,\n  2\n]"; newlines inside nested children keep
                // their own indentation.
                sb.Replace("\u001e", ",\n" + new string(' ', prettyness));
                sb.Insert(1, '\n' + new string(' ', prettyness));
                sb.Append('\n');
            }

            sb.Append(']');
            return sb.ToString();
        }


        // DalleMexJsonList list
        //------------------
        public DalleMexJson this[int index]
        {
            get => Items[index];
            set
            {
                if (value == null)
                {
                    value = new DalleMexJsonNull();
                }
                Items[index] = value;
            }
        }

        public void Add(DalleMexJson item)
        {
            if (item == null)
            {
                item = new DalleMexJsonNull();
            }
            Items.Add(item);
        }

        /// <summary>
        /// A null argument is turned into a new JSON null node, which equals the stored nulls.
        /// </summary>
        public bool Contains(DalleMexJson item)
        {
            if (item == null)
            {
                item = new DalleMexJsonNull();
            }
            return Items.Contains(item);
        }

        public void CopyTo(DalleMexJson[] array, int arrayIndex)
        {
            for (int i = 0; i < array.Length; ++i)
            {
                // Null destination slots are filled before the copy, which then overwrites the
                // range from arrayIndex on.
                if (array[i] == null)
                {
                    array[i] = new DalleMexJsonNull();
                }
            }
            Items.CopyTo(array, arrayIndex);
        }

        public int IndexOf(DalleMexJson item)
        {
            if (item == null)
            {
                item = new DalleMexJsonNull();
            }
            // Other node types compare by reference, so searching with a freshly converted value
            // such as 3.0 returns -1 even when an equal number is stored.
            return Items.IndexOf(item);
        }

        public void Insert(int index, DalleMexJson item)
        {
            if (item == null)
            {
                item = new DalleMexJsonNull();
            }
            Items.Insert(index, item);
        }

        public bool Remove(DalleMexJson item)
        {
            if (item == null)
            {
                item = new DalleMexJsonNull();
            }
            // Removes only the first match; for null that is the first stored null node.
            return Items.Remove(item);
        }
        public int Count => Items.Count;

        public bool IsReadOnly => ((IList)Items).IsReadOnly;
        public void Clear()
        {
            Items.Clear();
        }

        public IEnumerator<DalleMexJson> GetEnumerator()
        {
            return Items.GetEnumerator();
        }
        public void RemoveAt(int index)
        {
            Items.RemoveAt(index);
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return Items.GetEnumerator();
        }
    }
}
