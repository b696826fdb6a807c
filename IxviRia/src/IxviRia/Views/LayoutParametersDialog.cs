/*
 * Lets the user edit the layout parameters of one WireLayout and push them to all its wires. The
 * constructor fills each control from wireLayout.LayoutPars and enables only the controls that fit
 * the chosen cross section. Apply writes the control values into the layout parameters while
 * listening to WireLayout.PropertyChanged. Only if that event fired does it give every wire def
 * its own clone of the parameters, rebuild each wire and redraw once. OK runs Apply and then
 * closes, while Close shuts the dialog without writing anything.
 */
using System.Linq;
using Eto.Forms;
using Rhino.UI;
using BrataLix;
using System;
using Rhino;
using Rhino.Commands;
using LanmeBex;

namespace IxviRia.Views {
	/// <summary>Modal dialog for controlling layout parameters for a set of wires.</summary>
	class LayoutParametersDialog : DialogStorePos {

		WireLayout WireLayout { get; set; }

		DescribedEnumDropDown<BondType> BondTypeDropDown { get; } = new DescribedEnumDropDown<BondType>() { ToolTip = "Ball or wegde bonding" };

		/// <summary>
		/// Each text box's TryParse delegate decides whether its text is usable, and Apply copies
		/// only values whose parse succeeded.
		/// </summary>
		ValidationTextBox<double> DiaTextBox { get; } = new ValidationTextBox<double>() { TryParse = LayoutParameters.TryParseDia, ToolTip = "Wire diameter" };
		ValidationTextBox<double> PenetrationTextBox { get; } = new ValidationTextBox<double>() { TryParse = new ParseAndValidateNumber<double>().TryParse, ToolTip = "Penetration of the wire into the substrate. Value from 0 to 1 recommended." };
		DescribedEnumDropDown<CrossSection> CrossSectionDropDown { get; } = new DescribedEnumDropDown<CrossSection>() { ToolTip = "Shape of wire cross section" };
		ValidationTextBox<int> NumSidesTextBox { get; } = new ValidationTextBox<int>() { TryParse = LayoutParameters.TryParseNumSides, ToolTip = "Number of sides in case of polygonal cross section" };
		Label NumSidesLabel { get; } = new Label { Text = "Number of sides:" };
		DescribedEnumDropDown<DiaDef> DiaDefDropDown { get; } = new DescribedEnumDropDown<DiaDef>() { ToolTip = "Interpretation method for diameter in case of polygonal cross section" };
		Label DiaDefLabel { get; } = new Label { Text = "Diameter definition:" };
		ValidationTextBox<double> WidthTextBox { get; } = new ValidationTextBox<double>() { TryParse = LayoutParameters.TryParseWidth, ToolTip = "Width of ribbon (when rectangular cross section)" };
		Label WidthLabel = new Label { Text = "Width:" };

		/// <summary>Constructor of the dialog</summary>
		internal LayoutParametersDialog(WireLayout wireLayout) {
			this.WireLayout = wireLayout;

			Padding = ViewDefaults.DialogPadding;
			Resizable = false;
			WindowStyle = WindowStyle.Default;
			Title = "Layout Parameters";

			var layoutPars = wireLayout.LayoutPars;

			BondTypeDropDown.SelectedEnumValue = layoutPars.BondType;
			DiaTextBox.Text = layoutPars.Dia.ToString();
			PenetrationTextBox.Text = layoutPars.Penetration.ToString();
			CrossSectionDropDown.SelectedEnumValue = layoutPars.CrossSection;
			// The initial selection was set before Setter was assigned, so the explicit call on
			// the next line is what gives the controls their correct starting enabled state.
			CrossSectionDropDown.Setter = SetEnabledControls;
			SetEnabledControls(layoutPars.CrossSection); // set enabled and disable correctly
			NumSidesTextBox.Text = layoutPars.NumSides.ToString();
			DiaDefDropDown.SelectedEnumValue = layoutPars.DiaDef;
			WidthTextBox.Text = layoutPars.Width.ToString();

			var applyButton = new Button { Text = "Apply" };
			applyButton.Click += OnApplyButton;

			DefaultButton = new Button { Text = "OK" };
			DefaultButton.Click += OnDefaultButton;

			AbortButton = new Button { Text = "Close" };
			AbortButton.Click += OnCloseButton;

			var parametersTable = new TableLayout(
				new TableRow(new Label { Text = "Bond type:" }, BondTypeDropDown),
				new TableRow(new Label { Text = "Diameter:" }, DiaTextBox),
				new TableRow(new Label { Text = "Penetration:" }, PenetrationTextBox),
				new TableRow(new Label { Text = "Cross section shape:" }, CrossSectionDropDown),
				new TableRow(NumSidesLabel, NumSidesTextBox),
				new TableRow(DiaDefLabel, DiaDefDropDown),
				new TableRow(WidthLabel, WidthTextBox)
			) { Spacing = ViewDefaults.Spacing };

			var buttons = new TableLayout(new TableRow(null, new TableCell(applyButton, true), new TableCell(DefaultButton, true), new TableCell(AbortButton, true))) { Spacing = ViewDefaults.Spacing };

			Content = new TableLayout(parametersTable, buttons) { Spacing = ViewDefaults.SectionSpacing };
		}

