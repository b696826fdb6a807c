/*
 * Tests the licence flow when no licence server can be reached: agreement acceptance, key entry,
 * trial and file activation, device management, the actions dialog and validity checks. The
 * constructor resets PlugInSettings and License to an unlicensed state with the agreement
 * accepted, since xUnit creates a new instance for each test. Dialog answers are queued in order
 * with Answer, and Shown collects the titles of the dialogs that opened.
 */
using System;
using System.IO;
using System.Linq;
using Eto.Forms;
using Rhino.UI;
using SKM.V3;

namespace IxviRia.Tests
{
  public class LicenseTests : TestHost
  {
    /// <summary>
    /// Printed whenever a server request is attempted; tests use it to tell whether a request
    /// happened.
    /// </summary>
    const string Refusal = "Request refused: no licence server can be reached from this machine.";

    public LicenseTests()
    {
      _ = PlugInSettings.DataVersion; // settings of an older data version are reset on the first read
      // Marks the current agreement version as accepted, so tests reach the key checks.
      PlugInSettings.AcceptedLicense = License.licenseAgreementVersion;
      PlugInSettings.LicenseKey = "";
      PlugInSettings.License = null;
      // MinValue makes an update due on the first check.
      License.LastUpdated = DateTime.MinValue;
    }

    /// <summary>
    /// Joins the text of every label in a dialog, for assertions on message boxes.
    /// </summary>
    static Action<Dialog> Texts(Action<string> check) => dialog => check(string.Join("\n", EtoStandIn.Controls(dialog).OfType<Label>().Select(l => l.Text)));

    [Fact]
    public void The_agreement_must_be_accepted_and_is_asked_for_only_interactively()
    {
      // The check with true shows no dialog and prints a hint instead when the agreement is not
      // accepted.
      PlugInSettings.AcceptedLicense = 0;
      Assert.False(License.CheckLicense(true));
      Assert.Empty(Shown);
      Assert.Contains("End user license agreement not accepted, please run a IxviRia command", Output.ToString());

      // Declining leaves the accepted version at 0, and accepting stores 20201112.
      Answer(Click("Decline"));
      Assert.False(License.CheckAgreementAccepted(false));
      Assert.Equal(0, PlugInSettings.AcceptedLicense);
      Answer(Click("Accept"));
      Assert.True(License.CheckAgreementAccepted(false));
      Assert.Equal(20201112, PlugInSettings.AcceptedLicense);
      Assert.Equal(new[] { "IxviRia License", "IxviRia License" }, Shown);

      PlugInSettings.LicenseKey = "KEY";
      // Writing an older DataVersion makes the next settings read reset the agreement, the key and
      // the stored licence.
      IxviRiaPlugIn.Instance.Settings.SetInteger("DataVersion", 20200823);
      Assert.Equal(0, PlugInSettings.AcceptedLicense);
      Assert.Equal("", PlugInSettings.LicenseKey);
      Assert.Null(PlugInSettings.License);
    }

    [Fact]
    public void A_typed_licence_key_is_stored_and_its_activation_refused()
    {
      // Activate is clicked first with no key and then with a padded key, which is stored trimmed;
      // each attempt ends in an Activation failed error.
      Answer(Click("Enter license key"),
        dialog => { Click("Activate")(dialog); Edit("Activate", (1, " ABC-123 "))(dialog); },
        Texts(text => Assert.Equal("Activation failed.", text)),
        Texts(text => Assert.Equal("Activation failed.", text)));
      Assert.False(License.CheckLicense(false));
      Assert.Equal(new[] { "License Needed", "Activate Device with License Key", "Error", "Error" }, Shown);
      Assert.Equal("ABC-123", PlugInSettings.LicenseKey);
      Assert.Contains(Refusal, Output.ToString());
    }

    [Fact]
    public void A_trial_key_is_refused_by_the_server()
    {
      string shown = null;
      // The trial request reaches the server call, and its refusal is appended to the error text.
      Answer(Click("Activate 15 days trial"), Click("Activate"), Texts(text => shown = text));
      Assert.False(License.CheckLicense(false));
      Assert.Equal("Cannot get a trial key:\n" + Refusal, shown);
    }

