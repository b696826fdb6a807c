/*
 * Opens the layout parameter dialog for the document's current wire layout. It uses the same
 * scripted-mode refusal, license check, listener-flag toggling and plugin-data save as the other
 * parameter commands.
 */
using System;
using System.Globalization; // For languages
using System.IO; // For files and directories
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects; // For ObjRef class and Object Type enum
using Rhino.Geometry;
using Rhino.Input; // For dealing with strings
using Rhino.Input.Custom; // For GetObject
using Eto.Drawing;
using Eto.Forms;
using BrataLix;
using static System.Net.Mime.MediaTypeNames;


namespace IxviRia.Commands
{
    public class LayoutParametersCommand : Command
    {
        public override string EnglishName
        {
            get { return "LayoutParameters"; }
        }

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            if (mode == RunMode.Scripted)
            {
                RhinoApp.WriteLine("Scriptable version of " + EnglishName + " command not implemented.");
                return Result.Failure;
            }

            if (!License.CheckLicense(mode == RunMode.Scripted))
            {
                return Result.Failure;
            }

            EventHandling.ListenRhinoObjectChanges = false;
            Result res = MainAction(doc);
            EventHandling.ListenRhinoObjectChanges = true;

            // Plugin data is saved even when no layout was found.
            PlugInData.Save(doc);

            return res;
        }

        private Result MainAction(RhinoDoc doc)
        {
            // CurrentLayoutAsk is called with false here, where StitchWire passes true; a null
            // result ends the command as Cancel.
            WireLayout layout = WireLayout.CurrentLayoutAsk(doc, false);
            if (layout == null) return Result.Cancel;

            // The dialog's return value is ignored; Success follows once it closes.
            new Views.LayoutParametersDialog(layout).ShowModal(Rhino.UI.RhinoEtoApp.MainWindow);

            return Result.Success;
        }
    }
}
