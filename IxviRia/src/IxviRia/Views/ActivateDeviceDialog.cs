/*
 * Collects a licence key in a fixed-size dialog. On Activate, it stores the trimmed key, clears
 * the cached licence state and then reads License.IsValid. It then either reports success with the
 * expiry date and closes, or reports failure. Cancel simply closes the dialog.
 */
using System;
using Eto.Forms;
using BrataLix;

namespace IxviRia.Views
{
    internal class ActivateDeviceDialog : Dialog
    {
        TextBox LicenseKeyTextBox { get; set; }

        internal ActivateDeviceDialog()
        {
            Padding = ViewDefaults.DialogPadding;
            Resizable = false;
            WindowStyle = WindowStyle.Default;
            Title = "Activate Device with License Key";

            LicenseKeyTextBox = new TextBox() { Width = 300 };

            // As the DefaultButton, Activate also fires on Enter. Assigning AbortButton lets
            // Escape run the cancel handler.
            DefaultButton = new Button() { Text = "Activate" };
            DefaultButton.Click += OnActivateButton;

            AbortButton = new Button() { Text = "Cancel" };
            AbortButton.Click += OnAbortButton;

            Content = new TableLayout()
            {
                Spacing = ViewDefaults.SectionSpacing,
                Rows =
                {
                    new Label() { Text = "Enter your license key to activate this device for IxviRia:" },
                    LicenseKeyTextBox,
                    new TableLayout()
                    {
                        Spacing = ViewDefaults.Spacing,
                        Rows =
                        {
                            new TableRow(null, new TableCell(DefaultButton, true), new TableCell(AbortButton, true))
                        }
                    }
                }
            };
        }

        void OnActivateButton(object sender, EventArgs e)
        {
            // Clearing the cached validity, the licence and the last-updated time before reading
            // License.IsValid appears meant to force a fresh check against the new key.
            PlugInSettings.LicenseKey = LicenseKeyTextBox.Text.Trim();
            License.IsValid = false;
            PlugInSettings.License = null;
            License.LastUpdated = DateTime.MinValue;
            
            if (License.IsValid)
            {
                // Only reached when IsValid is true, so a licence is expected to be present here.
                CustomMessageBox.ShowInfo(string.Format("Activation was successful.\nLicense expires on {0}.", PlugInSettings.License.Expires),
                    "Activation Successful");
                Close();
            }
            else
            {
                // The dialog stays open on failure, so the user can correct the key and press
                // Activate again.
                CustomMessageBox.ShowInfo("Activation failed.", "Error");
            }
        }
        void OnAbortButton(object sender, EventArgs e)
        {
            Close();
        }
    }
}
