/*
 * Puts plug-in use behind an accepted end-user agreement and a license key that is checked through
 * an online licensing API, with a signed offline copy as fallback. CheckLicense first runs the
 * agreement check and then the IsValid getter. That getter refreshes the stored license through
 * UpdateLicense at most once every ten seconds, then checks the signature, the signature age, the
 * block flag, the expiry and the machine binding. Trial activation, activation-file loading and
 * device deactivation each reset the cached state before reading IsValid again. A positive result
 * is cached for the session.
 */
using Rhino;
using Rhino.PlugIns;
using Rhino.FileIO;
using Eto.Forms;
using Eto.Drawing;
using Rhino.UI;
using Rhino.Geometry;
using Rhino.Commands;
using Rhino.DocObjects;
using System;
using LanmeBex;
using BrataLix;
using IxviRia.Views;
using SKM.V3.Models;

namespace IxviRia
{
    static class License
    {
        /// <summary>
        /// Stored in PlugInSettings.AcceptedLicense on acceptance; changing this number makes every
        /// user accept the agreement again.
        /// </summary>
        internal const int licenseAgreementVersion = 20201112;
        #region Agreement
        internal const string LicenseAgreement =
@"End-User License Agreement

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
Sample Street 1, 1000 Sample Town, Switzerland
+41 00 000 00 00 | wire@vendor.example | https://vendor.example
";
        #endregion
        /// <summary>
        /// Passed to every licensing API call; RSAPubKey below verifies the license signature.
        /// </summary>
        const string accessToken = "YOUR_ACCESS_TOKEN";
        const string RSAPubKey = "YOUR_RSA_PUBLIC_KEY";
        const int ProductId = 0;
        /// <summary>
        /// Used when the license carries no offline_days data object.
        /// </summary>
        const int DefaultOfflineDays = 30;
        /// <summary>
        /// Minimum gap in seconds between online refreshes in UpdateLicense.
        /// </summary>
        const double SecondsPauseUpdate = 10;
        /// <summary>
        /// Caches success only, so a failure is checked again on every IsValid read.
        /// </summary>
        private static bool isValid = false;
        private static string localMachineCode = "";

        internal static bool CheckAgreementAccepted(bool suppressDialog)
        {
            // Acceptance is tied to the agreement version number, not to a plain yes/no flag.
            if (PlugInSettings.AcceptedLicense == licenseAgreementVersion) return true;
            if (suppressDialog)
            {
                Helpers.Print("End user license agreement not accepted, please run a IxviRia command to show license dialog.");
                return false;
            }
            // The setting is read again after the modal dialog closes, so acceptance counts only
            // if the dialog stored the current version.
            new LicenseAgreementDialog().ShowModal(RhinoEtoApp.MainWindow);
            if (PlugInSettings.AcceptedLicense == licenseAgreementVersion) return true;
            Helpers.Print("End user license agreement not accepted.");
            return false;
        }
        static int OfflineDays(SKM.V3.LicenseKey license)
        {
            // A license-specific offline period overrides the default. Example: a license without
            // this object gets 30 days.
            var obj = license.DataObjects.Find(dobj => dobj.Name == "offline_days");
            if (obj == null) return DefaultOfflineDays;
            return obj.IntValue;
        }

        internal static bool IsValid
        {
            get
            {
                // Once true, later reads skip all checks until something sets IsValid to false.
                if (isValid) return true;
                // The return value is ignored. If the server cannot be reached, the signed license
                // already stored is still checked offline.
                UpdateLicense();
                var license = PlugInSettings.License;
                if (license == null)
                {
                    Helpers.Print("No license information available.");
                    return false;
                }

                if (!license.IsValid(RSAPubKey))
                {
                    Helpers.Print("License signature is invalid.");
                    return false;
                }
                var offlineDays = OfflineDays(license);
                // Example: with 30 offline days, a license signed 31 days ago fails here even if
                // Expires lies in the future. Only a successful UpdateLicense, which stores a
                // newly signed copy, lets it pass again.
                if (DateTime.Now.Subtract(license.SignDate) > new TimeSpan(offlineDays, 0, 0, 0))
                {
                    Helpers.Print(string.Format("License signature is older than {0} days.", offlineDays));
                    return false;
                }

                if (license.Block)
                {
                    Helpers.Print("License is blocked.");
                    return false;
                }


                if (DateTime.Now.CompareTo(license.Expires) > 0)
                {
                    Helpers.Print(string.Format("License expired on {0}.", license.Expires));
                    return false;
                }

                // Checks that this device's machine code is among the license's activated
                // machines.
                if (!license.IsOnRightMachine(LocalMachineCode, false, false).IsValid())
                {
                    Helpers.Print("Device is not allowed to use license.");
                    return false;
                }


                // Reached only on full success; the reminder itself prints at most once per
                // session.
                RemindExpiration();
                isValid = true;
                return true;
            }
            set => isValid = value;
        }

