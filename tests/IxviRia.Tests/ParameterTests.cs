/*
 * Tests the parameter commands on drawn wires: layout parameters, feet, loops and copying between
 * wires, plus how combo boxes show varying values. Each test draws wires and saves their plug-in
 * data. It then queues dialog actions with Answer and selection input with Type, runs the command
 * and reloads the saved WireDef to check the result. A new curve geometry object after a command
 * shows that the wire was rebuilt.
 */
using System.Linq;
using BrataLix;
using Eto.Drawing;
using Eto.Forms;
using Rhino.Commands;
using Rhino.Geometry;
using Rhino.UI;

namespace IxviRia.Tests
{
  public class ParameterTests : TestHost
  {
    /// <summary>
    /// Radius of the wire's pipe surface, used to check the applied diameter.
    /// </summary>
    static double PipeRadius(WireDef wire) => ((Brep)wire.WirePolysrfId.Object().Geometry).PipeRadius;
    /// <summary>
    /// Curve geometry object, compared by reference to tell whether the wire was rebuilt.
    /// </summary>
    static object Curve(WireDef wire) => wire.WireCrvId.Object().Geometry;

    [Fact]
    public void LayoutParameters_sets_the_diameter_of_every_wire_and_refuses_bad_input()
    {
      var wires = new[] { DrawWire("BondWire", "0,0,0", "10,0,0"), DrawWire("BondWire", "0,5,0", "10,5,0") };
      TextBox dia = null;
      Answer(dialog =>
      {
        var inputs = Inputs(dialog);
        // Input 4 depends on the cross-section in input 3: Polygonal enables inputs 4 and 5 but
        // not 6.
        Assert.False(inputs[4].Enabled);
        Assert.True(EtoStandIn.Edit(inputs[3], "Polygonal"));
        Assert.True(inputs[4].Enabled && inputs[5].Enabled && !inputs[6].Enabled);
        Assert.True(EtoStandIn.Edit(inputs[3], "Circular"));
        dia = (TextBox)inputs[1];
        // Each bad diameter colours the box red with the validator message, and Apply leaves the
        // wires at the default 0.375.
        foreach (var bad in new[] { "0", "thin" })
        {
          EtoStandIn.Edit(dia, bad);
          Assert.Equal(Colors.Red, dia.TextColor);
          Assert.Equal(bad == "0" ? "Value must be larger than 0." : "Value must be numeric.", dia.ToolTip);
          Click("Apply")(dialog);
          Assert.Equal(0.375, wires[0].LayoutPars.Dia);
        }
        Edit("OK", (2, "0.5"))(dialog);
      });
      Assert.Equal(Result.Success, Run("LayoutParameters"));
      // The tooltip returns to its label once the text parses.
      Assert.Equal("Wire diameter", dia.ToolTip);
      // A diameter of 0.5 gives a pipe radius of 0.25 on both wires and is stored in the
      // LayoutPars archive on the WireDef layer.
      Assert.All(wires, w => Assert.Equal(0.25, PipeRadius(w)));
      PlugInData.Save(Doc);
      var layoutData = Doc.Layers.Single(l => l.Name == "WireDef").UserDictionary.GetDictionary("IxviRiaWireLayout");
      Assert.Equal(0.5, layoutData.GetDictionary("LayoutPars").GetDouble("Dia"));
    }

    [Fact]
    public void FootParameters_edits_the_feet_by_row_and_keeps_varying_values()
    {
      var two = DrawWire("BondWire", "0,0,0", "10,0,0");
      var four = DrawWire("StitchWire", "0,5,0", "5,5,0", "10,10,0", "15,10,0");
      // Only the two-foot wire's source rotation differs, so that row shows varies.
      two.Feet[0].Rot = 5;
      PlugInData.Save(Doc);
      var (twoCurve, fourCurve) = (Curve(two), Curve(four));
      Doc.Objects.UnselectAll();
      Type($"{two.Id} {four.Id}");
      Answer(dialog =>
      {
        // Rows are matched by role: the two-foot wire's second foot shares the Destination row
        // with the four-foot wire's last foot.
        Assert.Equal(new[] { "Source Foot:", "Stitch Foot 1:", "Stitch Foot 2:", "Destination Foot:" },
          EtoStandIn.Controls(dialog).OfType<Label>().Select(l => l.Text).Where(t => t.EndsWith("Foot:") || t.StartsWith("Stitch")));
        var inputs = Inputs(dialog);
        Assert.Equal("varies", ((ComboBox)inputs[0]).Text);
        // A sequence that does not strictly increase is refused in the field.
        EtoStandIn.Edit(inputs[11], "3 1");
        Assert.False(((ValidationComboBox<double[]>)inputs[11]).TryParseSuccess);
        Assert.Equal("Sequence of values must be strictly increasing.", inputs[11].ToolTip);
        // 15 typed into the destination rotation reaches the last foot of both wires; the other
        // rows keep their values, including the varying source rotation.
        Edit("Apply", (10, "15"))(dialog);
        Click("Close")(dialog);
      });
      Assert.Equal(Result.Success, Run("FootParameters"));
      two = PlugInData.Load<WireDef>(two.Id);
      four = PlugInData.Load<WireDef>(four.Id);
      Assert.Equal(15, two.Feet[1].Rot);
      Assert.Equal(15, four.Feet[3].Rot);
      Assert.Equal(0, four.Feet[2].Rot);
      Assert.Equal((5.0, 0.0), (two.Feet[0].Rot, four.Feet[0].Rot));
      Assert.Equal("-18 -10 0 13", four.Feet[3].SPParsStr);
      Assert.NotSame(twoCurve, Curve(two));
      Assert.NotSame(fourCurve, Curve(four));
    }

