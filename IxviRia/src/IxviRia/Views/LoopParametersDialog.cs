using Eto.Drawing;
using Eto.Forms;
using LanmeBex;
using BrataLix;
using Rhino;

using Rhino.Geometry;
using Rhino.Input;
using System;
using System.Collections.Generic;
using System.Linq;



namespace IxviRia.Views
{
  /// <summary>
  /// shows both symmetrical and asymmetrical parameters of a selected wire or group of wires
  /// </summary>
  class LoopParametersDialog : DialogStorePos
  {
    #region properties

    /// <summary>
    /// holds the rows of the dialog part where loop parameters are specified 
    /// </summary>
    LoopRow[] LoopRows;

    /// <summary>
    /// Wires edited by this dialog. Apply redraws the document of the first one, if there is one.
    /// </summary>
    IList<WireDef> WireDefs { get; set; }
    
    #endregion properties

    /// <summary>
    /// constructor, populates the dialog with data from wires to be modified. Procedes in 3 steps:
    ///   - 1.: creates the dialog window and places in all controls
    ///   - 2.: transfers the information about the loops in every wire to a list. For example, all wires have a loop with the same loop height.
    ///   - 3.: the loop paramter rows that are empty if no wire has as loop with the row's index
    /// </summary>
    /// <param name="wireDefs">wires which loop parameters should be edited</param>
    internal LoopParametersDialog(IList<WireDef> wireDefs)
    {
      WireDefs = wireDefs;

      Padding = ViewDefaults.DialogPadding;
      Resizable = false;
      WindowStyle = WindowStyle.Default;
      Title = "Loop Parameters";

      //==========================================================
      // determine max number of loops and create an array of LoopRows 
      int maxLoops = 1;
      foreach (WireDef wireDef in wireDefs)
      {
        // The count starts at 1, so at least one row is shown even when no wire has a loop or the
        // list is empty.
        if (wireDef.Loops.Count > maxLoops) maxLoops = wireDef.Loops.Count;
      }

      // One row per loop index across all wires. A wire with fewer loops simply has no values at
      // the higher indexes.
      LoopRows = new LoopRow[maxLoops];
      for (int i = 0; i < maxLoops; i++)
      {
        LoopRows[i] = new LoopRow(string.Format("Loop {0}:", i + 1), true);
      }

      //==========================================================
      // set the control values 
      // first get the values
      var loopHeights = ArrayGlobalMethods.NewInstances<HashSet<string>>(maxLoops);
      // One set per loop index. Duplicates collapse, so a set of size 1 means every wire that has
      // this loop agrees on the value.
      var loopHeightRefs = ArrayGlobalMethods.NewInstances<HashSet<HeightRef>>(maxLoops);
      var loopSPPars = ArrayGlobalMethods.NewInstances<HashSet<string>>(maxLoops);
      var loopShiftAs = ArrayGlobalMethods.NewInstances<HashSet<string>>(maxLoops);
      var loopShiftBs = ArrayGlobalMethods.NewInstances<HashSet<string>>(maxLoops);

      foreach (WireDef wireDef in wireDefs)
      {
        for (int i = 0; i < wireDef.Loops.Count; i++)
        {
          // Values are stored as strings so that they can serve directly as the combo box entries.
          loopHeights[i].Add(wireDef.Loops[i].Height.ToString());
          loopHeightRefs[i].Add(wireDef.Loops[i].HeightRef);
          loopSPPars[i].Add(wireDef.Loops[i].SPParsStr);
          loopShiftAs[i].Add(wireDef.Loops[i].ShiftA.ToString());
          loopShiftBs[i].Add(wireDef.Loops[i].ShiftB.ToString());
        }
      }

      for (int i = 0; i < maxLoops; i++)
      {
        LoopRow loopRow = LoopRows[i];

        // every row has as many elements in drop-down as there are different loops at that index => noop for users which wires that is
        loopRow.HeightComboBox.DataStore = loopHeights[i];
        // Presumably this shows the single value when the set has exactly one entry and "varies"
        // otherwise. For example, heights {2, 3} give "varies", while {2} gives "2".
        loopRow.HeightComboBox.SetVariesOrUniqeValue(Globals.varies);

        // loop height reference drop down shows a unique value (e.g. east) if all wires have a loop with that height reference, otherwise varies
        var distinctHRs = loopHeightRefs[i].ToArray();
        // A length of 0 (no wire has this loop) also falls through to Varies, and Varies is
        // skipped on apply.
        if (distinctHRs.Length == 1)
        {
          // wires have all the same loop height reference at that loop's index 
          loopRow.HeightRefDropDown.SelectedEnumValue = distinctHRs[0];
        }
        else
        {
          loopRow.HeightRefDropDown.SelectedEnumValue = HeightRef.Varies;
        }

        loopRow.SPParsComboBox.DataStore = loopSPPars[i];
        loopRow.SPParsComboBox.SetVariesOrUniqeValue(Globals.varies);

        loopRow.ShiftAComboBox.DataStore = loopShiftAs[i];
        loopRow.ShiftBComboBox.DataStore = loopShiftBs[i];
        loopRow.ShiftAComboBox.SetVariesOrUniqeValue(Globals.varies);
        loopRow.ShiftBComboBox.SetVariesOrUniqeValue(Globals.varies);
      }

      //==========================================================
      // buttons 
      #region applyButton
      Button applyButton = new Button { Text = "Apply" };
      applyButton.Click += OnApplyButton;
      #endregion

      #region okButton
      DefaultButton = new Button { Text = "OK" };
      DefaultButton.Click += OnDefaultButton;
      #endregion

      #region cancelbutton
      AbortButton = new Button { Text = "Close" };
      AbortButton.Click += OnCloseButton;
      #endregion

      //==========================================================
      // the general layout: first the values, then the buttons 
      var dialogContent = new TableLayout
      {// padding: ouside between window and values, spacing: between rows and columns
        Spacing = ViewDefaults.Spacing
      };
      dialogContent.Rows.Add(LoopRow.HeaderRow);
      for (int i = 0; i < maxLoops; i++) dialogContent.Rows.Add(LoopRows[i]);
      //--------------
      var buttonRow = new TableLayout(
        new TableRow(
          null,
          new TableCell(applyButton, true),
          new TableCell(DefaultButton, true),
          new TableCell(AbortButton, true))
      )
      {// padding: ouside between window and values, spacing: between rows and columns
        Spacing = ViewDefaults.Spacing
      };
      //--------------
      // dialog layout: variables above, buttons below
      Content = new TableLayout
      {// padding: ouside between window and values, spacing: between rows and columns
        Spacing = ViewDefaults.SectionSpacing,
        Rows =
        {
          dialogContent,
          buttonRow
        }
      };
    }
    #region button actions

