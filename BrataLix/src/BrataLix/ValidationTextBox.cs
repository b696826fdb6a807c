/*
 * Parses its text with a caller-supplied TryParse on every change, turning it red and showing the
 * parse message as tooltip on failure. On losing focus it passes the parsed value and the raw text
 * to ValueSetter and TextSetter, but only if the text changed since gaining focus and parsed.
 */
using Eto.Drawing;
using Eto.Forms;
using System;

namespace BrataLix
{
    public class ValidationTextBox<T> : TextBox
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
        /// <summary>
        /// Starts null, so a valid entry before any ToolTip is set restores a null tooltip.
        /// </summary>
        string toolTipBackup;

        public ValidationTextBox()
        {
            GotFocus += (a,b) => oldText = Text;
            TextChanged += OnTextChanged;
            LostFocus += OnLostFocus;
        }

        private void OnLostFocus(object sender, EventArgs e)
        {
            // Comparing with the text at focus time means typing and then restoring the original
            // text commits nothing.
            if(Text != oldText && TryParseSuccess)
            {
                ValueSetter?.Invoke(TryParseResult);
                TextSetter?.Invoke(Text);
            }
        }

        public void OnTextChanged(object sender, EventArgs e)
        {
            // Without a TryParse the success flag keeps its default false, so no setter ever
            // fires.
            if (TryParse == null)
                return;

            // Runs on every keystroke, so TryParseResult always reflects the current text.
            TryParseSuccess = TryParse(Text, out TryParseResult, out TryParseMsg);

            // Only the parse result decides the colour here, unlike the combo box, which also
            // accepts listed items.
            if (TryParseSuccess)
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
    }
}
