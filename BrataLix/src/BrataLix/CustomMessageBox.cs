using Eto.Forms;
using Rhino.UI;
using System;

namespace BrataLix
{
    /// <summary>
    /// Result is the text of the clicked button, or an empty string when the dialog is closed
    /// another way.
    /// </summary>
    public class CustomMessageBox : Dialog<string>
    {
        public WrapMode Wrap
        {
            get => TextLabel.Wrap;
            set => TextLabel.Wrap = value;
        }

        public int TextWidth
        {
            get => TextLabel.Width;
            set => TextLabel.Width = value;
        }


        public CustomMessageBox(string text, params string[] buttons)
        {

            Padding = new Eto.Drawing.Padding(10);
            Resizable = false;
            WindowStyle = Eto.Forms.WindowStyle.Default;
            Result = "";

            TableLayout content = new TableLayout
            {
                Spacing = new Eto.Drawing.Size(10, 10),
            };

            TextLabel.Text = text;

            content.Rows.Add(new TableRow(TextLabel));

            var buttonRow = new TableRow();
            // The empty first cell takes the spare width, pushing the buttons to the right.
            buttonRow.Cells.Add(null); //to right align buttons.
            foreach (var item in buttons)
            {
                var b = new Button
                {
                    Text = item,
                };
                b.Click += Button_Click;
                buttonRow.Cells.Add(b);
            }

            // The abort button is never added to the layout; it exists only so Escape closes the
            // dialog, leaving Result empty.
            AbortButton = new Button();
            AbortButton.Click += (sender, e) => Close();

            content.Rows.Add(new TableLayout(buttonRow) { Spacing = new Eto.Drawing.Size(5, 5) });

            Content = content;

        }

        //https://stackoverflow.com/questions/385132/creating-a-new-line-in-an-eto-label-c-sharp
        Label TextLabel = new Label();


        //Note - if we have more than 5 buttons (OK cancel Retry Ignore Abort), we need to deal with the issue of Emulate Cancel.
        //Abort is used for Emulate Cancel. It can be any button in the DefalutButton COllection. Settings
        //this to anything else will cause that button to appear to be highlighted(with blue border like imediate button)
        private void Button_Click(object sender, EventArgs e)
        {
            var btn = sender as Button;
            if (btn != null)
            {
                // Two buttons with the same text cannot be told apart from the result.
                Result = btn.Text; //Result is set to btn.Text, if we use btn.ID instead https://github.com/picoe/Eto/issues/451
            }

            Close();
        }

        public string Show()
        {
            return ShowModal(RhinoEtoApp.MainWindow);
        }

        public static void ShowInfo(string text, string title = "", int width = 0)
        {
            var dlg = new CustomMessageBox(text, "OK") { Title = title };
            // Word wrap is turned on only when a width is given; otherwise the label keeps its
            // natural single-line size.
            if (width > 0)
            {
                dlg.Width = width;
                dlg.Wrap = WrapMode.Word;
            }
            dlg.Show();
        }
    }
}
