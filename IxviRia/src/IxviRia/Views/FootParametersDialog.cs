using System.Linq;
using System.Collections.Generic;
using Eto.Forms;
using Rhino.UI;
using BrataLix;
using System;
using LanmeBex;

namespace IxviRia.Views {

	/// <summary>Modal dialog for controlling foot parameters for a set of wires.</summary>
	class FootParametersDialog : DialogStorePos {

		/// <summary>
		/// Row 0 is the source foot and the last row is the destination foot. Rows in between are
		/// stitch feet. The length is the largest foot count over all wires, and never less than 2.
		/// </summary>
		private FootRow[] FootRows;
		IList<WireDef> WireDefs { get; set; }

		/// <summary>Constructor of the dialog</summary>
		internal FootParametersDialog(IList<WireDef> wireDefs) {
			this.WireDefs = wireDefs;

			Padding = ViewDefaults.DialogPadding;
			Resizable = false;
			WindowStyle = WindowStyle.Default;
			Title = "Foot Parameters";

			// find the maximal number of feet per wire
			int maxNumFeet = 2;
			// Starting at 2 means the source and destination rows always exist, even for an empty
			// wire list or wires with fewer feet.
			foreach (var wireDef in wireDefs) if (wireDef.Feet.Count > maxNumFeet) maxNumFeet = wireDef.Feet.Count;

			// create buttons
			AbortButton = new Button { Text = "Close" };
			AbortButton.Click += OnCloseButton;
			var applyButton = new Button { Text = "Apply" };
			applyButton.Click += OnApplyButton;
			DefaultButton = new Button { Text = "OK" };
			DefaultButton.Click += OnDefaultButton;

			// create rows with foot data for all feet
			FootRows = new FootRow[maxNumFeet];
			FootRows[0] = new FootRow("Source Foot:", FootType.Source, true);
			FootRows[maxNumFeet - 1] = new FootRow("Destination Foot:", FootType.Dest, true);
			// With a maximum of 4 feet the rows are Source, Stitch Foot 1, Stitch Foot 2,
			// Destination. With 2 feet this loop adds nothing.
			for (int i = 1; i < maxNumFeet - 1; i++) FootRows[i] = new FootRow($"Stitch Foot {i}:", FootType.Stitch, true);

			// find the union of all foot data for all wires
			var collectedSPPars = ArrayGlobalMethods.NewInstances<HashSet<string>>(maxNumFeet);
			var collectedRot = ArrayGlobalMethods.NewInstances<HashSet<string>>(maxNumFeet);
			var collectedRotRef = ArrayGlobalMethods.NewInstances<HashSet<RotRef>>(maxNumFeet);
			foreach (var wireDef in wireDefs) {
				for (int i = 0; i < wireDef.Feet.Count; i++) {
					// calculate index for feet
					int index = i;
					// The last foot of every wire goes to the destination row, whatever its own
					// count. Example with a maximum of 5: a 3-foot wire puts feet 0 and 1 in rows
					// 0 and 1, and foot 2 in row 4. Rows 2 and 3 then get values only from longer
					// wires. OnApplyButton uses the same mapping, so both must change together.
					if (i == wireDef.Feet.Count - 1) index = maxNumFeet - 1;
					// add data of foot
					collectedRot[index].Add(wireDef.Feet[i].Rot.ToString());
					collectedSPPars[index].Add(wireDef.Feet[i].SPParsStr);
					collectedRotRef[index].Add(wireDef.Feet[i].RotRef);
				}
			}

			// set the content of the controls per row
			for (int index = 0; index < maxNumFeet; index++) {
				// The rows should only contain these unique values.
				FootRows[index].RotComboBox.DataStore = collectedRot[index];
				// Equal strings collapse in the hash set, so one entry means every wire reaching
				// this row agrees. More entries are shown as "varies".
				FootRows[index].RotComboBox.SetVariesOrUniqeValue(Globals.varies);
				FootRows[index].SPParsComboBox.DataStore = collectedSPPars[index];
				FootRows[index].SPParsComboBox.SetVariesOrUniqeValue(Globals.varies);
				var rotRefs = collectedRotRef[index].ToArray();
				// An empty set also falls through to Varies.
				if (rotRefs.Length == 1) // unique value
					FootRows[index].RotRefDropDown.SelectedEnumValue = rotRefs[0];
				else  // varies
					FootRows[index].RotRefDropDown.SelectedEnumValue = RotRef.Varies;
			}

			// create the table
			var rotRefTableLayout = new TableLayout() { Spacing = ViewDefaults.Spacing };
			rotRefTableLayout.Rows.Add(FootRow.HeaderRow);
			for (int index = 0; index < maxNumFeet; index++) rotRefTableLayout.Rows.Add(FootRows[index]);

			var buttons = new TableLayout(new TableRow(null, new TableCell(applyButton, true), new TableCell(DefaultButton, true), new TableCell(AbortButton, true))) { Spacing = ViewDefaults.Spacing };

			Content = new TableLayout(rotRefTableLayout, buttons) { Spacing = ViewDefaults.SectionSpacing };
		}

