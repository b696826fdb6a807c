/*
 * Modal prompt with a message, one validating text box and OK/Cancel buttons. Parsing is
 * delegated: the TryParse setter hands the function to the ValidationTextBox, and TryParseSuccess
 * and TryParseResult are read straight from the box. The caller sets TryParse before showing and
 * reads TryParseResult after an Ok result.
 */
using Eto.Drawing;
using Eto.Forms;
using Rhino.UI;
using System;

namespace BrataLix
{
    public class SingleLineEntryDialog<T> : Dialog<DialogResult>
    {
        public string Message { set => MessageLabel.Text = value; }
        
        public ParseAndValidate<T> TryParse { set => TextBox.TryParse = value; }
        public bool TryParseSuccess => TextBox.TryParseSuccess;
        public T TryParseResult => TextBox.TryParseResult;

        /// <summary>
        /// Hides the inherited Text so reading or writing Text on the dialog works on the entry box
        /// instead.
        /// </summary>
        public new string Text
        {
            get => TextBox.Text;
            set => TextBox.Text = value;
        }
        public override string ToolTip
        {
            get
            {
                return TextBox.ToolTip;
            }
            set
            {
                TextBox.ToolTip = value;
            }
        }
        public ValidationTextBox<T> TextBox
        {
            get
            {
                return _TextBox;
            }
        }
        private ValidationTextBox<T> _TextBox;

        Label MessageLabel
        {
            get
            {
                return _MessageLabel;
            }
        }
        private Label _MessageLabel;

        public SingleLineEntryDialog()
        {
            _TextBox = new ValidationTextBox<T>();

            Padding = 10;
            // Cancel is the starting result, so closing the window any way other than OK reports
            // Cancel.
            Result = DialogResult.Cancel;
            // As DefaultButton, OK is triggered by Enter; as AbortButton, Cancel is triggered by
            // Escape.
            DefaultButton = new Button { Text = "OK" };
            DefaultButton.Click += OnDefaultButton;

            AbortButton = new Button { Text = "Cancel" };
            AbortButton.Click += (sender, e) => Close(DialogResult.Cancel);

            _MessageLabel = new Label();

            Content = new TableLayout(
                MessageLabel,
                TextBox,
                new TableLayout(new TableRow(DefaultButton, AbortButton)) // this is a style thing
                {   //this line is for alignment..
                    Spacing = new Size(8, 8)
                }
                )
            {
                //this line is for alignment..
                Spacing = new Size(8, 8)
            };
        }

        private void OnDefaultButton(object sender, EventArgs e)
        {
            // With unparsable text the click is ignored and the dialog stays open, so Ok is
            // reported only while the box reports a successful parse.
            if (TextBox.TryParseSuccess)
                Close(DialogResult.Ok);
        }

        private void OnCancel(object sender, EventArgs e)
        {
            Close(DialogResult.Cancel);
        }
    }
}
