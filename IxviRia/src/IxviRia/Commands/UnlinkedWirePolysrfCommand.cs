/*
 * Adds a standalone polysurface for each picked wire, built from its curve geometry. Each one is
 * placed via Helpers.MoveToUnlinkedLayer relative to the layout's wire-polysurface layer. For
 * every pick, the WireDef is loaded, its layout looked up, the curve computed and then the Brep
 * built. A null at any step, or an empty added id, skips that wire silently. Scripted runs are
 * allowed, and Success is returned even if nothing was added.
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
using Eto.Drawing;
using Eto.Forms;
using BrataLix;
using static System.Net.Mime.MediaTypeNames;


namespace IxviRia.Commands
{
    public class UnlinkedWirePolysrfCommand : Command
    {
        public override string EnglishName
        {
            get { return "UnlinkedWirePolysrf"; }
        }

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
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

            // Clearing the selection first means only the new polysurfaces are selected at the
            // end.
            doc.Objects.UnselectAll();

            foreach (ObjRef objRef in objRefs)
            {
                WireDef wireDef = PlugInData.Load<WireDef>(objRef);
                if (wireDef == null) continue;

                WireLayout wl = wireDef.GetWireLayout();
                if (wl == null) continue;

                // The curve call also fills the foot points and directions that the polysurface
                // builder takes, so it must run first.
                NurbsCurve crv = wireDef.GetWireCrvGeometry(out Point3d[] footPoints, out Vector3d[] footDirs);

                if (crv != null)
                {
                    Brep brep = wireDef.GetWirePolysrfGeometry(footPoints, footDirs, crv);

                    if (brep != null)
                    {
                        Guid brepId = doc.Objects.Add(brep);
                        if (brepId != Guid.Empty)
                        {
                            Layer layer = wl.WirePolysrfLayer;
                            // With no polysurface layer, the Brep remains in the document but is
                            // neither moved nor selected.
                            if (layer != null)
                            {
                                // Do not add any UserText.
                                Helpers.MoveToUnlinkedLayer(brepId, layer);
                                doc.Objects.Select(brepId);
                            }
                        }
                    }
                }
            }

            return Result.Success;
        }
    }
}