		/// <summary>
		/// Circular disables all three optional pairs, Polygonal enables number of sides and
		/// diameter definition, and Rectangular enables only width. Any other value leaves the
		/// enabled states as they were.
		/// </summary>
		private void SetEnabledControls(CrossSection crossSection) {
			if (crossSection == CrossSection.Circular) {
				NumSidesTextBox.Enabled = false;
				NumSidesLabel.Enabled = false;
				DiaDefDropDown.Enabled = false;
				DiaDefLabel.Enabled = false;
				WidthTextBox.Enabled = false;
				WidthLabel.Enabled = false;
			} else if (crossSection == CrossSection.Polygonal) {
				NumSidesTextBox.Enabled = true;
				NumSidesLabel.Enabled = true;
				DiaDefDropDown.Enabled = true;
				DiaDefLabel.Enabled = true;
				WidthTextBox.Enabled = false;
				WidthLabel.Enabled = false;
			} else if (crossSection == CrossSection.Rectangular) {
				NumSidesTextBox.Enabled = false;
				NumSidesLabel.Enabled = false;
				DiaDefDropDown.Enabled = false;
				DiaDefLabel.Enabled = false;
				WidthTextBox.Enabled = true;
				WidthLabel.Enabled = true;
			}
		}

		/// <summary>Event handler that closes the dialog.</summary>
		private void OnCloseButton(object sender, EventArgs e) {
			Close();
		}

		/// <summary>Event handler that changes the parameters according to the inputs.</summary>
		private void OnApplyButton(object sender, EventArgs e) {
			// The flag turns true if WireLayout raises PropertyChanged during any of the writes
			// below, so unchanged input skips the costly wire rebuild.
			bool isChanged = false;
			System.ComponentModel.PropertyChangedEventHandler markChanged = (send, ea) => { isChanged = true; };
			WireLayout.PropertyChanged += markChanged;

			// make a copy of LayoutPars in order to change the layout parameters by using PropertyChanged event only
			var layoutPars = WireLayout.LayoutPars;

			// Dropdown values are always written, while text box values are written only after a
			// successful parse, so invalid text keeps the previous value.
			layoutPars.BondType = BondTypeDropDown.SelectedEnumValue;

			// set the values for the layout parameters
			if (DiaTextBox.TryParseSuccess)
				layoutPars.Dia = DiaTextBox.TryParseResult;
			if (PenetrationTextBox.TryParseSuccess)
				layoutPars.Penetration = PenetrationTextBox.TryParseResult;
			layoutPars.CrossSection = CrossSectionDropDown.SelectedEnumValue;
			if (NumSidesTextBox.TryParseSuccess)
				layoutPars.NumSides = NumSidesTextBox.TryParseResult;
			layoutPars.DiaDef = DiaDefDropDown.SelectedEnumValue;
			if (WidthTextBox.TryParseSuccess)
				layoutPars.Width = WidthTextBox.TryParseResult;
			// The handler is removed before the rebuild. Otherwise every Apply click would add
			// another subscription that stays attached to WireLayout.
			WireLayout.PropertyChanged -= markChanged;

			// if a parameter has changed, update the wires.
			if (isChanged) {

				// set a clone of the parameters to each wire def in order to initiate the same changes in all wires.
				foreach (var wireDef in WireLayout.GetWireDefs()) {
					// Each wire def gets its own clone, so later edits to one wire's parameters
					// cannot affect the others.
					wireDef.LayoutPars = layoutPars.CloneArchivable();
					wireDef.UpdateWire();
				}
				// The redraw happens once after all wires are rebuilt, and only when something
				// changed.
				WireLayout.Doc.Views.Redraw();
			}

		}

		/// <summary>Event handler that applies the settings and closes the dialog.</summary>
		private void OnDefaultButton(object sender, EventArgs e) {
			// The sender and arguments are passed as null because OnApplyButton does not read
			// them.
			OnApplyButton(null, null);
			Close();
		}
	}
}