        internal static string LocalMachineCode
        {
            get
            {
                // Computed on first use from a SHA1-based machine fingerprint and kept in the
                // static field for the rest of the session.
                if (localMachineCode == "") localMachineCode = SKGL.SKM.getMachineCode(SKGL.SKM.getSHA1);
                return localMachineCode;
            }
        }

        /// <summary>
        /// A value of MinValue forces the next UpdateLicense to contact the server; ActivateTrial
        /// and DeactivateDevice reset it to this value.
        /// </summary>
        internal static DateTime LastUpdated = DateTime.MinValue;
        internal static bool UpdateLicense()
        {
            // Inside the pause window the call reports success without contacting the server, so
            // callers see true even if the previous attempt failed.
            if (DateTime.Now.Subtract(LastUpdated).TotalSeconds < SecondsPauseUpdate) return true;
            LastUpdated = DateTime.Now;

            // Without a key there is nothing to activate; the stored license is cleared so that
            // IsValid fails.
            if (PlugInSettings.LicenseKey == "")
            {
                PlugInSettings.License = null;
                return false;
            }

            // Sign = true asks for a signed license, so that IsValid can later verify it offline
            // with the public key. The machine name is sent as a readable label for this
            // activation.
            var am = new ActivateModel()
            {
                Key = PlugInSettings.LicenseKey,
                ProductId = ProductId,
                Sign = true,
                MachineCode = LocalMachineCode,
                FriendlyName = Environment.MachineName,
            };
            var result = SKM.V3.Methods.Key.Activate(accessToken, am);

            if (result == null)
            {
                Helpers.Print("Cannot check license online.");
                return false;
            }
            else if (result.Result == ResultType.Error)
            {
                // A blocked key also discards the stored license. Other errors keep it, so it can
                // still be validated offline.
                if (result.Message.Contains("block"))
                {
                    Helpers.Print(result.Message);
                    PlugInSettings.License = null;
                    return false;
                }
                Helpers.Print(result.Message);
                return false;
            }

            // Replaces the stored license with the freshly signed copy, which renews the SignDate
            // used by the offline-age check.
            PlugInSettings.License = result.LicenseKey;

            return true;
        }

        internal static bool CheckLicense(bool suppressDialog)
        {
            if (!CheckAgreementAccepted(suppressDialog)) return false;
            if (!IsValid)
            {
                if (suppressDialog)
                {
                    Helpers.Print("Run a IxviRia command to bring up a license dialog.");
                    return false;
                }

                // The chosen button text is matched below by substring. "key", "trial" and "file"
                // each occur in only one label, and Cancel matches none of them.
                var message = new CustomMessageBox("IxviRia needs a license ...",
                    "Activate 15 days trial",
                    "Enter license key",
                    "Load activation file",
                    "Cancel")
                { Title = "License Needed" };
                var result = message.Show();
                if (result.Contains("key"))
                {
                    new ActivateDeviceDialog().ShowModal(RhinoEtoApp.MainWindow);
                }
                else if (result.Contains("trial"))
                {
                    new ActivateTrialDialog().ShowModal(RhinoEtoApp.MainWindow);
                }
                else if (result.Contains("file"))
                {
                    LoadActivationFile();
                }
            }
            // Evaluated again after any dialog, so the caller goes ahead only if the chosen
            // activation succeeded.
            return IsValid;
        }

        /// <summary>
        /// Session flag, so the expiry date is printed only once even if the cache is cleared and
        /// IsValid later succeeds again.
        /// </summary>
        private static bool ExpirationReminded = false;
        private static void RemindExpiration()
        {
            if (ExpirationReminded) return;
            var license = PlugInSettings.License;
            if (license!=null)
            {
                Helpers.Print(string.Format("License will expire on {0}", license.Expires));
                ExpirationReminded = true;
            }
        }
        internal static void ActivateTrial()
        {
            var createTrialKeyModel = new CreateTrialKeyModel()
            {
                ProductId = ProductId,
                MachineCode = LocalMachineCode
            };
            var result = SKM.V3.Methods.Key.CreateTrialKey(accessToken, createTrialKeyModel);
            if (result == null)
            {
                CustomMessageBox.ShowInfo("Cannot get a trial key.", "Error");
                return;
            }
            if (result.Result == ResultType.Error)
            {
                CustomMessageBox.ShowInfo("Cannot get a trial key:\n" + result.Message, "Error");
                return;
            }
            // Cached validity, the stored license and the refresh timestamp are all cleared before
            // the new key is stored. The IsValid read below therefore activates that key online.
            IsValid = false;
            PlugInSettings.License = null;
            LastUpdated = DateTime.MinValue;

            PlugInSettings.LicenseKey = result.Key;
            if (IsValid)
            {
                CustomMessageBox.ShowInfo(string.Format("Activation of trial key was successful.\nLicense expires on {0}.", PlugInSettings.License.Expires), "Activation Successful");
                var message = new CustomMessageBox("Would you like to extend your 90 days trial by sending us a request?\n" +
                    "You also can do this later by clicking the License icon in the IxviRia toolbar.",
                    "Request 90 days trial now", "Not now")
                {
                    Title = "Request 90 Days Trial Key",
                };
                var ans = message.Show();
                if (ans.Contains("Request"))
                {
                    MailTemplateDialog.RequestTrialKey();
                }
            }
            else
            {
                CustomMessageBox.ShowInfo("Activation of trial key failed.", "Error");
            }
        }

