/*
 * Adds a standalone copy of each picked wire's curve geometry, placed through
 * Helpers.MoveToUnlinkedLayer relative to the layout's wire-curve layer. For each pick, the
 * WireDef is loaded and its layout and curve are looked up. A null at any step, or an empty added
 * id, skips that wire without a message. Success is returned even if nothing was added.
 */
using System;
using System.Linq;
using System.Globalization; // For languages
using System.IO; // For files and directories
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects; // For ObjRef class and Object Type enum
using Rhino.Geometry;
using Rhino.Input; // For dealing with strings
using Rhino.Input.Custom; // For GetObject
using Rhino.UI;
using Eto.Drawing;
using Eto.Forms;
using BrataLix;
using static System.Net.Mime.MediaTypeNames;


namespace IxviRia.Commands
{
    public class UnlinkedWireCrvCommand : Command
    {
        public override string EnglishName
        {
            get { return "UnlinkedWireCrv"; }
        }

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            // Scripted runs are allowed; the scripted flag is passed on to the license check.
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
                new GetObjectGeometryFilter(WireDef.WireDefFilter), out ObjRef[] objRefs);
            if (res != Result.Success) return res;

            // Clearing the selection first leaves only the newly added curves selected at the end.
            doc.Objects.UnselectAll();

            foreach (ObjRef objRef in objRefs)
            {
                WireDef wireDef = PlugInData.Load<WireDef>(objRef);
                if (wireDef == null) continue;

                WireLayout wl = wireDef.GetWireLayout();
                if (wl == null) continue;

                // Foot points and directions are produced as well but not used by this command.
                NurbsCurve crv = wireDef.GetWireCrvGeometry(out Point3d[] footPoints, out Vector3d[] footDirs);

                if (crv != null)
                {
                    Guid crvId = doc.Objects.Add(crv);
                    if (crvId != Guid.Empty)
                    {
                        // If the layout has no wire-curve layer, the curve stays in the document
                        // but is neither moved nor selected.
                        Layer layer = wl.WireCrvLayer;
                        if (layer != null)
                        {
                            // Do not add any User Text.
                            Helpers.MoveToUnlinkedLayer(crvId, layer);
                            doc.Objects.Select(crvId);
                        }
                    }
                }
            }

            return Result.Success;
        }
    }
}
