using System;
using Eto.Forms;
using BrataLix;

namespace IxviRia.Views
{
    internal class ActivateDeviceDialog : Dialog
    {
        TextBox LicenseKeyTextBox { get; set; }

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
                CustomMessageBox.ShowInfo("Activation failed.", "Error");
            }
        }
        void OnAbortButton(object sender, EventArgs e)
        {
            Close();
        }
    }
}
