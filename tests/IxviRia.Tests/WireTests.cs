/*
 * Tests for drawing wires and for the layers, curves, solids and stored data this produces. Wires
 * are drawn through typed points with the layout dialogs answered, and then changed through
 * LayoutPars or foot settings and rebuilt with UpdateWire. The tests check layer structure,
 * control-point counts, foot settings, unlinked copies, WireDef validity after moves and edits,
 * and solid cross-sections.
 */
using System;
using System.Linq;
using BrataLix;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;

namespace IxviRia.Tests
{
  public class WireTests : TestHost
  {
    [Fact]
    public void BondWire_creates_a_layout_and_the_wire_with_its_curve_and_solid()
    {
      Answer(Click("Create New Layout"), Click("OK"));
      Type("0,0,0", "10,0,0");
      Assert.Equal(Result.Success, Run("BondWire"));
      // The first wire needs a layout, so both layout dialogs open. The second wire below needs
      // none.
      Assert.Equal(new[] { "Create New Layout?", "Layout Parameters" }, Shown);

      var layers = Doc.Layers.ToDictionary(l => l.Name);
      Assert.Equal(Doc.Layers.CurrentLayer.Id, layers["WireDef"].ParentLayerId);
      Assert.All(new[] { "WireCrv", "WirePolysrf" }, name =>
      {
        Assert.Equal(Doc.Layers.CurrentLayer.Id, layers[name].ParentLayerId);
        // The curve and solid layers are locked, but the WireDef layer is not checked.
        Assert.True(layers[name].IsLocked);
      });
      var wireObj = (CurveObject)Doc.Objects.Single(o => o.Attributes.LayerIndex == layers["WireDef"].Index);
      wireObj.CurveGeometry.TryGetPolyline(out Polyline polyline);
      Assert.Equal(new[] { new Point3d(0, 0, 0), new Point3d(10, 0, 0) }, polyline);
      var curve = (NurbsCurve)Doc.Objects.Single(o => o.Attributes.LayerIndex == layers["WireCrv"].Index).Geometry;
      // A two-point BondWire gives a curve with 11 control points.
      Assert.Equal(11, curve.Points.Count);
      AssertNear(new Point3d(-0.45, 0, 0.09375), curve.Points[0]);
      var pipe = (Brep)Doc.Objects.Single(o => o.Attributes.LayerIndex == layers["WirePolysrf"].Index).Geometry;
      Assert.Equal(0.1875, pipe.PipeRadius);
      // Same shows that the pipe is built on the very curve object stored on the WireCrv layer.
      Assert.Same(curve, pipe.Rail);

      PlugInData.Save(Doc);
      // The per-object and per-layer dictionaries only exist after PlugInData.Save.
      Assert.True(wireObj.Attributes.UserDictionary.TryGetDictionary("IxviRiaWireDef", out _));
      Assert.True(Doc.Objects.Single(o => o.Geometry == curve).Attributes.UserDictionary.TryGetDictionary("IxviRiaWireCrv", out _));
      Assert.True(Doc.Objects.Single(o => o.Geometry == pipe).Attributes.UserDictionary.TryGetDictionary("IxviRiaWirePolysrf", out _));
      Assert.True(layers["WireDef"].UserDictionary.TryGetDictionary("IxviRiaWireLayout", out _));
      var loaded = PlugInData.Load<WireDef>(wireObj);
      Assert.Equal(2, loaded.Feet.Count);
      Assert.Equal(1, loaded.Loops.Count);

      Shown.Clear();
      Type("0,5,0", "10,5,0");
      Assert.Equal(Result.Success, Run("BondWire"));
      Assert.Empty(Shown);
      Assert.Equal(2, Doc.Objects.Count(o => o.Attributes.LayerIndex == layers["WireDef"].Index));
      // Drawing again reuses the layout, so no second WireDef layer appears.
      Assert.Single(Doc.Layers, l => l.Name.StartsWith("WireDef"));
    }
  
    [Fact]
    public void StitchWire_with_four_points_has_four_feet_and_three_loops_with_the_templates_stitch_feet()
    {
      var wire = DrawWire("StitchWire", "0,0,0", "5,0,0", "10,5,0", "15,5,0");
      Assert.Equal(4, wire.Feet.Count);
      Assert.Equal(3, wire.Loops.Count);
      // Both inner feet of a four-point stitch wire use Bisector rotation.
      Assert.Equal(RotRef.Bisector, wire.Feet[1].RotRef);
      Assert.Equal(RotRef.Bisector, wire.Feet[2].RotRef);
      Assert.Equal("-14 -4 0 4 14", wire.Feet[2].SPParsStr);
      // 27 control points, written as seven terms for the four feet and three loops in turn.
      Assert.Equal(4 + 3 + 5 + 3 + 5 + 3 + 4, ((NurbsCurve)wire.WireCrvId.Object().Geometry).Points.Count);
    }

