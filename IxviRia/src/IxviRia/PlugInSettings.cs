/*
 * Exposes the plug-in's persisted values through Rhino's plug-in Settings store: license key,
 * serialized license, accepted agreement version, data version and plug-in version. Every getter
 * except PlugInVersion first runs Update. Update wipes the license-related values when the stored
 * data version is below PlugInData.CurrentVersion, then records the current version.
 * IxviRiaPlugIn.Instance must be set before any member is used.
 */
using System.Runtime.CompilerServices;
using Eto.Drawing;
using Rhino.PlugIns;
using Rhino.UI;

namespace IxviRia
{
    internal static class PlugInSettings
    {
        internal static int DataVersion 
        { 
            get 
            { 
                Update(); 
                // Update has just stored the current version, so this getter returns
                // PlugInData.CurrentVersion.
                return IxviRiaPlugIn.Instance.Settings.GetInteger(nameof(DataVersion), 0); 
            } 
            set => IxviRiaPlugIn.Instance.Settings.SetInteger(nameof(DataVersion), value); 
        }
        internal static string LicenseKey
        {
            get 
            { 
                Update(); 
                return IxviRiaPlugIn.Instance.Settings.GetString(nameof(LicenseKey), ""); 
            } 
            set => IxviRiaPlugIn.Instance.Settings.SetString(nameof(LicenseKey), value); 
        }
        internal static SKM.V3.LicenseKey License
        {
            get
            {
                Update();
                // If no entry is stored, the getter returns null. Otherwise the license is rebuilt
                // from its saved string on every read, so changes to the returned object persist
                // only if it is assigned back.
                if (!IxviRiaPlugIn.Instance.Settings.TryGetString(nameof(License), out var lic))
                {
                    return null;
                }
                return new SKM.V3.LicenseKey().LoadFromString(null, lic);
            }
            set
            {
                // A null license is stored as an empty string rather than by removing the entry.
                if (value == null) IxviRiaPlugIn.Instance.Settings.SetString(nameof(License), "");
                else IxviRiaPlugIn.Instance.Settings.SetString(nameof(License), value.SaveAsString());
            }
        }
        internal static int AcceptedLicense
        {
            get
            {
                Update();
                return IxviRiaPlugIn.Instance.Settings.GetInteger(nameof(AcceptedLicense), 0);
            }
            set => IxviRiaPlugIn.Instance.Settings.SetInteger(nameof(AcceptedLicense), value);
        }

        internal static string PlugInVersion 
        { 
            // There is no Update call here, so OnLoad can compare plug-in versions without wiping
            // license data.
            get => IxviRiaPlugIn.Instance.Settings.GetString(nameof(PlugInVersion), ""); 
            set => IxviRiaPlugIn.Instance.Settings.SetString(nameof(PlugInVersion), value); 
        }

        private static void Update()
        {
            var v = IxviRiaPlugIn.Instance.Settings.GetInteger(nameof(DataVersion), 0);
            // Example: a stored 20200823 with a current 20201121 clears the key, the license and
            // the acceptance, so the user must accept the agreement and activate again.
            if (v < BrataLix.PlugInData.CurrentVersion)
            {
                LicenseKey = "";
                License = null;
                AcceptedLicense = 0;
            }
            // Written on every call, which means on every guarded settings read.
            DataVersion = BrataLix.PlugInData.CurrentVersion;
        }
    }
}