		/// <summary>Event handler that closes the dialog.</summary>
		private void OnCloseButton(object sender, EventArgs e) {
			Close();
		}

		/// <summary>Event handler that changes the parameters according to the inputs.</summary>
		private void OnApplyButton(object sender, EventArgs e) {
			foreach (var wireDef in WireDefs) {
				// wireDef.UpdateWire updates also the wire and the node connection so that we need to memorize the wire def's state.
				var oldIsChanged = wireDef.IsChanged;
				wireDef.IsChanged = false;

				// iterate only over the feet of the current wire.
				int count = wireDef.Feet.Count;
				for (var i = 0; i < count; i++) {

					// get the foot
					var foot = wireDef.Feet[i];

					// get the according row (index) of the current wire to control all parameters.
					FootRow footRow;
					// This is the same index mapping as in the constructor: the last foot always
					// uses the destination row.
					if (i == count - 1) // last
						footRow = FootRows[FootRows.Length - 1];
					else
						footRow = FootRows[i];

					// update the data in the foot according to the content of row
					if (footRow.SPParsComboBox.TryParseSuccess)
						foot.SPPars = footRow.SPParsComboBox.TryParseResult;
					// When the text does not parse, including "varies", the foot keeps its current
					// value.
					if (footRow.RotComboBox.TryParseSuccess)
						foot.Rot = footRow.RotComboBox.TryParseResult;
					// Varies means leave each foot's reference as it is.
					if (footRow.RotRefDropDown.SelectedEnumValue != RotRef.Varies)
						foot.RotRef = footRow.RotRefDropDown.SelectedEnumValue;
				}

				// update the wire if necessary
				if (wireDef.IsChanged) wireDef.UpdateWire();
				// restore values
				wireDef.IsChanged |= oldIsChanged;
			}

			// display changes
			WireDefs.FirstOrDefault()?.Id.Object()?.Document.Views.Redraw();
		}

		/// <summary>Event handler that applies the settings and closes the dialog.</summary>
		private void OnDefaultButton(object sender, EventArgs e) {
			// OK applies first, so it behaves like Apply followed by Close.
			OnApplyButton(null, null);
			Close();
		}
	}

	/// <summary>Controls the description of a (foot name) and parameters of a foot</summary>
	class FootRow : TableRow {
		internal static TableRow HeaderRow => new TableRow(
			new TableCell() { ScaleWidth = true },
			new TableCell(new Label { Text = "Rotation:" }, false) { ScaleWidth = true },
			new TableCell(new Label { Text = "Rotation reference:" }, false) { ScaleWidth = true },
			new TableCell(new Label { Text = "Support point parameters:" }, false) { ScaleWidth = true }
			);

		internal ValidationComboBox<double> RotComboBox { get; set; }
		internal DescribedEnumDropDown<RotRef> RotRefDropDown { get; set; }
		internal ValidationComboBox<double[]> SPParsComboBox { get; set; }

		/// <summary>Activates and deactivate all comboboxes in one row.</summary>
		internal bool Enabled {
			// This is write-only and switches all three controls of the row together.
			set {
				SPParsComboBox.Enabled = value;
				RotComboBox.Enabled = value;
				RotRefDropDown.Enabled = value;
			}
		}

		/// <summary>Constructor of a row: a label, then the foot's rotation, rotation reference and support point parameters, in HeaderRow's column order.</summary>
		internal FootRow(string label, FootType footType, bool enabled = true) {
			RotComboBox = new ValidationComboBox<double>() { TryParse = new ParseAndValidateNumber<double>().TryParse, Width = 50, DataStore = new List<string>() { Globals.varies }, ToolTip = "Rotation of the foot in degrees about the up direction." };
			RotRefDropDown = new DescribedEnumDropDown<RotRef>(RotRefs(footType)) { Width = 110, ToolTip = "Reference direction that the rotation turns from." };
			SPParsComboBox = new ValidationComboBox<double[]>() { TryParse = Foot.SPParsParse, Width = 130, DataStore = new List<string>() { Globals.varies }, ToolTip = "Parameters for support points, separated by spaces and strictly increasing." };
			Enabled = enabled;

			Cells.Add(new Label { Text = label });
			Cells.Add(RotComboBox);
			Cells.Add(RotRefDropDown);
			Cells.Add(SPParsComboBox);
		}

		/// <summary>The rotation references that a foot of this type can use, each with Varies, which the dialogs select for mixed values.</summary>
		static RotRef[] RotRefs(FootType footType) {
			switch (footType) {
				case FootType.Source: return new[] { RotRef.Forward, RotRef.SnapToAxis, RotRef.Varies };
				case FootType.Dest: return new[] { RotRef.Backward, RotRef.SnapToAxis, RotRef.Varies };
				default: return new[] { RotRef.Forward, RotRef.Backward, RotRef.Bisector, RotRef.SnapToAxis, RotRef.Varies };
			}
		}
	}
}
