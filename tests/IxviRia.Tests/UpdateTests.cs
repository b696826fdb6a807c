/*
 * Tests for how the plug-in handles wires whose document objects changed or were rebuilt. Changes
 * are made either with listening turned off, standing in for edits made outside any command, or
 * inside a host command. The tests check what UpdateWires offers and does, what is queued and
 * reported during commands, and how listening pauses while a file opens. They also cover how
 * copied wire data drops its linked ids and how a layout is found from its layers.
 */
using System;
using System.Linq;
using BrataLix;
using Eto.Forms;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Runtime;
using Rhino.UI;

namespace IxviRia.Tests
{
  public class UpdateTests : TestHost
  {
    /// <summary>
    /// Returns the wire curve's geometry, so callers can see whether it was rebuilt.
    /// </summary>
    static object Curve(WireDef wire) => wire.WireCrvId.Object().Geometry;

    /// <summary>Document changes made by hand, with the plug-in not listening, as outside any command.</summary>
    static void Unheard(Action change)
    {
      // Listening is off only while change runs, so the plug-in neither queues nor reacts to the
      // change.
      EventHandling.ListenRhinoObjectChanges = false;
      change();
      EventHandling.ListenRhinoObjectChanges = true;
    }

    [Fact]
    public void UpdateWires_rebuilds_every_wire_and_opens_no_dialog_when_nothing_is_found()
    {
      var shown = DrawWire("BondWire", "0,0,0", "10,0,0");
      var hidden = DrawWire("BondWire", "0,5,0", "10,5,0");
      PlugInData.Save(Doc);
      Doc.Objects.Hide(hidden.Id.Object(), true);
      DocumentData.DocData.Up = -Vector3d.YAxis;
      // Clears the layout dialogs that DrawWire recorded, so the empty check counts only dialogs
      // opened by UpdateWires.
      Shown.Clear();
      Assert.Equal(Result.Success, Run("UpdateWires"));
      Assert.Empty(Shown);
      AssertNear(new Point3d(-0.45, -0.09375, 0), ((NurbsCurve)Curve(PlugInData.Load<WireDef>(shown.Id))).Points[0]);
      // The hidden wire is rebuilt for the new up direction too, at the same offset shifted by its
      // 5 in Y.
      AssertNear(new Point3d(-0.45, 5 - 0.09375, 0), ((NurbsCurve)Curve(PlugInData.Load<WireDef>(hidden.Id))).Points[0]);
    }

    /// <summary>
    /// The three rows rotate the same three choices, so each section is tried with every action it
    /// offers.
    /// </summary>
    [Theory]
    [InlineData("Revert external changes", "Delete objects", "Convert to normal Rhino objects.")]
    [InlineData("Convert to normal Rhino objects.", "Do nothing", "Delete objects")]
    [InlineData("Delete objects", "Convert to normal Rhino objects.", "Do nothing")]
    public void UpdateWires_offers_a_section_for_each_kind_found_and_does_what_is_chosen(string modified, string unlinkedCrv, string unlinkedPolysrf)
    {
      var edited = DrawWire("StitchWire", "0,0,0", "5,0,0", "5,5,0");
      var gone = DrawWire("BondWire", "0,9,0", "10,9,0");
      PlugInData.Save(Doc);
      // The ids are taken before the changes, since the objects behind them may be deleted or
      // relinked by the chosen action.
      var (editedCrv, editedPolysrf, goneCrv, gonePolysrf) = (edited.WireCrvId, edited.WirePolysrfId, gone.WireCrvId, gone.WirePolysrfId);
      Unheard(() =>
      {
        // Moving the points changes the segment lengths, which makes the wire externally modified.
        Doc.Objects.Replace(edited.Id, new Polyline { new Point3d(1, 1, 0), new Point3d(7, 1, 0), new Point3d(7, 6, 0) });
        // Deleting only the WireDef leaves its curve and solid behind as unlinked objects.
        Doc.Objects.Delete(gone.Id.Object(), true, true);
      });
      Answer(dialog =>
      {
        Assert.Equal(new[] { "Externally modified WireDef objects were found:", "Unlinked WireCrv objects were found:", "Unlinked WirePolysrf objects were found:" },
          EtoStandIn.Controls(dialog).OfType<Label>().Select(l => l.Text));
        var choices = EtoStandIn.Controls(dialog).OfType<RadioButtonList>().ToList();
        EtoStandIn.Edit(choices[0], modified);
        EtoStandIn.Edit(choices[1], unlinkedCrv);
        EtoStandIn.Edit(choices[2], unlinkedPolysrf);
        Click("OK")(dialog);
      });
      Assert.Equal(Result.Success, Run("UpdateWires"));
      // Save runs before the checks so that the user dictionaries reflect the converted or
      // reverted state.
      PlugInData.Save(Doc);

      string LayerOf(ObjId id) => id.Object()?.Layer().Name;
      switch (modified)
      {
        case "Revert external changes":
          Assert.True(((CurveObject)edited.Id.Object()).CurveGeometry.TryGetPolyline(out Polyline reverted));
          // The reverted shape keeps the moved first point (1,1) but restores the drawn offsets of
          // (5,0) and (5,5), giving (6,1) and (6,6) rather than (7,1) and (7,6).
          Assert.Equal(new[] { new Point3d(1, 1, 0), new Point3d(6, 1, 0), new Point3d(6, 6, 0) }, reverted);
          Assert.True(WireDef.IsWireDef(edited.Id, out _));
          // [^4] is the fourth control point from the end.
          AssertNear(new Point3d(6, 6 - 18 * 0.0375, 0.09375), ((NurbsCurve)editedCrv.Object().Geometry).Points[^4]);
          break;
        case "Convert to normal Rhino objects.":
          Assert.Equal(("WireDef - unlinked", "WireCrv - unlinked", "WirePolysrf - unlinked"), (LayerOf(edited.Id), LayerOf(editedCrv), LayerOf(editedPolysrf)));
          Assert.Equal(0, edited.Id.Object().Attributes.UserDictionary.Count + editedCrv.Object().Attributes.UserDictionary.Count);
          break;
        default:
          Assert.Equal((null, null, null), (LayerOf(edited.Id), LayerOf(editedCrv), LayerOf(editedPolysrf)));
          break;
      }
      // Delete leaves no object, so the layer is null. Do nothing keeps the original layer, and
      // convert moves the object to the "- unlinked" layer beside it.
      string Expected(string choice, string layer) => choice == "Delete objects" ? null : choice == "Do nothing" ? layer : layer + " - unlinked";
      Assert.Equal(Expected(unlinkedCrv, "WireCrv"), LayerOf(goneCrv));
      Assert.Equal(Expected(unlinkedPolysrf, "WirePolysrf"), LayerOf(gonePolysrf));
    }

