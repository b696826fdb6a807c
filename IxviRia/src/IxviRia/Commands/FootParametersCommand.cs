/*
 * Opens the foot parameter dialog for a set of picked WireDef objects. RunCommand refuses scripted
 * mode, checks the license, clears the object-change listener flag while MainAction runs and saves
 * plugin data afterwards. MainAction collects the picks and leaves only them selected. It then
 * loads a WireDef for each and hands them to the modal dialog as an array.
 */
using System;
using System.Collections.Generic;
using System.Linq;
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
    public class FootParametersCommand : Command
    {
        public override string EnglishName
        {
            get { return "FootParameters"; }
        }

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            if (mode == RunMode.Scripted)
            {
                RhinoApp.WriteLine("Scriptable version of " + EnglishName + " command not implemented.");
                return Result.Failure;
            }

            // Scripted mode has returned already, so the argument is always false.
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
            Result res = RhinoGet.GetMultipleObjects("Select WireDef objects", true,
                new GetObjectGeometryFilter(WireDef.WireDefFilter), out Rhino.DocObjects.ObjRef[] objRefs);
            if (res != Result.Success) return res;

            // Select all wires before showing Pars Window
            // The targeted wires stay selected
            doc.Objects.UnselectAll();
            doc.Objects.Select(objRefs);

            List<WireDef> wireDefs = new List<WireDef>();
            foreach (ObjRef objRef in objRefs)
                wireDefs.Add(PlugInData.Load<WireDef>(objRef));
            if (wireDefs.Count == 0)
                return Result.Failure;

            // The dialog result is not read; the command reports Success once the dialog closes.
            new Views.FootParametersDialog(wireDefs.ToArray()).ShowModal(Rhino.UI.RhinoEtoApp.MainWindow);

            return Result.Success;
        }
    }
}