    [Fact]
    public void An_activation_file_is_loaded_and_fails_on_its_signature()
    {
      // One file holds a saved licence and the other is not a licence; both loads fail, the first
      // on its signature.
      string saved = Path.GetTempFileName(), other = Path.GetTempFileName();
      File.WriteAllText(saved, new LicenseKey { Key = "FILE-KEY", Expires = DateTime.Now.AddDays(30), SignDate = DateTime.Now }.SaveAsString());
      File.WriteAllText(other, "no licence");
      foreach (var file in new[] { saved, other })
      {
        string shown = null;
        // The file dialog hook picks the current file and answers OK.
        EtoStandIn.FileDialogHook = dialog => { dialog.FileName = file; return DialogResult.Ok; };
        Answer(Texts(text => shown = text));
        License.LoadActivationFile();
        Assert.Equal("Loading of activation file failed.", shown);
      }
      // The first file's key is kept even though its signature check failed.
      Assert.Equal("FILE-KEY", PlugInSettings.LicenseKey);
      Assert.Contains("License signature is invalid.", Output.ToString());
    }

    [Fact]
    public void Managing_devices_asks_the_server_first_and_deactivation_is_refused()
    {
      PlugInSettings.LicenseKey = "KEY";
      // Managing devices queries the server first, and the refused request ends in an error
      // dialog.
      Answer(Click("Manage activated devices"), Texts(text => Assert.Equal("Cannot get information from license server.", text)));
      RhinoHost.Host.Execute("IxviRiaLicense");
      Assert.Equal(new[] { "IxviRia License Actions", "Error" }, Shown);
      Assert.Contains(Refusal, Output.ToString());
      // Deactivation needs licence data updated from the server and fails when that update cannot
      // be made.
      Assert.False(License.DeactivateDevice(License.LocalMachineCode));
      Assert.Contains("Cannot update license information from server.", Output.ToString());
    }

    [Fact]
    public void License_actions_open_their_dialogs_and_copy_the_mail_templates()
    {
      var copied = new System.Collections.Generic.List<string>();
      Action<Dialog> copy = dialog => { Click("Copy mail template")(dialog); copied.Add(Clipboard.Instance.Text); Click("Close")(dialog); };
      // The actions dialog opens each action in turn, and the answers queued after it go to those
      // dialogs in order. They are the agreement, two cancelled activations, the 90 days request
      // with its confirmation, and the activation file request.
      Answer(dialog =>
        {
          foreach (var caption in new[] { "View license agreement", "Activate device with license key", "Activate 15 days trial", "Request 90 days trial key", "Request activation file" })
            Click(caption)(dialog);
          Click("Close")(dialog);
        },
        Click("Accept"), Click("Cancel"), Click("Cancel"),
        copy, Texts(text => Assert.Equal("Mail template is copied to clipboard. Paste it in your mail client.", text)),
        copy, Click("OK"));
      Assert.True(RhinoHost.Host.Execute("IxviRiaLicense"));
      Assert.Equal(new[] { "IxviRia License Actions", "IxviRia License", "Activate Device with License Key", "Activate 15 days trial for IxviRia",
        "Request 90 Days Trial Key", "", "Request Activation File for Offline Activation", "" }, Shown);
      // The 90 days template starts with recipient and subject lines; the activation file template
      // carries host name and device code with CRLF line ends.
      Assert.StartsWith("send to: wire@vendor.example\nsubject: Request for 90 days trial\n", copied[0]);
      Assert.Contains("Hostname: " + Environment.MachineName + "\r\nDevice code: " + License.LocalMachineCode + "\r\n", copied[1]);
    }

    [Fact]
    public void Validity_is_checked_in_order_and_updates_are_throttled()
    {
      // A fresh LastUpdated skips the server, so IsValid fails on its checks in order: first no
      // licence, then an invalid signature.
      License.LastUpdated = DateTime.Now;
      Assert.False(License.IsValid);
      Assert.EndsWith("No license information available.\n", Output.ToString().Replace("\r", ""));
      PlugInSettings.License = new LicenseKey { Key = "K", Expires = DateTime.Now.AddDays(1), SignDate = DateTime.Now };
      Assert.False(License.IsValid);
      Assert.EndsWith("License signature is invalid.\n", Output.ToString().Replace("\r", ""));

      PlugInSettings.LicenseKey = "KEY";
      // Right after an update UpdateLicense returns true without a request; with the last update
      // 11 seconds old it asks the server and fails.
      Assert.True(License.UpdateLicense());
      Assert.DoesNotContain(Refusal, Output.ToString());
      License.LastUpdated = DateTime.Now.AddSeconds(-11);
      Assert.False(License.UpdateLicense());
      Assert.Contains(Refusal, Output.ToString());

      // The counter is read from the data object named deactivations and is 0 when there is none.
      var license = new LicenseKey { DataObjects = { new SKM.V3.DataObject { Name = "offline_days", IntValue = 9 }, new SKM.V3.DataObject { Name = "deactivations", IntValue = 3 } } };
      Assert.Equal(3, License.GetDeactivationsCounter(license));
      Assert.Equal(0, License.GetDeactivationsCounter(new LicenseKey()));
    }
  }
}
