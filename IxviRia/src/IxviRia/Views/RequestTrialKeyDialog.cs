/*
 * Shows a fixed-size dialog with instructions and a mail template for requesting a trial key.
 * Unlike the activation-file dialog, it fills in no placeholders automatically, and the template
 * sits in an editable text box. A single Close button serves as both the default and the abort
 * button, so Enter and Escape both close the dialog.
 */
using System;
using Eto.Forms;
using Eto.Drawing;

namespace IxviRia.Views
{
	internal class RequestTrialKeyDialog : Dialog
	{
		internal RequestTrialKeyDialog()
		{
			Padding = ViewDefaults.DialogPadding;
			Resizable = false;
			WindowStyle = WindowStyle.Default;
			Title = "Request your 90 days trial";
			// Word wrap at a fixed width of 500 splits the long instruction over several lines
			// instead of widening the dialog, which cannot be resized.
			var instructions = new Label { Text = "Extend your trial. Send a mail to licensing@vendor.example with the content below.",
				Wrap = WrapMode.Word,
				Width = 500
			};

			var mailtext = 
@"Send to: licensing@vendor.example
Subject: Request for 90 days trial

Hello,

I'm interested in using IxviRia and like to test it for 90 days. Could you please send me an activation key?

full name: <please fill>
company: <please fill>
address: <please fill>
city: <please fill>
country: <please fill>
phone: <optionally fill>
I learned about IxviRia from: <optionally fill>

<delete the following if not appropriate>
Please send me a key for <number> devices as some of my collegues might be interested as well.


thanks and regards,

<your name>
";
			var closeButton = new Button();
			closeButton.Text = "Close";
			DefaultButton = closeButton;
			// The handler is attached through DefaultButton, which now refers to closeButton, so a
			// click closes the dialog.
			DefaultButton.Click += (object sender, EventArgs e) => { Close(); };
			AbortButton = DefaultButton;

			var layout = new TableLayout { Spacing = ViewDefaults.SectionSpacing };
			layout.Rows.Add(instructions);
			layout.Rows.Add(new TextBox { Text=mailtext});
			layout.Rows.Add(DefaultButton);
			Content = layout;
		}

		void button_Close(object sender, EventArgs e)
		{
			Close();
		}
	}
}
