/*
 * Shows a column of buttons, one for each license action. Some buttons open another modal dialog
 * over the Rhino main window, and the others call static helpers on MailTemplateDialog or License
 * directly. Managing devices first refreshes the license data and refuses to open if that refresh
 * fails. A single Close button serves as both the default and the abort button.
 */
using Eto.Forms;
using Rhino.UI;
using System;
using BrataLix;
using Eto.Drawing;
using IxviRia;

namespace IxviRia.Views {
	/// <summary>Dialog offering the license actions.</summary>
	class LicenseActionsDialog : DialogStorePos {

		/// <summary>Constructor of the dialog.</summary>
		internal LicenseActionsDialog() {
			Padding = ViewDefaults.DialogPadding;
			Resizable = false;
			WindowStyle = WindowStyle.Default;
			Title = "IxviRia License Actions";

			var viewLicenseAgreementButton = new Button() { Text = "View license agreement" };
			viewLicenseAgreementButton.Click += LicenseAgreementButton_Click;

			var activateDeviceButton = new Button() { Text = "Activate device with license key" };
			activateDeviceButton.Click += ActivateDeviceButton_Click;

			var activateTrialButton = new Button() { Text = "Activate 15 days trial" };
			activateTrialButton.Click += ActivateTrialButton_Click;

			var requestTrialButton = new Button() { Text = "Request 90 days trial key" };
			// These three actions need no dialog of their own here, so the lambdas call the static
			// helpers directly and ignore the event arguments.
			requestTrialButton.Click += (object sender, EventArgs e) => MailTemplateDialog.RequestTrialKey();

			var requestActivationFileButton = new Button() { Text = "Request activation file" };
			requestActivationFileButton.Click += (object sender, EventArgs e) => MailTemplateDialog.RequestActivationFile();

			var loadActivationFileButton = new Button() { Text = "Load activation file" };
			loadActivationFileButton.Click += (object sender, EventArgs e) => License.LoadActivationFile();

			var manageDevicesButton = new Button() { Text = "Manage activated devices" };
			manageDevicesButton.Click += ManageDevicesButton_Click;

			DefaultButton = new Button() { Text = "Close" };
			DefaultButton.Click += (object sender, EventArgs e) => { Close(); };
			// Using the same button for both roles means Enter and Escape both just close the
			// dialog.
			AbortButton = DefaultButton;

			// Each Add puts one button on its own row, so the buttons stack vertically in the
			// order they are added.
			var buttonsTable = new TableLayout() { Spacing = ViewDefaults.Spacing };
			buttonsTable.Rows.Add(viewLicenseAgreementButton);
			buttonsTable.Rows.Add(activateDeviceButton);
			buttonsTable.Rows.Add(activateTrialButton);
			buttonsTable.Rows.Add(requestTrialButton);
			buttonsTable.Rows.Add(requestActivationFileButton);
			buttonsTable.Rows.Add(loadActivationFileButton);
			buttonsTable.Rows.Add(manageDevicesButton);
			buttonsTable.Rows.Add(DefaultButton);

			Content = buttonsTable;
		}

		private void LicenseAgreementButton_Click(object sender, EventArgs e) {
			// display license agreement
			new LicenseAgreementDialog().ShowModal(RhinoEtoApp.MainWindow);
		}

		private void ActivateDeviceButton_Click(object sender, EventArgs e) {
			// activate device with key
			new ActivateDeviceDialog().ShowModal(RhinoEtoApp.MainWindow);
		}

		private void ActivateTrialButton_Click(object sender, EventArgs e) {
			// activate trial
			new ActivateTrialDialog().ShowModal(RhinoEtoApp.MainWindow);
		}

		/// <summary>
		/// The license properties are refreshed right before the device list opens, so the list
		/// does not rely on data from an earlier failed network attempt.
		/// </summary>
		private void ManageDevicesButton_Click(object sender, EventArgs e) {
			// manage devices
			// update license properties. In case we had a network problem the last time.
			if (!License.UpdateLicense()) {
				// If the update fails, the user gets an info box and the management dialog is not
				// opened at all.
				CustomMessageBox.ShowInfo("Cannot get information from license server.", "Error");
				return;
			}
			new ManageDevicesDialog().ShowModal(RhinoEtoApp.MainWindow);
		}
	}
}