        internal static void LoadActivationFile()
        {
            var dialog = new Eto.Forms.OpenFileDialog()
            {
                MultiSelect = false
            };
            dialog.Filters.Add(new FileFilter("Activation file", ".skm"));
            if (dialog.ShowDialog(RhinoEtoApp.MainWindow) != DialogResult.Ok) return;

            var license = new SKM.V3.LicenseKey();
            // The file is read without any server contact; a null result is treated as a failed
            // load.
            license = license.LoadFromFile(dialog.FileName, null);
            if (license == null)
            {
                CustomMessageBox.ShowInfo("Loading of activation file failed.", "Error");
                return;
            }
            PlugInSettings.License = license;
            PlugInSettings.LicenseKey = license.Key;
            isValid = false;
            // Setting LastUpdated to now stops UpdateLicense from contacting the server for ten
            // seconds, so the IsValid read below checks the loaded license as it is.
            LastUpdated = DateTime.Now;
            if (IsValid)
            {
                CustomMessageBox.ShowInfo(
                    string.Format("Activation file loaded successfully.\nLicense expires on {0}.\nLicense can be used offline for {1} days.",
                        license.Expires, OfflineDays(license)), "Activation Successful");
            }
            else
            {
                CustomMessageBox.ShowInfo("Loading of activation file failed.", "Error");
            }
        }


        /// <summary>
        /// A missing counter, whether from no license or no deactivations object, counts as zero
        /// deactivations left.
        /// </summary>
        internal static int GetDeactivationsCounter(SKM.V3.LicenseKey license)
        {
            var obj = GetDeactivationsObject(license);
            if (obj == null) return 0;
            return obj.IntValue;
        }

        static SKM.V3.DataObject GetDeactivationsObject(SKM.V3.LicenseKey license)
        {
            SKM.V3.DataObject result = null;
            if (license != null)
            {
                result = license.DataObjects.Find(obj => obj.Name == "deactivations");
            }
            if (result == null)
            {
                Helpers.Print("Cannot get deactivation counter from server.");
            }
            return result;
        }
        static void DecrementDeactivationCounter(SKM.V3.LicenseKey license)
        {
            var obj = GetDeactivationsObject(license);
            // Lowers the remaining deactivations on the server by one.
            if (obj != null) obj.DecrementIntValue(accessToken, 1, license);
        }

        internal static bool DeactivateDevice(string machineCode)
        {
            // Forces a fresh server read so the deactivation counter is current.
            LastUpdated = DateTime.MinValue;
            if (!UpdateLicense())
            {
                Helpers.Print("Cannot update license information from server.");
                return false;
            }
            var license = PlugInSettings.License;
            if (license == null) return false;
            // Example: a counter of 0 blocks deactivation, while a counter of 2 allows it and is
            // then reduced to 1.
            if (GetDeactivationsCounter(license) < 1)
            {
                Helpers.Print("No deactivations left for this license key.");
                return false;
            }

            var dm = new DeactivateModel()
            {
                Key = license.Key,
                ProductId = ProductId,
                MachineCode = machineCode
            };
            var result = SKM.V3.Methods.Key.Deactivate(accessToken, dm);
            if (result == null)
            {
                Helpers.Print("Error when contacting server for deactivating device.");
                return false;
            }
            if (result.Result == ResultType.Error)
            {
                Helpers.Print("Error when deactivating device. Message: " + result.Message);
                return false;
            }
            DecrementDeactivationCounter(license);
            IsValid = false;
            PlugInSettings.License = null;
            LastUpdated = DateTime.MinValue;
            // Deactivating this device also drops its key, so it stops validating. For another
            // device, reading IsValid fetches this device's license again, now with the reduced
            // counter.
            if (machineCode == LocalMachineCode) PlugInSettings.LicenseKey = "";
            else _ = IsValid;
            return true;
        }
    }
}
