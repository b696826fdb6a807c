/*
 * Tests for the wire-template dialog, the document-wide settings and how both are stored. Each
 * test queues one step per dialog in the order the dialogs open. It then runs a command, or drives
 * a properties page or an archive directly, and checks the resulting DocumentData, templates and
 * wires. The Factory Defaults template is checked in three ways: it cannot be renamed or deleted,
 * it is rebuilt from code when read back, and it is where the selection falls after a delete.
 */
using System;
using System.Linq;
using System.Reflection;
using BrataLix;
using Eto.Forms;
using Rhino.Collections;
using Rhino.Commands;
using Rhino.FileIO;
using Rhino.Geometry;
using Rhino.Runtime;
using Rhino.UI;
using RhinoHost;

namespace IxviRia.Tests
{
  public class TemplateTests : TestHost
  {
    /// <summary>
    /// The static DocumentData.DocData accessor, read fresh each time so that it follows any
    /// replacement made while a document is opened.
    /// </summary>
    static DocumentData DocData => DocumentData.DocData;

    /// <summary>
    /// Builds a step for the single-textbox name dialog. When refusal is given, the dialog must
    /// stay open after OK with the refusal text in the box's tooltip, and Cancel then closes it so
    /// the next queued step gets the next dialog.
    /// </summary>
    static Action<Dialog> EnterName(string name, string refusal = null) => dialog =>
    {
      var box = Inputs(dialog).OfType<TextBox>().Single();
      EtoStandIn.Edit(box, name);
      Click("OK")(dialog);
      if (refusal != null)
      {
        Assert.True(EtoStandIn.IsOpen(dialog));
        Assert.Equal(refusal, box.ToolTip);
        Click("Cancel")(dialog);
      }
    };

    [Fact]
    public void WireTemplates_creates_renames_and_deletes_templates()
    {
      string suggested = null;
      // Dialog order: the templates dialog, then the name dialog from New, then one name dialog
      // for each of the three Rename clicks. The first two renames are refused and the third
      // renames Template 1 to Gold.
      Answer(dialog =>
        {
          var templates = (DropDown)Inputs(dialog)[0];
          Assert.Equal("Template 1", templates.SelectedValue);
          Assert.Equal(new[] { "Factory Defaults", "IxviRia 1.0", "Template 1" }, templates.DataStore.Cast<string>());
          Click("New")(dialog);
          Assert.Equal("Template 2", templates.SelectedValue);
          EtoStandIn.Edit(templates, "Template 1");
          foreach (var caption in new[] { "Rename", "Rename", "Rename" }) Click(caption)(dialog);
          // Gold appears only after the third Rename, because the first two name dialogs were
          // cancelled after their refusals.
          Assert.Equal("Gold", templates.SelectedValue);
          // Delete asks for confirmation, which AnswerMessageBoxes answers with Yes. The selection
          // then falls to Factory Defaults, whose inputs and Rename and Delete buttons are
          // disabled.
          Click("Delete")(dialog);
          Assert.Equal("Factory Defaults", templates.SelectedValue);
          Assert.All(Inputs(dialog).Skip(2), input => Assert.False(input.Enabled));
          Assert.False(EtoStandIn.FindButton(dialog, "Rename").Enabled);
          Assert.False(EtoStandIn.FindButton(dialog, "Delete").Enabled);
          Click("Close")(dialog);
        },
        dialog => { suggested = ((TextBox)Inputs(dialog)[0]).Text; Click("OK")(dialog); },
        EnterName("Factory Defaults", "Name already exists."),
        EnterName("", "Name cannot be empty string."),
        EnterName("Gold"));
      AnswerMessageBoxes("Yes");
      Assert.Equal(Result.Success, Run("WireTemplates"));
      Assert.Equal("Template 2", suggested);
      // Gold was deleted, so of the names only the suggested Template 2 is left beside the two
      // built-in ones.
      Assert.Equal(new[] { "Factory Defaults", "IxviRia 1.0", "Template 2" }, DocData.WireTemplates.Keys);
      Assert.Contains("Are you sure to delete this template?", Shown);
      // The template left selected at Close becomes the template for new wires, here Factory
      // Defaults after the delete.
      Assert.Equal("Factory Defaults", DocData.TemplateForNewWires);
    }

    [Fact]
    public void Renaming_the_template_for_new_wires_keeps_it_the_template_for_new_wires()
    {
      // Two Rename clicks use two queued name steps, and only the second sets a new name. The
      // rename must also carry the TemplateForNewWires reference over to Silver.
      Answer(dialog => { Click("Rename")(dialog); Click("Rename")(dialog); Click("Close")(dialog); }, Click("OK"), EnterName("Silver"));
      Assert.Equal(Result.Success, Run("WireTemplates"));
      Assert.Equal("Silver", DocData.TemplateForNewWires);
      Assert.Equal(new[] { "Factory Defaults", "IxviRia 1.0", "Silver" }, DocData.WireTemplates.Keys);
    }