    /// <summary>
    /// closes the dialog
    /// </summary>
    void OnCloseButton(object sender, EventArgs e)
    {
      this.Close();
    }

    /// <summary>
    /// writes modified loop parameters in to wires and updates geometry 
    /// </summary>
    void OnApplyButton(object sender, EventArgs e)
    {
      foreach (WireDef wireDef in WireDefs)
      {
        // the wire shouldn't update exploited variables before it is updated with the modified parameters 
        bool isModified = wireDef.IsChanged;
        // Cleared so that after the loop it reflects only changes made by this dialog. That
        // decides whether UpdateWire runs.
        wireDef.IsChanged = false;

        // for every loop in a wire not void values have to written into the loop
        // Only the wire's own loops are visited. LoopRows has maxLoops entries, which is at least
        // this count, so indexing is in range.
        int wireDefLoopsCount = wireDef.Loops.Count;

        // go through and check
        for (int i = 0; i < wireDefLoopsCount; i++)
        {
          var loop = wireDef.Loops[i];
          var loopRow = LoopRows[i];
          // A field that does not parse (such as "varies" or empty text) leaves that parameter of
          // the loop untouched, so mixed values survive an apply.
          if (loopRow.HeightComboBox.TryParseSuccess) loop.Height = loopRow.HeightComboBox.TryParseResult;
          if (loopRow.HeightRefDropDown.SelectedEnumValue != HeightRef.Varies) loop.HeightRef = loopRow.HeightRefDropDown.SelectedEnumValue;
          if (loopRow.SPParsComboBox.TryParseSuccess) loop.SPPars = loopRow.SPParsComboBox.TryParseResult;
          if (loopRow.ShiftAComboBox.TryParseSuccess) loop.ShiftA = loopRow.ShiftAComboBox.TryParseResult;
          if (loopRow.ShiftBComboBox.TryParseSuccess) loop.ShiftB = loopRow.ShiftBComboBox.TryParseResult;
        }

        // The wire geometry is rebuilt only if a setter actually flagged a change.
        if (wireDef.IsChanged)
        {
          wireDef.UpdateWire();
        }
        // set the flag back
        wireDef.IsChanged |= isModified;
      }
      // A single redraw is enough because all wires are assumed to share the first wire's
      // document. The null checks guard against an empty list and an object that can no longer
      // be found.
      WireDefs.FirstOrDefault()?.Id.Object()?.Document.Views.Redraw();

    }

