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
    /// <summary>
    /// Rebuilds every wire in the document, then shows the update dialog.
    /// </summary>
    public class UpdateWiresCommand : Command
    {
        public override string EnglishName
        {
            get { return "UpdateWires"; }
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

            PlugInData.Save(doc);

            return res;
        }

        private Result MainAction(RhinoDoc doc)
        {
            // Every wire is rebuilt before the dialog is created.
            WireDef.UpdateAllWires(doc, updateHidden: true);

            // The dialog shows itself from its constructor when it finds objects to deal with.
            new Views.UpdateWiresDialog(doc);

            doc.Views.Redraw();

            return Result.Success;
        }
    }
}