    [Fact]
    public void A_template_edit_changes_that_template_only_and_the_chosen_template_is_used_for_new_wires()
    {
      Answer(dialog =>
      {
        Click("New")(dialog);
        // Input numbers are 1-based as Edit counts them, and the null caption leaves the dialog
        // open for the Close click.
        Edit(null, (9, "12"), (2, "true"), (14, "high"))(dialog);
        Click("Close")(dialog);
      }, Click("OK"));
      Assert.Equal(Result.Success, Run("WireTemplates"));
      Assert.Equal("Template 2", DocData.TemplateForNewWires);
      Assert.Equal(12, DocData.WireTemplates["Template 2"].StitchFoot.Rot);
      Assert.Equal(3, DocData.WireTemplates["Template 2"].Loop.Height);
      // Template 1 keeps its stitch-foot rotation of 0, which shows that the edit reached Template
      // 2 only.
      Assert.Equal(0, DocData.WireTemplates["Template 1"].StitchFoot.Rot);

      var wire = DrawWire("StitchWire", "0,0,0", "5,0,0", "10,5,0");
      // The middle foot of a three-point StitchWire takes its rotation from the selected
      // template's stitch foot.
      Assert.Equal(12, wire.Feet[1].Rot);
    }

    [Fact]
    public void From_wire_takes_a_wires_values_and_Apply_to_wires_writes_the_template_into_wires()
    {
      var wire = DrawWire("BondWire", "0,0,0", "10,0,0");
      var other = DrawWire("BondWire", "0,5,0", "10,5,0");
      wire.Loops[0].Height = 6;
      wire.DestFoot.Rot = 20;
      // Writes the in-memory height and rotation changes into the wire's object data, so the
      // command reads the edited values.
      PlugInData.Save(Doc);
      var otherCurve = other.WireCrvId.Object();
      // With nothing preselected, the two typed ids answer the object picks of From wire and Apply
      // to wires.
      Doc.Objects.UnselectAll();
      Type(wire.Id.ToString(), other.Id.ToString());
      Answer(dialog =>
      {
        Click("From wire")(dialog);
        Assert.Equal("6", ((ComboBox)Inputs(dialog)[14]).Text);
        Click("Apply to wires")(dialog);
        Click("Close")(dialog);
      }, Click("OK"), Click("OK"));
      Assert.Equal(Result.Success, Run("WireTemplates"));
      Assert.Equal((6.0, 20.0), (DocData.WireTemplates["Template 1"].Loop.Height, DocData.WireTemplates["Template 1"].DestFoot.Rot));
      other = PlugInData.Load<WireDef>(other.Id);
      Assert.Equal((6.0, 20.0), (other.Loops[0].Height, other.Feet[1].Rot));
      // A different curve object means the other wire was rebuilt, not just given new data.
      Assert.NotSame(otherCurve, other.WireCrvId.Object());
    }

    [Fact]
    public void Document_data_is_written_with_the_document_and_read_back_when_it_is_opened()
    {
      DocData.WireTemplates.Add("Gold", DocData.WireTemplates["Template 1"].CloneArchivable());
      DocData.WireTemplates["Gold"].Loop.Height = 7;
      // Factory Defaults is changed here only to show that the change does not survive the round
      // trip.
      DocData.WireTemplates[DocumentData.FACTORY_DEFAULTS].Loop.Height = 9;
      (DocData.Up, DocData.DrawWireCrv, DocData.DrawWirePolysrf, DocData.KeepWirePointsOn) = (-Vector3d.YAxis, false, true, false);
      var written = StubHost.WriteDocument(Host.PlugIn, Doc, new FileWriteOptions());
      // A geometry-only write carries no document data, so the archive's dictionary reads back as
      // null.
      Assert.Null(new BinaryArchiveReader(StubHost.WriteDocument(Host.PlugIn, Doc, new FileWriteOptions { WriteGeometryOnly = true })).ReadDictionary());

      StubHost.OpenDocument(Host.PlugIn, written, false);
      Assert.Equal(7, DocData.WireTemplates["Gold"].Loop.Height);
      // The height comes back as 3, not 9, because Factory Defaults is built from code on reading.
      Assert.Equal(3, DocData.WireTemplates[DocumentData.FACTORY_DEFAULTS].Loop.Height);
      Assert.Equal((-Vector3d.YAxis, false, true, false), (DocData.Up, DocData.DrawWireCrv, DocData.DrawWirePolysrf, DocData.KeepWirePointsOn));

      var before = DocData;
      // Reading an empty archive in open mode must keep the same DocumentData instance rather than
      // replace it.
      Host.PlugIn.GetType().GetMethod("ReadDocument", BindingFlags.Instance | BindingFlags.NonPublic)
        .Invoke(Host.PlugIn, new object[] { Doc, new BinaryArchiveReader(new BinaryArchiveWriter()), new FileReadOptions { OpenMode = true } });
      Assert.Same(before, DocData);
    }

