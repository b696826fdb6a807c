/*
 * Edits the plug-in's per-document settings from an options page. The constructor fills the
 * controls from DocumentData.DocData and keeps two clones of it. OnApply writes the controls into
 * the dialog clone, while OnCancel resets that clone from the backup. Both then call Apply, which
 * copies the clone into the live settings. Apply rebuilds wires and saves only when drawing or the
 * up direction changed, and turns wire points on when that option is set.
 */
using System.Collections.Generic;
using System.Linq;
using Rhino;
using Rhino.Geometry;
using Eto.Forms;
using BrataLix;
using Eto.Drawing;

namespace IxviRia.Views
{
  class IxviRiaOptionsDialogPageControl : Panel
  {
    /// <summary>
    /// Snapshot taken when the panel is created; Cancel writes it back to the live settings, which
    /// also undoes earlier applies made while the page was open.
    /// </summary>
    DocumentData DocDataBackup;
    DocumentData DocDataDialog;

    DropDown UpDirDropDown { get; }
    /// <summary>
    /// Maps each drop-down label to a unit up vector; the drop-down shows the keys, and OnApply
    /// looks the vector back up by the selected key.
    /// </summary>
    internal static Dictionary<string, Vector3d> UpDirDataStore = new Dictionary<string, Vector3d>
    {
      { "+X", new Vector3d(1,0,0)},
      { "-X", new Vector3d(-1,0,0)},
      { "+Y", new Vector3d(0,1,0)},
      { "-Y", new Vector3d(0,-1,0)},
      { "+Z", new Vector3d(0,0,1)},
      { "-Z", new Vector3d(0,0,-1)}
    };

    CheckBox DrawWireCrvCheckBox { get; }
    CheckBox DrawWirePolysrfCheckBox { get; }

    CheckBox KeepWirePointsOnCheckBox { get; }

    private RhinoDoc Doc;

    public IxviRiaOptionsDialogPageControl(RhinoDoc doc)
    {
      UpDirDropDown = new DropDown();
      DrawWireCrvCheckBox = new CheckBox() { Text = "Draw WireCrv objects", Checked = DocumentData.DocData.DrawWireCrv };
      DrawWirePolysrfCheckBox = new CheckBox() { Text = "Draw WirePolysrf objects", Checked = DocumentData.DocData.DrawWirePolysrf };
      KeepWirePointsOnCheckBox = new CheckBox() { Text = "Keep edit points of WireDef objects turned on", Checked = DocumentData.DocData.KeepWirePointsOn };



      DocDataBackup = DocumentData.DocData.CloneArchivable<DocumentData>();
      DocDataDialog = DocumentData.DocData.CloneArchivable<DocumentData>();

      Doc = doc;

      UpDirDropDown.DataStore = UpDirDataStore.Keys;
      var values = UpDirDataStore.Values.ToArray();

      // Finds the current up vector's position among the values, which follow the same order as
      // the keys shown in the drop-down; for example, Up = (0,0,1) stops at index 4, "+Z".
      int i = 0;
      for (; i < values.Length; i++)
      {
        if (values[i] == DocumentData.DocData.Up)
          break;
      }
      UpDirDropDown.SelectedIndex = i;

      var dynamicLayout = new DynamicLayout() { Spacing = ViewDefaults.SectionSpacing, Padding = ViewDefaults.DialogPadding };

      dynamicLayout.AddSeparateRow(new Label { Text = "Up direction:" }, UpDirDropDown);
      dynamicLayout.AddSeparateRow(new TableLayout {Spacing = ViewDefaults.Spacing, Rows = { DrawWireCrvCheckBox, DrawWirePolysrfCheckBox }});

      dynamicLayout.AddSeparateRow(KeepWirePointsOnCheckBox);

      dynamicLayout.Add(null);

      Content = dynamicLayout;
    }

    public bool OnApply()
    {
      DocDataDialog.Up = UpDirDataStore[UpDirDropDown.SelectedKey];
      // Checked is a nullable bool, so comparing it with true turns an indeterminate state into
      // false.
      DocDataDialog.DrawWireCrv = DrawWireCrvCheckBox.Checked == true;
      DocDataDialog.DrawWirePolysrf = DrawWirePolysrfCheckBox.Checked == true;
      DocDataDialog.KeepWirePointsOn = KeepWirePointsOnCheckBox.Checked == true;

      Apply();

      return true;
    }

    public void OnCancel()
    {
      DocDataDialog = DocDataBackup.CloneArchivable<DocumentData>();

      Apply();
    }

    void Apply()
    {
      // KeepWirePointsOn is not part of this test, so changing only that option neither rebuilds
      // the wires nor saves plug-in data.
      var docDataChange = DocumentData.DocData.DrawWireCrv != DocDataDialog.DrawWireCrv
        || DocumentData.DocData.DrawWirePolysrf != DocDataDialog.DrawWirePolysrf
        || DocumentData.DocData.Up != DocDataDialog.Up;

      DocumentData.DocData.DrawWireCrv = DocDataDialog.DrawWireCrv;
      DocumentData.DocData.DrawWirePolysrf = DocDataDialog.DrawWirePolysrf;
      DocumentData.DocData.Up = DocDataDialog.Up;
      DocumentData.DocData.KeepWirePointsOn = DocDataDialog.KeepWirePointsOn;

      if (docDataChange)
      {
        WireDef.UpdateAllWires(Doc, true);
        PlugInData.Save(Doc);
      }

      // This only turns points on; clearing the option does not turn them off here.
      if (DocumentData.DocData.KeepWirePointsOn)
        WireDef.WirePointsOn(Doc);
    }
  }
}
