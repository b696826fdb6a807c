/*
 * Lists the devices activated under the current license key and lets the user deactivate one. The
 * constructor reads PlugInSettings.License once and builds a row for each activated machine. It
 * marks and preselects the local machine and reads how many deactivations are left. The button
 * handler asks the user to confirm and then calls License.DeactivateDevice. On success it removes
 * the row, lowers the count locally and refreshes both labels. With no license, the constructor
 * stops after setting the title, so the dialog has no content.
 */
using Eto.Forms;
using BrataLix;
using SKM.V3;
using System.Collections.ObjectModel;

namespace IxviRia.Views
{
  class ManageDevicesDialog : Dialog
  {
    GridView DevicesGridView;

    /// <summary>
    /// Bound as the grid's data store; because the collection is observable, removing an item also
    /// removes its row.
    /// </summary>
    ObservableCollection<ActivatedDevice> Devices = new ObservableCollection<ActivatedDevice>();

    /// <summary>
    /// Read from the license once; after that it is only decremented locally, after each successful
    /// deactivation.
    /// </summary>
    int NumDeactivations;

    readonly Label NumDeactivationsLabel = new Label();
    readonly Label NumActivatedDevicesLabel = new Label();

    void UpdateNumDeactivations()
    {
      NumDeactivationsLabel.Text = string.Format("Number of deactivations left: {0}", NumDeactivations);
    }

    void UpdateNumActivatedDevices(LicenseKey license)
    {
      // A null license leaves the label's text as it was.
      if (license == null)
        return;

      // Picks singular or plural wording; for example, 3 activated of a maximum of 5 gives "3
      // devices of maximum 5 are activated."
      if (license.ActivatedMachines.Count == 1)
        NumActivatedDevicesLabel.Text = string.Format("1 device of maximum {0} is activated.", license.MaxNoOfMachines);
      else
        NumActivatedDevicesLabel.Text = string.Format("{0} devices of maximum {1} are activated.", license.ActivatedMachines.Count, license.MaxNoOfMachines);
    }

    internal ManageDevicesDialog()
    {
      Padding = Views.ViewDefaults.DialogPadding;
      Resizable = false;
      WindowStyle = WindowStyle.Default;

      this.Title = "Manage Activated Devices";

      var license = PlugInSettings.License;
      if (license == null)
        return;

      UpdateNumActivatedDevices(license);

      int deviceIndex = -1;

      for (int i = 0; i < license.ActivatedMachines.Count; i++)
      {
        var d = license.ActivatedMachines[i];

        // Rows hold only display strings; the activation time is formatted once, here.
        var ad = new ActivatedDevice() { FriendlyName = d.FriendlyName, DeviceCode = d.Mid, ActivationDate = d.Time.ToString() };

        // Compares each device code with this machine's code to label the local row and remember
        // its index for preselection; if several rows match, the last one is selected.
        if (ad.DeviceCode == License.LocalMachineCode)
        {
          ad.FriendlyName += " (this device)";
          deviceIndex = i;
        }

        Devices.Add(ad);
      }

      this.DevicesGridView = new GridView
      {
        DataStore = Devices,
        Columns =
        {
          new GridColumn
          {
            DataCell = new TextBoxCell() { Binding = Binding.Property<ActivatedDevice, string>(r => r.FriendlyName) }, HeaderText = "Hostname",
          },
          new GridColumn
          {
            DataCell = new TextBoxCell() { Binding = Binding.Property<ActivatedDevice, string>(r => r.DeviceCode) }, HeaderText = "Device Code",
          },
          new GridColumn
          {
            DataCell = new TextBoxCell() { Binding = Binding.Property<ActivatedDevice, string>(r => r.ActivationDate) }, HeaderText = "Activation Date",
          },
        },
      };

      if (deviceIndex >= 0)
        DevicesGridView.SelectRow(deviceIndex);

      NumDeactivations = License.GetDeactivationsCounter(license);
      UpdateNumDeactivations();

      var deactivateButton = new Button() { Text = "Deactivate selected device." };
      deactivateButton.Click += DeactivateButton_Click;

      var okButton = new Button() { Text = "Close" };
      DefaultButton = okButton;
      // The Close button is both the default and the abort button, so Enter and Escape both close
      // the dialog.
      DefaultButton.Click += (sender, e) => Close();
      AbortButton = DefaultButton;

      var layout = new TableLayout()
      {
        Padding = Views.ViewDefaults.DialogPadding,
        Spacing = Views.ViewDefaults.SectionSpacing,

        Rows =
        {
          new Label() { Text = "License key: " + license.Key },
          NumActivatedDevicesLabel,
          new TableLayout()
          {
            Spacing = Views.ViewDefaults.Spacing,
            Rows =
            {
              new Label() { Text = "The following devices are registered for use with the above license key:" },
              DevicesGridView,
            }
          },
          new TableLayout()
          {
            Spacing = Views.ViewDefaults.Spacing,
            Rows =
            {
              new Label() { Text = "If you deactivate a device, the license can be used for another device.\n" +
                                   "The number of deactivations per license key is limited.\n" +
                                   "The number of deactivation is refilled when renewing the license subscription." },

              NumDeactivationsLabel,
              deactivateButton
            }
          },
          new TableLayout() { Spacing = Views.ViewDefaults.Spacing, Rows = { new TableRow(null, DefaultButton) } }
        }
      };

      Content = layout;
    }

    private void DeactivateButton_Click(object sender, System.EventArgs e)
    {
      // With no row selected, the click does nothing.
      var d = DevicesGridView.SelectedItem as ActivatedDevice;
      if (d == null)
        return;

      if (d.DeviceCode == License.LocalMachineCode)
      {
        var box = new CustomMessageBox("You are about to deactivate this device.\n" +
                                      "After deactivation you will not be able to use IxviRia\n" +
                                      "unless you again register using a valid license key.",
                                      new string[] { "Deactivate this device", "Cancel" });

        // Both confirm labels contain "Deactivate" and "Cancel" does not, so this test tells
        // whether the user confirmed.
        if (!box.Show().Contains("Deactivate"))
          return;
      }
      else
      {
        var box = new CustomMessageBox("You are about to deactivate another than the device you are using now.\n" +
                                       "This will not prevent the other device from activating again.\n" +
                                       "If IxviRia is still in use on the other device, it is recommended\n" +
                                       "to deactivate the device from there as this will also delete the\n" +
                                       "locally stored license key.",
                                      new string[] { "Deactivate the selected device", "Cancel" });

        if (!box.Show().Contains("Deactivate"))
          return;
      }

      // The row and the counter change only when the deactivation call reports success; otherwise
      // an error box points the user to the Rhino console.
      if (License.DeactivateDevice(d.DeviceCode))
      {
        Devices.Remove(d);
        NumDeactivations--;
        UpdateNumDeactivations();
        // Re-reads PlugInSettings.License for the activated count instead of using the license
        // captured in the constructor.
        UpdateNumActivatedDevices(PlugInSettings.License);
      }
      else
        CustomMessageBox.ShowInfo("Cannot deactivate selected device.\nSee messages in Rhino console.", "Error");
    }

    /// <summary>
    /// Row model for the grid; each column binds to one of these string properties.
    /// </summary>
    private class ActivatedDevice
    {
      public string FriendlyName { get; set; }
      public string DeviceCode { get; set; }
      public string ActivationDate { get; set; }
    }
  }
}