    [Fact]
    public void A_stored_Factory_Defaults_template_is_skipped_and_rebuilt_from_code()
    {
      var stored = new DocumentData();
      stored.WireTemplates.Add("Custom", WireTemplate.IxviRia_1_0());
      var archive = stored.ToArchive();
      var factory = WireTemplate.FactoryDefaults();
      factory.Loop.Height = 9;
      // Puts a Factory Defaults entry with height 9 straight into the archive, bypassing
      // ToArchive.
      archive.GetDictionary("WireTemplates").Set(DocumentData.FACTORY_DEFAULTS, factory);
      var read = new DocumentData();
      read.FromArchive(archive);
      // Factory Defaults stays first and keeps its code-built height of 3, while the stored custom
      // template is kept.
      Assert.Equal(new[] { DocumentData.FACTORY_DEFAULTS, "Custom" }, read.WireTemplates.Keys);
      Assert.Equal(3, read.WireTemplates[DocumentData.FACTORY_DEFAULTS].Loop.Height);
    }

    [Fact]
    public void The_properties_page_applies_the_up_direction_and_drawing_options_and_cancel_restores()
    {
      var wire = DrawWire("BondWire", "0,0,0", "10,0,0");
      PlugInData.Save(Doc);
      var page = StubHost.DocumentPropertiesPages(Host.PlugIn, Doc).Single();
      var inputs = EtoStandIn.Inputs((Container)page.PageControl);
      Assert.Equal("+Z", ((DropDown)inputs[0]).SelectedValue);
      // All checkboxes start checked and the up direction starts at +Z.
      Assert.All(inputs.Skip(1), c => Assert.True(((CheckBox)c).Checked));
      EtoStandIn.Edit(inputs[0], "-Y");
      Assert.True(page.OnApply());
      Assert.Equal(-Vector3d.YAxis, DocData.Up);
      wire = PlugInData.Load<WireDef>(wire.Id);
      AssertNear(new Point3d(-0.45, -0.09375, 0), ((NurbsCurve)wire.WireCrvId.Object().Geometry).Points[0]);

      // The third input is the DrawWirePolysrf checkbox, the same order as the tuple written at
      // the start of the storage test.
      EtoStandIn.Edit(inputs[2], "false");
      page.OnApply();
      Assert.DoesNotContain(Doc.Objects, o => o.Geometry is Brep);
      // Turning solids off deletes every Brep and clears the wire's PolysrfId to Guid.Empty.
      Assert.Equal(Guid.Empty, wire.Id.Object().Attributes.UserDictionary.GetDictionary("IxviRiaWireDef").GetGuid("PolysrfId"));

      // Cancel goes back to the values from when the page opened, even after two Applies.
      page.OnCancel();
      Assert.Equal((Vector3d.ZAxis, true), (DocData.Up, DocData.DrawWirePolysrf));
    }

    [Fact]
    public void Name_validation_and_the_suggested_name_of_a_new_template()
    {
      var validator = new NewNameValidator { ExistingNames = { "Gold" } };
      Assert.False(validator.Validator("", out _, out string empty));
      Assert.Equal("Name cannot be empty string.", empty);
      Assert.False(validator.Validator("Gold", out _, out string taken));
      Assert.Equal("Name already exists.", taken);
      // Names are compared case-sensitively, so gold is accepted next to Gold.
      Assert.True(validator.Validator("gold", out string name, out _));
      Assert.Equal("gold", name);

      // DocData keeps its templates across both passes. In the second pass Gold 3 and Gold 4 both
      // exist, so the suggestion from the selected Gold 3 skips on to Gold 5.
      foreach (var (existing, expected) in new[] { ("Gold 3", "Gold 4"), ("Gold 4", "Gold 5") })
      {
        DocData.WireTemplates.Add(existing, WireTemplate.FactoryDefaults());
        DocData.TemplateForNewWires = "Gold 3";
        string suggested = null;
        // New opens the name dialog, whose suggested text is read and then cancelled, so no
        // template is added.
        Answer(dialog => { Click("New")(dialog); Click("Close")(dialog); }, dialog => { suggested = ((TextBox)Inputs(dialog)[0]).Text; Click("Cancel")(dialog); });
        Run("WireTemplates");
        Assert.Equal(expected, suggested);
      }
    }
  }
}
