/*
 * Shows the end-user license agreement as read-only text with Accept and Decline buttons. Both
 * buttons record the user's choice in PlugInSettings.AcceptedLicense and close the dialog. Closing
 * the window any other way leaves that setting untouched.
 */
using Eto.Forms;
using Rhino.UI;
using BrataLix;
using System;
using Rhino;
using Rhino.Commands;

namespace IxviRia.Views {
	/// <summary>Dialog displaying the license agreement.</summary>
	class LicenseAgreementDialog : Dialog {

		/// <summary>Constructor of the dialog.</summary>
		internal LicenseAgreementDialog() {
			Padding = ViewDefaults.DialogPadding;
			Resizable = false;
			WindowStyle = WindowStyle.Default;
			Title = "IxviRia License";

			var acceptButton = new Button() { Text = "Accept" };
			acceptButton.Click += OnAcceptButton;
			// As the AbortButton, Decline is also triggered by Escape, so escaping counts as
			// declining.
			AbortButton = new Button() { Text = "Decline" };
			AbortButton.Click += OnDeclineButton;

			var layout = new DynamicLayout() { Spacing = ViewDefaults.SectionSpacing };
			// CaretIndex 0 keeps the text scrolled to the top when the dialog opens.
			layout.AddSeparateRow(new TextArea {
				Text = @"End-User License Agreement

By clicking the “Accept” button or using IxviRia, you agree to the following terms and conditions:

IxviRia is owned by DalleMex GmbH. DalleMex GmbH grants you the right to use IxviRia with the following limitations:
- The number of devices on which IxviRia is used with the same license key does not exceed the maximum number of devices defined for that license key.
- You don't use the software after the expiration date defined for the license key.
- You don't use the software via remote desktop.

IxviRia is provided to you “AS IS” and with all faults and defects without warranty of any kind. Under no circumstances shall DalleMex GmbH be liable for any damages arising out of the use of IxviRia.

You can display this license agreement by invoking the Rhino command IxviRiaLicense.

Last updated: November 12, 2020


Contact information:

DalleMex GmbH
Samplestreet 1, 0000 Sampletown, Switzerland
+41 00 000 00 00 | wire@dallemex.example | https://dallemex.example
",
				ReadOnly = true,
				Width = 500,
				Height = 500,
				CaretIndex = 0
			});
			layout.AddSeparateRow(new TableLayout(new TableRow(null, new TableCell(acceptButton, true), new TableCell(AbortButton, true))) { Spacing = ViewDefaults.Spacing });

			Content = layout;
		}

		private void OnAcceptButton(object sender, EventArgs e) {
			// Accepting stores this fixed nonzero constant. Declining stores 0, so the two
			// outcomes leave distinct values in the setting.
			PlugInSettings.AcceptedLicense = 20201112;
			this.Close();
		}

		/// <summary>Event handler that declines the license and closes the dialog.</summary>
		private void OnDeclineButton(object sender, EventArgs e) {
			PlugInSettings.AcceptedLicense = 0;
			this.Close();
		}

	}
}
