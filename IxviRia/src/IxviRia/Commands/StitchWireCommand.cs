/*
 * Draws a new wire from a picked polyline of bond points. Unlike most commands here, scripted runs
 * are not refused; the license check receives the scripted flag. MainAction requires a current
 * wire layout, collects the points, then creates and selects the WireDef. RunCommand then redraws
 * and saves plugin data.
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
using Eto.Forms;
using Eto.Drawing;
using BrataLix;
using static System.Net.Mime.MediaTypeNames;


namespace IxviRia.Commands
{
    public class StitchWireCommand : Command
    {
        public override string EnglishName
        {
            get { return "StitchWire"; }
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

            doc.Views.Redraw();                
            PlugInData.Save(doc);

            return res;
        }

        private Result MainAction(RhinoDoc doc)
        {
            // Passes true here; a null layout cancels before any point is asked for.
            if (WireLayout.CurrentLayoutAsk(doc, true) == null) return Result.Cancel;

            // The first point is the source bond point, and the following ones are stitch or
            // destination points.
            Result res = new GetPolyline() 
            { 
                FirstPointPrompt = "Select source bond point", 
                SecondPointPrompt = "Select stitch or destination bond point", 
                ThirdPointPrompt = "Select stitch or destination bond point", 
                FourthPointPrompt = "Select stitch or destination bond point",
            }.Get(out Polyline polyline);
            if (res != Result.Success) return res;

            // A null wire ends the command as Failure with nothing selected.
            WireDef wire = WireDef.NewWire(doc, polyline);
            if (wire == null)
                return Result.Failure;

            // Select new wire
            doc.Objects.Select((Guid)wire.Id);

            return Result.Success;
        }
    }
}