    [Fact]
    public void Drawing_cancels_when_no_layout_is_wanted_and_without_points()
    {
      Answer(Click("Cancel"));
      // Cancelling Create New Layout ends the command before any layer is added.
      Assert.Equal(Result.Cancel, Run("StitchWire"));
      Assert.Single(Doc.Layers);

      Answer(Click("Create New Layout"), Click("OK"));
      Type("");
      // An empty point input cancels the command without adding objects. Only objects are checked,
      // so the layout layers may remain.
      Assert.Equal(Result.Cancel, Run("BondWire"));
      Assert.Empty(Doc.Objects);
    }

    [Theory]
    [InlineData("UnlinkedWireDef", "WireDef")]
    [InlineData("UnlinkedWireCrv", "WireCrv")]
    [InlineData("UnlinkedWirePolysrf", "WirePolysrf")]
    public void Unlinked_copies_go_to_one_unlinked_layer_beside_the_wires_layer_without_plug_in_data(string command, string layerName)
    {
      var wire = DrawWire("BondWire", "0,0,0", "10,0,0");
      PlugInData.Save(Doc);
      var source = Doc.Objects.Single(o => o.Layer().Name == layerName);
      // Two runs on the same wire must reuse one unlinked layer.
      for (int i = 0; i < 2; i++)
      {
        Doc.Objects.UnselectAll();
        Type(wire.Id.ToString());
        Assert.Equal(Result.Success, Run(command));
      }
      var unlinked = Doc.Layers.Single(l => l.Name == layerName + " - unlinked");
      Assert.Equal(source.Layer().ParentLayerId, unlinked.ParentLayerId);
      var copies = Doc.Objects.Where(o => o.Attributes.LayerIndex == unlinked.Index).ToList();
      Assert.Equal(2, copies.Count);
      Assert.All(copies, c => Assert.Equal(source.Geometry.GetType(), c.Geometry.GetType()));
      PlugInData.Save(Doc);
      // The copies carry no plug-in data once it has been saved.
      Assert.All(copies, c => Assert.Equal(0, c.Attributes.UserDictionary.Count));

      Doc.Objects.UnselectAll();
      // Typing an object of another kind makes the command cancel. For the WireDef case that is
      // the wire's curve, and for the others it is the wire itself.
      Type(source.Id == (Guid)wire.Id ? wire.WireCrvId.ToString() : source.Id.ToString());
      Assert.Equal(Result.Cancel, Run(command));
    }

    [Fact]
    public void IsWireDef_holds_for_a_moved_wire_and_not_for_an_edited_shape()
    {
      var wire = DrawWire("StitchWire", "0,0,0", "5,0,0", "5,5,0");
      PlugInData.Save(Doc);
      // The map (x,y,z) to (y+7, -x, z+1) turns by -90° about Z and shifts, so segment lengths
      // stay the same and the wire stays valid.
      Doc.Objects.Transform(wire.Id, p => new Point3d(p.Y + 7, -p.X, p.Z + 1));
      Assert.True(WireDef.IsWireDef(wire.Id, out var moved));
      Assert.True(moved.IsValidWireDef);

      // The first segment grows from 5 to 6, so the data is still recognised as a WireDef but no
      // longer valid.
      Doc.Objects.Replace(wire.Id, new Polyline { new Point3d(0, 0, 0), new Point3d(6, 0, 0), new Point3d(6, 5, 0) });
      Assert.False(WireDef.IsWireDef(wire.Id, out var edited));
      Assert.True(edited.IsWireDef);
      Assert.False(edited.IsValidWireDef);
    }

    [Fact]
    public void A_second_layout_under_the_same_layer_gets_numbered_layer_names()
    {
      WireLayout.NewLayout(Doc, Doc.Layers.CurrentLayer);
      var second = WireLayout.NewLayout(Doc, Doc.Layers.CurrentLayer);
      // The second layout under the same parent numbers all three layer names with 2.
      Assert.Equal("WireDef 2", second.WireDefLayer.Name);
      Assert.Equal("WireCrv 2", second.WireCrvLayer.Name);
      Assert.Equal("WirePolysrf 2", second.WirePolysrfLayer.Name);
    }