    [Fact]
    public void Wire_changes_made_in_a_command_are_queued_and_dropped_without_a_licence()
    {
      var wire = DrawWire("StitchWire", "0,0,0", "5,0,0", "5,5,0");
      PlugInData.Save(Doc);
      var curveObject = wire.WireCrvId.Object();
      Output.GetStringBuilder().Clear();

      // A command that changes no wire writes nothing, which is the baseline for the checks in the
      // loop.
      StubHost.RunHostCommand("Nothing", Doc, () => Result.Success);
      Assert.Equal("", Output.ToString());
      foreach (Func<bool> change in new Func<bool>[] {
        () => Doc.Objects.Transform(wire.Id, p => p + new Vector3d(0, 0, 2)) != Guid.Empty,
        () => wire.Id.Object().ChangeLayer(Doc.Layers.CurrentLayer),
        () => Doc.Objects.Delete(wire.Id.Object(), true, false) })
      {
        Output.GetStringBuilder().Clear();
        // Each change is made inside a host command. It is reported with the IxviRia prefix, and
        // the curve stays the same object, so no rebuild ran.
        StubHost.RunHostCommand("Edit", Doc, () => change() ? Result.Success : Result.Failure);
        Assert.Contains("IxviRia: ", Output.ToString());
        Assert.Same(curveObject, wire.WireCrvId.Object());
      }
      // Even deleting the WireDef in a command leaves its solid in place.
      Assert.NotNull(wire.WirePolysrfId.Object());
    }

    [Fact]
    public void Listening_pauses_while_a_file_opens_and_wire_points_are_turned_on_at_the_next_idle()
    {
      var wire = DrawWire("BondWire", "0,0,0", "10,0,0");
      PlugInData.Save(Doc);
      wire.Id.Object().GripsOn = false;
      bool listening = true;
      // Records the listening flag while the Open command runs, to compare with its value after
      // the command returns.
      StubHost.RunHostCommand("Open", Doc, () => { listening = EventHandling.ListenRhinoObjectChanges; return Result.Success; });
      Assert.False(listening);
      Assert.True(EventHandling.ListenRhinoObjectChanges);
      Assert.False(wire.Id.Object().GripsOn);
      StubHost.RaiseIdle();
      // Grips are switched on only when the idle event is raised, not at the end of Open.
      Assert.True(wire.Id.Object().GripsOn);
    }

    [Fact]
    public void A_wire_archive_copied_to_another_object_drops_the_curve_and_solid_ids()
    {
      var wire = DrawWire("BondWire", "0,0,0", "10,0,0");
      PlugInData.Save(Doc);
      Guid copy = Guid.Empty;
      Unheard(() =>
      {
        copy = Doc.Objects.AddPolyline(new Polyline { new Point3d(0, 3, 0), new Point3d(10, 3, 0) });
        var attributes = Doc.Objects.FindId(copy).Attributes.Duplicate();
        // Copies the wire's data dictionary onto an unrelated polyline, as a copy-paste of
        // attributes would.
        attributes.UserDictionary.Set("IxviRiaWireDef", wire.Id.Object().Attributes.UserDictionary.GetDictionary("IxviRiaWireDef"));
        Doc.Objects.ModifyAttributes(Doc.Objects.FindId(copy), attributes, true);
      });
      var copied = PlugInData.Load<WireDef>(copy);
      // The copy's data no longer points at the original's curve and solid, while the original
      // keeps its curve id.
      Assert.Null(copied.WireCrvId);
      Assert.Null(copied.WirePolysrfId);
      Assert.Equal(wire.WireCrvId, PlugInData.Load<WireDef>(wire.Id).WireCrvId);
    }

    [Fact]
    public void The_layout_is_found_from_its_curve_layer_and_from_its_parent_layer()
    {
      var wire = DrawWire("BondWire", "0,0,0", "10,0,0");
      PlugInData.Save(Doc);
      // The layout data is stored on the WireDef layer.
      var layout = PlugInData.Load<WireLayout>(wire.Id.Object().Layer().Id, Doc);
      Assert.Equal(layout.Id, WireLayout.AssociatedLayout(Doc, wire.WireCrvId.Object().Layer()).Id);
      // The current layer is the parent of the layout layers, so the same layout is found from
      // there and from the sibling curve layer.
      Assert.Equal(layout.Id, WireLayout.AssociatedLayout(Doc, Doc.Layers.CurrentLayer).Id);
      Assert.Null(WireLayout.AssociatedLayout(Doc, Doc.Layers[Doc.Layers.Add(new Layer { Name = "Other" })]));
    }
  }
}
