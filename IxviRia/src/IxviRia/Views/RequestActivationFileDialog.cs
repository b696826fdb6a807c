/*
 * Shows a fixed-size dialog with a read-only mail template for requesting an offline activation
 * file. The constructor fills in the template's hostname and device code from the machine name and
 * License.LocalMachineCode before building the layout, and leaves the license key and name
 * placeholders for the user. One Close button is both the default and the abort button.
 */
using System;
using Eto.Forms;
using Eto.Drawing;

namespace IxviRia.Views
{
	internal class RequestActivationFileDialog : Dialog
	{
		internal RequestActivationFileDialog()
		{
			Padding = ViewDefaults.DialogPadding;
			Resizable = false;
			WindowStyle = WindowStyle.Default;
			Title = "Request Activation File for Offline Activation";

			var mailtext =
@"Send to: licensing@vendor.example
Subject: Request for activation file

Hello,

Could you please send me an activation file for the following device:

Hostname: <hostname>
Device code: <device code>
License key: <please fill>

thanks and regards,

<your name>
";

			// Replace changes every match, but each placeholder appears once, so only the Hostname
			// and Device code lines change.
			mailtext = mailtext.Replace("<hostname>", System.Environment.MachineName);
			mailtext = mailtext.Replace("<device code>", License.LocalMachineCode);

			var closeButton = new Button();
			closeButton.Text = "Close";
			DefaultButton = closeButton;
			DefaultButton.Click += (object sender, EventArgs e) => { Close(); };
			// Making the same button the abort button means Escape runs the same Close handler as
			// a click or Enter.
			AbortButton = DefaultButton;

			var layout = new TableLayout { Spacing = ViewDefaults.SectionSpacing };
			layout.Rows.Add(new Label {
				Text =
@"You will need an activation file only if you cannot connect to the license server from this machine.
Use the following template, fill in the license key and send it to licensing@vendor.example."
			});
			// CaretIndex 0 keeps the view scrolled to the top of the 300-high box.
			layout.Rows.Add(new TextArea { Text = mailtext, ReadOnly = true, Height=300, CaretIndex=0});
			layout.Rows.Add(new TableLayout { Spacing = ViewDefaults.Spacing,
				Rows = { new TableRow(null, new TableCell(DefaultButton, true)) }
			});
			Content = layout;
		}

		void button_Close(object sender, EventArgs e)
		{
			Close();
		}
	}
}