    [Fact]
    public void LoopParameters_shows_varying_heights_and_sets_the_typed_one()
    {
      var a = DrawWire("BondWire", "0,0,0", "10,0,0");
      var b = DrawWire("BondWire", "0,5,0", "10,5,0");
      // Wire a differs in height and height reference, so both fields show varies, and the height
      // list holds varies followed by the sorted heights.
      a.Loops[0].Height = 2;
      a.Loops[0].HeightRef = HeightRef.Dest;
      PlugInData.Save(Doc);
      var curve = Curve(b);
      Doc.Objects.UnselectAll();
      Type($"{a.Id} {b.Id}");
      Answer(dialog =>
      {
        var height = (ComboBox)Inputs(dialog)[0];
        Assert.Equal("varies", height.Text);
        Assert.Equal(new[] { "varies", "2", "3" }, height.DataStore.Cast<string>());
        Assert.Equal("varies", ((DropDown)Inputs(dialog)[1]).SelectedValue);
        // Only the height is typed; the untouched varies reference keeps each wire's own value.
        Edit("OK", (1, "4"))(dialog);
      });
      Assert.Equal(Result.Success, Run("LoopParameters"));
      (a, b) = (PlugInData.Load<WireDef>(a.Id), PlugInData.Load<WireDef>(b.Id));
      Assert.Equal((4.0, 4.0), (a.Loops[0].Height, b.Loops[0].Height));
      Assert.Equal((HeightRef.Dest, HeightRef.Source), (a.Loops[0].HeightRef, b.Loops[0].HeightRef));
      Assert.NotSame(curve, Curve(b));
    }

    [Fact]
    public void CopyParameters_copies_the_checked_parameters_from_one_wire_to_others()
    {
      var source = DrawWire("BondWire", "0,0,0", "10,0,0");
      var dest = DrawWire("StitchWire", "0,5,0", "5,5,0", "10,10,0", "15,10,0");
      var same = DrawWire("BondWire", "0,9,0", "10,9,0");
      source.Feet[0].Rot = 7;
      source.DestFoot.Rot = 9;
      source.Loops[0].Height = 5;
      source.Loops[0].ShiftA = 30;
      PlugInData.Save(Doc);
      var sameCurveObject = same.WireCrvId.Object();
      // The first pass cancels and must leave dest unchanged; the second confirms.
      var steps = new[] { "Cancel", "OK" };
      foreach (var step in steps)
      {
        Doc.Objects.UnselectAll();
        Type(source.Id.ToString(), $"{dest.Id} {source.Id}");
        Answer(dialog =>
        {
          // With a two-foot source the Stitch option is disabled and unchecked.
          var stitch = Inputs(dialog).OfType<CheckBox>().Single(c => c.Text == "Stitch");
          Assert.False(stitch.Enabled);
          Assert.False(stitch.Checked);
          Click(step)(dialog);
        });
        Assert.Equal(step == "Cancel" ? Result.Cancel : Result.Success, Run("CopyParameters"));
        dest = PlugInData.Load<WireDef>(dest.Id);
        Assert.Equal(step == "Cancel" ? 0 : 7, dest.Feet[0].Rot);
      }
      Assert.True(Views.CopyWireParsDialog.StitchCheckBox.Enabled);
      // Source and destination rotations go to the first and last feet, the stitch feet keep 0,
      // and every loop takes the source loop's height and shift.
      Assert.Equal((0.0, 0.0, 9.0), (dest.Feet[1].Rot, dest.Feet[2].Rot, dest.Feet[3].Rot));
      Assert.All(Enumerable.Range(0, 3), m => Assert.Equal((5.0, 30.0), (dest.Loops[m].Height, dest.Loops[m].ShiftA)));

      source = PlugInData.Load<WireDef>(source.Id);
      source.Feet[0].Rot = 0;
      source.DestFoot.Rot = 0;
      source.Loops[0].Height = 3;
      source.Loops[0].ShiftA = 40;
      PlugInData.Save(Doc);
      Doc.Objects.UnselectAll();
      // Source values are reset and copied onto a wire that already has them; the curve object
      // stays the same, so the unchanged wire is not rebuilt.
      Type(source.Id.ToString(), same.Id.ToString());
      Answer(Click("OK"));
      Assert.Equal(Result.Success, Run("CopyParameters"));
      Assert.Same(sameCurveObject, same.WireCrvId.Object());

      Doc.Objects.UnselectAll();
      // Picking the source as its only target cancels the command.
      Type(source.Id.ToString(), source.Id.ToString());
      Assert.Equal(Result.Cancel, Run("CopyParameters"));
    }

    [Fact]
    public void SetVariesOrUniqeValue_shows_a_single_value_or_varies_first_in_the_sorted_list()
    {
      // One entry shows as the value itself; two distinct entries show varies, which is inserted
      // first before the sorted values.
      var box = new ValidationComboBox<double> { DataStore = new[] { "3" } };
      box.SetVariesOrUniqeValue("varies");
      Assert.Equal("3", box.Text);
      box.DataStore = new[] { "3", "2" };
      box.SetVariesOrUniqeValue("varies");
      Assert.Equal("varies", box.Text);
      Assert.Equal(new[] { "varies", "2", "3" }, box.DataStore.Cast<string>());
    }
  }
}
