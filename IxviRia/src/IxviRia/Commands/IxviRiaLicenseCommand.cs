/*
 * Opens the license actions dialog modally; scripted runs are refused with a message and Failure.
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
using Eto.Forms;
using BrataLix;
using static System.Net.Mime.MediaTypeNames;


namespace IxviRia.Commands
{
    public class IxviRiaLicenseCommand : Command
    {
        public override string EnglishName
        {
            get { return "IxviRiaLicense"; }
        }

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            if (mode == RunMode.Scripted)
            {
                RhinoApp.WriteLine("Scriptable version of " + EnglishName + " command not implemented.");
                return Result.Failure;
            }

            // No License.CheckLicense call guards this dialog, so it opens whatever the license
            // state.
            var dialog = new Views.LicenseActionsDialog();
            dialog.ShowModal(Rhino.UI.RhinoEtoApp.MainWindow);

            // Success is returned however the dialog was closed.
            return Result.Success;
        }
    }
}
