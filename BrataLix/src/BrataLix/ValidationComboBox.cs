/*
 * Combo box that validates typed text on each change and commits it on focus loss. TextChanged
 * runs the TryParse function, keeps its success, result and message in public fields, and colors
 * the text red with the message as tooltip on failure. LostFocus then hands the parsed value and
 * raw text to the setters. The tooltip setter keeps a backup so the normal tooltip returns once
 * the text is valid again.
 */
using Eto.Drawing;
using Eto.Forms;
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.Linq;

namespace BrataLix
{
    public class ValidationComboBox<T> : ComboBox
    {
        public Action<T> ValueSetter { get; set; }
        public Action<string> TextSetter { get; set; }

        public override string ToolTip
        {
            get
            {
                return base.ToolTip;
            }
            set
            {
                base.ToolTip = value;
                toolTipBackup = value;
            }
        }

        public ParseAndValidate<T> TryParse;
        public bool TryParseSuccess;
        public T TryParseResult;
        public string TryParseMsg = "";

        string oldText = "";
        string toolTipBackup = "";

        public ValidationComboBox()
        {
            // Focus-time snapshot that OnLostFocus compares against.
            GotFocus += (a, b) => oldText = Text;
            TextChanged += OnTextChanged;
            LostFocus += OnLostFocus;
        }

        private void OnLostFocus(object sender, EventArgs e)
        {
            // Setters fire only when the text differs from the value at focus time and parses, so
            // refocusing without edits or leaving invalid text commits nothing.
            if (Text != oldText && TryParseSuccess)
            {
                ValueSetter?.Invoke(TryParseResult);
                TextSetter?.Invoke(Text);
            }
        }

        public void OnTextChanged(object sender, EventArgs e)
        {
            // Without a parse function no coloring happens and the fields keep their last values;
            // if none was ever set, TryParseSuccess stays false and OnLostFocus commits nothing.
            if (TryParse == null)
                return;

            TryParseSuccess = TryParse(Text, out TryParseResult, out TryParseMsg);

            var dataStoreHaveCurrentText = DataStore != null && DataStore.Contains(Text);


            // Text found among the list entries counts as valid for display, such as a placeholder
            // entry, but only TryParseSuccess allows a commit, so picking such an entry turns
            // nothing red yet commits nothing.
            if (TryParseSuccess | dataStoreHaveCurrentText)
            {
                TextColor = Colors.Black;
                base.ToolTip = toolTipBackup;  //restore backup tool tip
            }
            else
            {
                TextColor = Colors.Red;
                base.ToolTip = TryParseMsg;
            }
        }
        
        /// <summary>
        /// Rebuilds the list as the sorted existing entries with the placeholder first; sorting is
        /// by string, so "10" comes before "9". With exactly one real entry, that entry becomes the
        /// text, otherwise the placeholder shows. Example: {"5"} with "varies" gives ["varies","5"]
        /// and text "5", while {"3","5"} gives text "varies".
        /// </summary>
        public void SetVariesOrUniqeValue(string varies)
        {
            var entries = new List<string>();
            
            foreach (var entry in DataStore)
            {
                entries.Add(entry.ToString());
            }

            entries.Sort();

            entries.Insert(0, varies);

            DataStore = entries;

            if (entries.Count == 2)
            {
                Text = entries[1];
                return;
            }

            Text = varies;
        }
    }
}