    /// <summary>
    /// performs the OnApplyButton action and closes the dialog
    /// </summary>
    void OnDefaultButton(object sender, EventArgs e)
    {
      // Null sender and args are passed because OnApplyButton ignores both.
      OnApplyButton(null, null);
      this.Close();
    }
    #endregion button actions
  }


  class LoopRow : TableRow
  {
    /// <summary>
    /// contains captions for LoopRow at the apropiate location
    /// </summary>
    internal static TableRow HeaderRow {
      // A new row is built on each get, because a row instance can only sit in one layout.
      get {
        return new TableRow(
          new TableCell[] { 
            null, 
            new Label {Text = "Height:"},
            new Label {Text = "Height reference:"},
            new Label {Text = "Support point parameters:"},
            new Label {Text = "Shift A:"}, 
            new Label {Text = "Shift B:"} 
          }
        );
      }
    }

    #region properties
    /// <summary>
    /// contains the modified loop's height
    /// </summary>
    internal ValidationComboBox<double> HeightComboBox { get; set; }

    /// <summary>
    /// contains the modified loop's height reference
    /// </summary>
    internal DescribedEnumDropDown<HeightRef> HeightRefDropDown { get; set; }

    /// <summary>
    /// contains the modified loop's support point parameters
    /// </summary>
    internal ValidationComboBox<double[]> SPParsComboBox { get; set; }

    /// <summary>
    /// contains the modified loop's shift A value
    /// </summary>
    internal ValidationComboBox<double> ShiftAComboBox { get; set; }

    /// <summary>
    /// contains the modified loop's shift B value
    /// </summary>
    internal ValidationComboBox<double> ShiftBComboBox { get; set; }

    /// <summary>
    /// Enables or disables all the dialog elements in the row
    /// </summary>
    internal bool Enabled {
      set {
        // The chained assignment gives every control the same value.
        HeightComboBox.Enabled = 
        HeightRefDropDown.Enabled = 
        SPParsComboBox.Enabled = 
        ShiftAComboBox.Enabled = 
        ShiftBComboBox.Enabled = value;
      }
    }
    #endregion properties

    /// <summary>
    /// constructor, defines the elements of a row to modifiy the loop of a wire
    /// </summary>
    /// <param name="label">label at the beginning of the row, shows a descriptive text to the loop paramter or its index</param>
    /// <param name="enabled">whether the trow is enabled or not</param>
    internal LoopRow(string label, bool enabled = true)
    {
      // Starts with the single entry "varies". The constructor of the dialog replaces the data
      // store with the collected values.
      HeightComboBox = new ValidationComboBox<double>() { TryParse = new ParseAndValidateNumber<double>().TryParse, Enabled = enabled, Width = 50, DataStore = new List<string>() { Globals.varies }, ToolTip = "Height of wire's hump above wire's base. Multiple different heights separated by spaces." };
      HeightRefDropDown = new DescribedEnumDropDown<HeightRef>() { Enabled = enabled, Width = 110, ToolTip = "Height reference of loop. Reference of the wire's hump height (e.g. local up, east, west)." };
      SPParsComboBox = new ValidationComboBox<double[]>() { TryParse = Loop.SPParsParse, Enabled = enabled, Width = 130, DataStore = new List<string>() { Globals.varies }, ToolTip = "Parameters for support points. One or two coeffients separated by spaces. One places two supports close to the hump, two coefficents place a leg somewhere between base and hump." };
      ShiftAComboBox = new ValidationComboBox<double>() { TryParse = new ParseAndValidateNumber<double>().TryParse, Enabled = enabled, Width = 50, DataStore = new List<string>() { Globals.varies }, ToolTip = "Shifts hump to the side (exists only for arc shaped loops) (relative distance, 1: start, 0: middle)." };
      ShiftBComboBox = new ValidationComboBox<double>() { TryParse = new ParseAndValidateNumber<double>().TryParse, Enabled = enabled, Width = 50, DataStore = new List<string>() { Globals.varies }, ToolTip = "Shifts hump to the side (exists only for arc shaped loops) (relative distance, 1: start, 0: middle)." };

      // The cell order must match the HeaderRow captions: label, height, reference, support
      // points, shift A, shift B.
      Cells.Add(new Label { Text = label });
      Cells.Add(HeightComboBox);
      Cells.Add(HeightRefDropDown);
      Cells.Add(SPParsComboBox);
      Cells.Add(ShiftAComboBox);
      Cells.Add(ShiftBComboBox);
    }
  }
}
