using Rhino;
using Rhino.Commands;
using Rhino.UI;

using LanmeBex;
using BrataLix;

namespace IxviRia.Commands {
  public class WireTemplatesCommand : Command {
    public override string EnglishName => "WireTemplates";

    protected override Result RunCommand(RhinoDoc doc, RunMode mode) {
      if (mode == RunMode.Scripted) {
        RhinoApp.WriteLine($"Scriptable version of {EnglishName} command not implemented.");
        return Result.Failure;
      }

      if (!License.CheckLicense(mode == RunMode.Scripted))
        return Result.Failure;

      // Object-change events are switched off while the dialog runs so edits made from it don't
      // trigger the plug-in's own handlers.
      EventHandling.ListenRhinoObjectChanges = false;
      Result rc = MainAction(doc);
      // If MainAction throws, listening stays switched off, because this line is not in a finally
      // block.
      EventHandling.ListenRhinoObjectChanges = true;

      // Has to be written explicitly, because path of CSV file is dealt with not from DocData but from File menu action. 
      PlugInData.Save(doc);

      return rc;
    }

    private Result MainAction(RhinoDoc doc) {
      var dlg = new Views.WireTemplatesDialog(doc);

      // The dialog is semi-modal, so this returns Success without knowing what the user did.
      dlg.ShowSemiModal(doc, RhinoEtoApp.MainWindow);

      return Result.Success;
    }
  }
}
