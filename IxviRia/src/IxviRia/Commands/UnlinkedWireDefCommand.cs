/*
 * Adds a duplicate of each picked WireDef object's geometry as a separate object. The duplicate is
 * placed via Helpers.MoveToUnlinkedLayer relative to the picked object's own layer. It works on
 * the Rhino object directly, without loading WireDef data, and skips any pick whose object or
 * geometry is null. Scripted runs are allowed, with the scripted flag passed to the license check.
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
    public class UnlinkedWireDefCommand : Command
    {
        public override string EnglishName
        {
            get { return "UnlinkedWireDef"; }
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

            return res;
        }

        private Result MainAction(RhinoDoc doc)
        {
            Result res = RhinoGet.GetMultipleObjects("Select WireDef objects", true,
                new GetObjectGeometryFilter(WireDef.WireDefFilter), out ObjRef[] objRefs);
            if (res != Result.Success) return res;

            // Only the new duplicates are selected when the command ends.
            doc.Objects.UnselectAll();

            foreach (ObjRef objRef in objRefs)
            {
                RhinoObject rhObj = objRef.Object();
                if (rhObj == null) continue;

                GeometryBase geom = rhObj.DuplicateGeometry();
                if (geom == null) continue;

                Guid geomId = doc.Objects.Add(geom);
                if (geomId != Guid.Empty)
                {
                    // The layer comes from the picked object, not from a wire layout; with no
                    // layer, the duplicate stays where it was added and unselected.
                    Layer layer = rhObj.Layer();
                    if (layer != null)
                    {
                        Helpers.MoveToUnlinkedLayer(geomId, layer);
                        doc.Objects.Select(geomId);
                    }
                }
            }

            return Result.Success;
        }
    }
}