    [Fact]
    public void A_ball_bond_source_foot_stays_on_its_point_and_rises_by_the_loop_height()
    {
      // Input 1 of the Layout Parameters dialog is set to Ball bond before OK.
      Answer(Click("Create New Layout"), Edit("OK", (1, "Ball bond")));
      Type("0,0,0", "10,0,0", "");
      Assert.Equal(Result.Success, Run("BondWire"));
      var wire = PlugInData.Load<WireDef>(Doc.Objects.First());
      Assert.Equal(BondType.BallBond, wire.LayoutPars.BondType);
      Assert.Equal("0 5 7", wire.Feet[0].SPParsStr);
      var points = ((NurbsCurve)wire.WireCrvId.Object().Geometry).Points;
      AssertNear(new Point3d(0, 0, 0), points[0]);
      AssertNear(new Point3d(0, 0, 1.5), points[1]);
    }

    [Fact]
    public void Snap_to_axis_feet_point_along_the_nearest_axis()
    {
      var wire = DrawWire("BondWire", "0,0,0", "10,3,0");
      var first = ((NurbsCurve)wire.WireCrvId.Object().Geometry).Points[0];
      // A diagonal wire from (0,0) to (10,3) starts off the X axis before snapping.
      Assert.NotEqual(0, first.Y, 6);
      wire.Feet[0].RotRef = RotRef.SnapToAxis;
      wire.Feet[1].RotRef = RotRef.SnapToAxis;
      Assert.True(wire.UpdateWire());
      var points = ((NurbsCurve)wire.WireCrvId.Object().Geometry).Points;
      // (10,3) lies nearer the X axis, so after snapping the first point has Y 0 and the end point
      // keeps Y 3.
      AssertNear(new Point3d(-0.45, 0, 0.09375), points[0]);
      AssertNear(new Point3d(10 - 18 * 0.0375, 3, 0.09375), points[points.Count - 4]);
    }

    [Theory]
    [InlineData((int)DiaDef.EqualArea, 0.2349964)]
    [InlineData((int)DiaDef.Inner, 0.2651650)]
    [InlineData((int)DiaDef.Outer, 0.1875)]
    public void Polygonal_cross_sections_have_a_profile_each_foot_with_the_radius_of_their_diameter_definition(int diaDef, double radius)
    {
      var wire = DrawWire("StitchWire", "0,0,0", "5,0,0", "10,0,0");
      wire.LayoutPars.CrossSection = CrossSection.Polygonal;
      wire.LayoutPars.NumSides = 4;
      wire.LayoutPars.DiaDef = (DiaDef)diaDef;
      Assert.True(wire.UpdateWire());
      var solid = (Brep)wire.WirePolysrfId.Object().Geometry;
      Assert.True(solid.IsSolid);
      // A three-point wire has one profile for each of its three feet.
      Assert.Equal(3, solid.Profiles.Length);
      var curve = (NurbsCurve)wire.WireCrvId.Object().Geometry;
      Assert.True(solid.Profiles[0].TryGetPolyline(out Polyline profile));
      // A closed four-sided polyline repeats its first point, so it has 5 points.
      Assert.Equal(5, profile.Count);
      // The radius is measured from the curve's start point, since profile 0 sits at the first
      // foot.
      Assert.All(profile, p => Assert.Equal(radius, (p - curve.PointAtStart).Length, 6));
    }

    [Fact]
    public void Rectangular_cross_sections_are_as_wide_as_the_layout_width_and_as_high_as_the_diameter()
    {
      var wire = DrawWire("BondWire", "0,0,0", "10,0,0");
      wire.LayoutPars.CrossSection = CrossSection.Rectangular;
      wire.LayoutPars.Width = 1.2;
      Assert.True(wire.UpdateWire());
      var solid = (Brep)wire.WirePolysrfId.Object().Geometry;
      Assert.Equal(2, solid.Profiles.Length);
      Assert.True(solid.Profiles[1].TryGetPolyline(out Polyline rectangle));
      Assert.Equal(1.2, (rectangle[1] - rectangle[0]).Length, 9);
      // The width side is 1.2 and the height side is 0.375, twice the 0.1875 pipe radius.
      Assert.Equal(0.375, (rectangle[2] - rectangle[1]).Length, 9);
    }
  }
}
