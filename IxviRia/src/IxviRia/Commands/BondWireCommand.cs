using BrataLix;
using Rhino;
using Rhino.Commands;
using Rhino.Geometry;
using Rhino.Input.Custom;

namespace IxviRia.Commands
{
    public class BondWireCommand : Rhino.Commands.Command
    {
        public override string EnglishName => "BondWire";

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            if (License.CheckLicense(mode == RunMode.Scripted) == false)
                return Result.Failure;

            // Object-change events are muted while the wire is created so the plug-in's own
            // handlers do not react to its own edits. Restoring the flag relies on MainAction not
            // throwing.
            EventHandling.ListenRhinoObjectChanges = false;
            var rc = MainAction(doc);
            EventHandling.ListenRhinoObjectChanges = true;

            doc.Views.Redraw();
            // Plug-in data is saved even when MainAction fails or is cancelled.
            PlugInData.Save(doc);

            return rc;
        }

        private Result MainAction(RhinoDoc doc)
        {
            // Get the current wire layout.
            var currentLayout = WireLayout.CurrentLayoutAsk(doc);
            if (currentLayout == null)
                return Result.Cancel;

            // Get src and dst points and check they can go in the current layout.
            var rc = new GetPolyline()
            {
                FirstPointPrompt = "Select source bond point",
                SecondPointPrompt = "Select destination bond point",
                MaxPointCount = 2
            }.Get(out Polyline bondPoints);
            if (rc != Result.Success)
                return rc;

            WireDef wireDef = WireDef.NewWire(doc, bondPoints);
            // A null result is treated as failure, as when the points do not fit the current
            // layout.
            if (wireDef == null)
                return Result.Failure;

            // Select the new wire so its name and other properties are showing in the
            // properties pane.
            doc.Objects.Select((System.Guid)wireDef.Id);

            return Result.Success;
        }
    }
}
