/*
 * Tests the shared library parts the plug-in builds on. They cover number parsing and validation,
 * the validating text and combo boxes, ObjId equality, archiving of lists and clones, and
 * PlugInData storage on objects and layers. They also cover temporary unlocking, undo and redo,
 * change notification and the custom dialogs. Dialog tests queue actions with Answer before the
 * code under test shows its dialogs. Note is a small IPlugInData type used to exercise PlugInData.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using BrataLix;
using Eto.Drawing;
using Eto.Forms;
using LanmeBex;
using Rhino;
using Rhino.Collections;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.UI;

namespace IxviRia.Tests
{
  /// <summary>Plug-in data as a plug-in declares it, for the PlugInData tests.</summary>
  public class Note : ChangeTracking, IPlugInData
  {
    /// <summary>
    /// Backing field; FromArchive assigns it directly, so loading bypasses SetAndNotify.
    /// </summary>
    string text;
    public ObjId Id { get; set; }
    public RhinoDoc Doc { get; set; }
    /// <summary>
    /// SetAndNotify is what the change test relies on: assigning the same text again leaves
    /// IsChanged false.
    /// </summary>
    public string Text { get => text; set => SetAndNotify(ref text, value); }
    /// <summary>
    /// Only Text is archived; Id and Doc are not stored, and the tests see Doc set again by Load.
    /// </summary>
    public ArchivableDictionary ToArchive() { var d = new ArchivableDictionary(); d.Set("Text", text); return d; }
    public void FromArchive(ArchivableDictionary archive) => text = archive.GetString("Text");
  }

  public class LibraryTests : TestHost
  {
    [Fact]
    public void README_example_validates_a_diameter_as_it_is_typed()
    {
      EtoStandIn.Initialize();
      // The validator's TryParse becomes the box's parse delegate, so each Text change is parsed
      // again and updates colour, tooltip and result.
      var diameter = new ValidationTextBox<double> { TryParse = new ParseAndValidateNumber<double> { LargerThan = 0 }.TryParse };
      diameter.Text = "0";
      Assert.False(diameter.TryParseSuccess);
      // A failed parse colours the text red and shows the validator's message as the tooltip.
      Assert.Equal(Colors.Red, diameter.TextColor);
      Assert.Equal("Value must be larger than 0.", diameter.ToolTip);
      diameter.Text = "0.5";
      Assert.True(diameter.TryParseSuccess);
      Assert.Equal(0.5, diameter.TryParseResult);
    }

    [Fact]
    public void ParseAndValidateNumber_checks_type_inclusive_and_exclusive_bounds_in_order()
    {
      // Min and Max are inclusive: 3 and 5 pass, while 2 and 6 fail.
      var whole = new ParseAndValidateNumber<int> { Min = 3, Max = 5 };
      Assert.True(whole.TryParse("3", out int three, out _) && whole.TryParse("5", out _, out _));
      Assert.Equal(3, three);
      // For int, a decimal is rejected as not whole before any range check.
      Assert.Equal((false, "Value must be whole number."), (whole.TryParse("3.5", out _, out string m1), m1));
      Assert.Equal((false, "Minimum value is 3."), (whole.TryParse("2", out _, out string m2), m2));
      Assert.Equal((false, "Maximum value is 5."), (whole.TryParse("6", out _, out string m3), m3));

      // Checks run in order: numeric, Min, LargerThan, LowerThan. -1 fails on Min before
      // LargerThan is reached, and 0 passes Min but fails the exclusive LargerThan.
      var open = new ParseAndValidateNumber<double> { Min = 0, LargerThan = 0, LowerThan = 1 };
      Assert.True(open.TryParse("0.5", out double half, out _));
      Assert.Equal(0.5, half);
      Assert.Equal((false, "Value must be numeric."), (open.TryParse("x", out _, out string m4), m4));
      Assert.Equal((false, "Minimum value is 0."), (open.TryParse("-1", out _, out string m5), m5));
      Assert.Equal((false, "Value must be larger than 0."), (open.TryParse("0", out _, out string m6), m6));
      Assert.Equal((false, "Value must be lower than 1."), (open.TryParse("1", out _, out string m7), m7));

      // float is not a supported type, so even "1" is refused.
      Assert.Equal((false, "Only whole and decimal numbers are supported."), (new ParseAndValidateNumber<float>().TryParse("1", out _, out string m8), m8));
    }

    [Fact]
    public void ObjId_equals_by_object_id_and_maps_empty_ids_to_null()
    {
      // ObjId converts implicitly from a Guid, a document object and an ObjRef; all three compare
      // equal and hash alike when they name the same object.
      var id = Doc.Objects.AddPolyline(new Polyline { new Point3d(0, 0, 0), new Point3d(1, 0, 0) });
      var obj = Doc.Objects.FindId(id);
      ObjId fromGuid = id, fromObject = obj, fromRef = new ObjRef(id);
      Assert.True(fromGuid == fromObject && fromObject.Equals(fromRef) && fromGuid.GetHashCode() == fromRef.GetHashCode());
      // Object() resolves the id back to the very same document object instance.
      Assert.Same(obj, fromGuid.Object());
      // An empty Guid becomes a null ObjId and a null ObjId becomes Guid.Empty, so null and empty
      // ids compare equal.
      Assert.Null((ObjId)Guid.Empty);
      Assert.Equal(Guid.Empty, (Guid)(ObjId)null);
      Assert.True((ObjId)null == (ObjId)Guid.Empty);
      Assert.False(fromGuid == null);
    }

    [Fact]
    public void Archivables_and_vector_lists_round_trip_in_order_and_clones_share_nothing()
    {
      // Arrays of archivables and of vectors are each stored under one key and read back in their
      // original order.
      var loops = new[] { new Loop { Height = 1, SPParsStr = "1" }, new Loop { Height = 2, SPParsStr = "2" } };
      var dict = new ArchivableDictionary();
      dict.Set("Loops", loops);
      dict.Set("Vectors", new[] { Vector3d.XAxis, Vector3d.ZAxis });
      Assert.Equal(new[] { 1.0, 2.0 }, dict.GetArchivables<Loop>("Loops").Select(l => l.Height));
      Assert.Equal(new[] { Vector3d.XAxis, Vector3d.ZAxis }, dict.GetVector3dList("Vectors"));
      // A missing key gives null rather than throwing.
      Assert.Null(dict.GetArchivable<Loop>("Missing"));

      var template = WireTemplate.FactoryDefaults();
      // The clone must not share the nested Loop: changing its height leaves the template at its
      // default height of 3.
      var clone = template.CloneArchivable();
      clone.Loop.Height = 9;
      Assert.NotSame(template.Loop, clone.Loop);
      Assert.Equal(3, template.Loop.Height);
    }

    [Fact]
    public void PlugInData_caches_loads_until_saved_and_keeps_data_on_objects_and_layers()
    {
      // Three notes are registered: one on an object, one on a layer without Doc, and one on a
      // second object with Doc set.
      var objectId = Doc.Objects.AddPolyline(new Polyline { new Point3d(0, 0, 0), new Point3d(1, 0, 0) });
      var other = Doc.Objects.AddPolyline(new Polyline { new Point3d(0, 1, 0), new Point3d(1, 1, 0) });
      var layer = Doc.Layers[Doc.Layers.Add(new Layer { Name = "Notes" })];
      PlugInData.RegisterInstance(new Note { Id = objectId, Text = "on object" });
      PlugInData.RegisterInstance(new Note { Id = layer.Id, Text = "on layer" });
      PlugInData.RegisterInstance(new Note { Id = other, Doc = Doc });
      // Before Save, Load returns the registered instance itself, the same object on each call.
      Assert.Same(PlugInData.Load<Note>(objectId), PlugInData.Load<Note>(objectId));

      PlugInData.Save(Doc);
      // After Save the second object carries no IxviRiaNote dictionary, even though a note was
      // registered for it.
      Assert.False(Doc.Objects.FindId(other).Attributes.UserDictionary.TryGetDictionary("IxviRiaNote", out _));
      var loaded = PlugInData.Load<Note>(objectId);
      Assert.Equal("on object", loaded.Text);
      Assert.Same(Doc, loaded.Doc);
      // A layer id alone finds nothing, while the overload taking the document finds the layer's
      // note.
      Assert.Null(PlugInData.Load<Note>(layer.Id));
      Assert.Equal("on layer", PlugInData.Load<Note>(layer.Id, Doc).Text);
      // LoadAll returns the note stored on the object but not the one on the layer.
      Assert.Equal(new[] { "on object" }, PlugInData.LoadAll<Note>(Doc).Select(n => n.Text));

      // Changing the stored archive's version makes LoadArchive reject it and return null.
      Doc.Objects.FindId(objectId).Attributes.UserDictionary.GetDictionary("IxviRiaNote").Version = 1;
      Assert.Null(PlugInData.LoadArchive<Note>(objectId));

      // DeleteData returns the removed archive, and null on a second call once nothing is left.
      Assert.Equal("on layer", PlugInData.DeleteData<Note>(layer.Id, Doc).GetString("Text"));
      Assert.Null(PlugInData.Load<Note>(layer.Id, Doc));
      Assert.Null(PlugInData.DeleteData<Note>(layer.Id, Doc));
    }

    [Fact]
    public void TemporaryUnlock_unlocks_the_object_and_its_layers_and_restores_them()
    {
      // The parent is locked directly; the child is locked persistently, which shows in
      // GetPersistentLocking while IsLocked stays false.
      var parent = Doc.Layers[Doc.Layers.Add(new Layer { Name = "Parent", IsLocked = true })];
      var child = Doc.Layers.Add("Child", parent.Id);
      child.SetPersistentLocking(true);
      var id = Doc.Objects.AddPolyline(new Polyline { new Point3d(0, 0, 0), new Point3d(1, 0, 0) });
      var obj = Doc.Objects.FindId(id);
      obj.ChangeLayer(child);
      Doc.Objects.Lock(obj, true);
      // A locked object on locked layers cannot be replaced.
      Assert.False(Doc.Objects.Replace(id, new Polyline { new Point3d(0, 0, 0), new Point3d(2, 0, 0) }));

      // TemporaryUnlock returns the action's result and lifts object and layer locks only while it
      // runs; afterwards every lock is back.
      Assert.True(obj.TemporaryUnlock(() => Doc.Objects.Replace(id, new Polyline { new Point3d(0, 0, 0), new Point3d(2, 0, 0) })));
      Assert.True(parent.IsLocked && child.GetPersistentLocking() && !child.IsLocked);
      Assert.True(Doc.Objects.FindId(id).IsLocked);

      // The layer variant also unlocks the parent layer and the child's persistent lock while the
      // action runs.
      bool unlockedInside = LayerGlobalMethods.TemporaryUnlock(Doc, child, () => !parent.IsLocked && !child.GetPersistentLocking());
      Assert.True(unlockedInside);
      Assert.True(parent.IsLocked && child.GetPersistentLocking());
    }

    [Fact]
    public void Undo_and_redo_alternate()
    {
      var state = new List<string>();
      // Constructing UndoRedo registers a record with the document without keeping a reference.
      new UndoRedo(Doc, () => state.Add("undo"), () => state.Add("redo"));
      // The record toggles: an undo enables one redo and a redo enables one undo, so a second call
      // in the same direction returns false and adds nothing to state.
      Assert.True(Doc.Undo());
      Assert.True(Doc.Redo());
      Assert.False(Doc.Redo());
      Assert.True(Doc.Undo());
      Assert.False(Doc.Undo());
      Assert.Equal(new[] { "undo", "redo", "undo" }, state);
    }

    [Fact]
    public void Layers_with_a_refused_name_are_not_added()
    {
      // A duplicate name and an empty name both make Add return null.
      Assert.NotNull(Doc.Layers.Add("Wires"));
      Assert.Null(Doc.Layers.Add("Wires"));
      Assert.Null(Doc.Layers.Add(""));
    }

    [Fact]
    public void Vectors_project_on_a_vector_and_a_plane_and_refuse_a_zero_vector()
    {
      var v = new Vector3d(1, 2, 3);
      // Projection changes the vector in place and returns true: (1,2,3) onto the z axis gives
      // (0,0,3), and onto the plane with normal z gives (1,2,0).
      Assert.True(v.ProjectToVector(new Vector3d(0, 0, 2)));
      Assert.Equal(new Vector3d(0, 0, 3), v);
      Assert.Equal(new Vector3d(1, 2, 0), new Vector3d(1, 2, 3).GetProjectToPlane(new Vector3d(0, 0, 2)));
      var unchanged = new Vector3d(1, 2, 3);
      // With a zero vector both projections return false and leave the vector unchanged.
      Assert.False(unchanged.ProjectToVector(new Vector3d()));
      Assert.False(unchanged.ProjectToPlane(new Vector3d()));
      Assert.Equal(new Vector3d(1, 2, 3), unchanged);
    }

    [Fact]
    public void Changes_are_notified_only_when_a_value_changes_and_children_mark_their_parent_changed()
    {
      var layout = new WireLayout();
      var names = new List<string>();
      layout.PropertyChanged += (s, e) => names.Add(e.PropertyName);
      // IsChanged is cleared first, so the test sees only the changes below.
      layout.IsChanged = false;
      // 0.375 is the current diameter, so setting it again raises no event; 0.5 raises Dia and
      // marks the parent layout changed.
      layout.LayoutPars.Dia = 0.375;
      Assert.Empty(names);
      Assert.False(layout.IsChanged);
      layout.LayoutPars.Dia = 0.5;
      Assert.Equal(new[] { "Dia" }, names);
      Assert.True(layout.IsChanged);
      LayoutParameters seen = null;
      // This handler runs when LayoutPars is replaced and already sees the new object assigned.
      layout.PropertyChanged += (s, e) => seen = layout.LayoutPars;
      var pars = new LayoutParameters();
      layout.LayoutPars = pars;
      Assert.Same(pars, seen);

      var note = new Note();
      note.Text = "a";
      note.AcceptChanges();
      // The same text after AcceptChanges counts as no change.
      note.Text = "a";
      Assert.False(note.IsChanged);
    }

    [Fact]
    public void Validation_boxes_colour_their_text_and_set_values_only_when_edited()
    {
      var values = new List<double>();
      var box = new ValidationComboBox<double> { TryParse = new ParseAndValidateNumber<double>().TryParse, ToolTip = "Height", DataStore = new[] { "varies" }, ValueSetter = values.Add };
      // Setting Text in code to the listed entry varies keeps the text black; typing high then
      // turns it red.
      box.Text = "varies";
      Assert.Equal(Colors.Black, box.TextColor);
      EtoStandIn.Edit(box, "high");
      Assert.Equal((Colors.Red, "Value must be numeric."), (box.TextColor, box.ToolTip));
      // Typing 4 twice calls ValueSetter once, and the tooltip returns to Height.
      EtoStandIn.Edit(box, "4");
      EtoStandIn.Edit(box, "4");
      Assert.Equal((Colors.Black, "Height"), (box.TextColor, box.ToolTip));
      Assert.Equal(new[] { 4.0 }, values);

      var texts = new List<string>();
      // TextSetter gets a text only when it parses and differs from the last one set: 2 once and
      // two never.
      var text = new ValidationTextBox<int> { TryParse = new ParseAndValidateNumber<int>().TryParse, TextSetter = texts.Add };
      EtoStandIn.Edit(text, "2");
      EtoStandIn.Edit(text, "2");
      EtoStandIn.Edit(text, "two");
      Assert.Equal(new[] { "2" }, texts);
    }

    [Fact]
    public void A_custom_message_box_returns_the_clicked_caption_or_nothing()
    {
      // The first dialog is answered by clicking Later; the second is closed by its abort button,
      // which yields an empty string.
      Answer(Click("Later"), dialog => dialog.AbortButton.PerformClick());
      Assert.Equal("Later", new CustomMessageBox("Now?", "Now", "Later").Show());
      Assert.Equal("", new CustomMessageBox("Now?", "Now", "Later").Show());
    }

    [Fact]
    public void A_single_line_entry_closes_on_OK_only_when_its_text_parses()
    {
      Answer(dialog =>
      {
        // -1 fails Min = 0, so OK leaves the dialog open; after typing 7, OK closes it with Ok and
        // the parsed result.
        EtoStandIn.Edit(Inputs(dialog)[0], "-1");
        Click("OK")(dialog);
        Assert.True(EtoStandIn.IsOpen(dialog));
        EtoStandIn.Edit(Inputs(dialog)[0], "7");
        Click("OK")(dialog);
        Assert.False(EtoStandIn.IsOpen(dialog));
      });
      var entry = new SingleLineEntryDialog<int> { TryParse = new ParseAndValidateNumber<int> { Min = 0 }.TryParse };
      Assert.Equal(DialogResult.Ok, entry.ShowModal());
      Assert.Equal(7, entry.TryParseResult);
    }

    [Fact]
    public void A_described_enum_drop_down_selects_by_description_and_sets_only_on_a_user_change()
    {
      var set = new List<RotRef>();
      // Only the listed values are offered, each shown by its description, as in Bisector Fwd Bwd
      // for Bisector.
      var dropDown = new DescribedEnumDropDown<RotRef>(RotRef.Forward, RotRef.Bisector, RotRef.Varies) { Setter = set.Add };
      dropDown.SelectedEnumValue = RotRef.Bisector;
      Assert.Equal("Bisector Fwd Bwd", dropDown.SelectedValue);
      // Setting the value in code does not call Setter; only the user edit does.
      Assert.Empty(set);
      EtoStandIn.Edit(dropDown, "varies");
      Assert.Equal(RotRef.Varies, dropDown.SelectedEnumValue);
      Assert.Equal(new[] { RotRef.Varies }, set);
      // SnapToAxis is not among the listed values, so the selection falls back to the enum
      // default.
      dropDown.SelectedEnumValue = RotRef.SnapToAxis;
      Assert.Equal(default(RotRef), dropDown.SelectedEnumValue);
    }
  }
}
