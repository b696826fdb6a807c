/*
 * Lets the user view, edit, create, rename and delete the named wire templates in
 * DocumentData.DocData.WireTemplates, and copy parameters between a template and wires in the
 * document. The constructor fills the template drop-down, gathers the distinct foot and loop
 * values of every WireDef in the document as suggestion lists for the combo boxes, and builds the
 * layout. Assigning SelectedTemplateName runs FillData, which shows the template's values and
 * rebinds each row's setters so later edits write straight into that template. Rename, New and
 * Delete change the dictionary and then rebuild the drop-down's data store. From wire and Apply to
 * wires first fill the shared WireDefs list by picking, then copy only the parameters ticked in
 * CopyWireParsDialog.
 */
using Eto.Forms;
using LanmeBex;
using BrataLix;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.UI;
using System;
using System.Collections.Generic;
using static LanmeBex.ArrayGlobalMethods;

namespace IxviRia.Views
{
    // Wire templates are Wire DEFinitonS without the layout parameters related
    // to wire lengths. The templates are stored in the Document Data. Each
    // object in the Rhino document has a WireDef with its wire parameters. When
    // a command is started, the wire parameter data is copied to command
    // variables that are accessible in the Command Line Interface (CLI) of
    // Rhino. This dialog is the GUI for the command variables.
    internal class WireTemplatesDialog : DialogStorePos
    {
        /// <summary>
        /// PickWireDefs and PickWireDef also use it to clear the selection before picking.
        /// </summary>
        private RhinoDoc Doc; // To redraw the document when wires are updated.

        // Widgets are declared below in order of layout.
        private DropDown TemplateDropDown { get; } = new DropDown();
        /// <summary>
        /// Its value is committed in the LostFocus handler, not when the check state changes.
        /// </summary>
        private CheckBox UseTemplateCheckBox { get; } = new CheckBox() { Text = "Use this template for new wires" };
        private Button RenameButton { get; } = new Button() { Text = "Rename" };
        private Button NewButton { get; } = new Button() { Text = "New" };
        private Button DeleteButton { get; } = new Button() { Text = "Delete" };
        /// <summary>
        /// There are two source rows because a template keeps separate source feet for ball and
        /// wedge bonds; the wire's BondType decides which one is used.
        /// </summary>
        private FootRow FootRowSourceBall { get; } = new FootRow("Source foot, ball bond:", FootType.Source);
        private FootRow FootRowSourceWedge { get; } = new FootRow("Source foot, wedge bond:", FootType.Source);
        private FootRow FootRowStitch { get; } = new FootRow("Stitch foot:", FootType.Stitch);
        private FootRow FootRowDest { get; } = new FootRow("Dest foot:", FootType.Dest);
        private LoopRow LoopRow { get; } = new LoopRow("Loop:");
        /// <summary>
        /// From wire copies values from a wire into the selected template; Apply to wires copies
        /// them the other way.
        /// </summary>
        private Button FromWireButton = new Button() { Text = "From wire" };
        private Button ApplyToWiresButton = new Button() { Text = "Apply to wires" };

        /// <summary>
        /// Filled by PickWireDef or PickWireDefs and cleared at the start of each pick, so a
        /// cancelled pick leaves it empty and the callers return early.
        /// </summary>
        private List<WireDef> WireDefs { get; } = new List<WireDef>();


        // properties:

        private string SelectedTemplateName
        {
            // The drop-down's keys are the template names, which are also the dictionary keys.
            get { return TemplateDropDown.SelectedKey; }
            set
            {
                TemplateDropDown.SelectedKey = value;
                // Every assignment also refills the rows and rebinds their setters to the newly
                // selected template.
                FillData();
            }
        }

        private WireTemplate SelectedTemplate
        {
            // Looked up by name on every access, so code that goes through this property always
            // reaches the template selected at that moment.
            get { return DocumentData.DocData.WireTemplates[SelectedTemplateName]; }
        }


        // constructor:

        internal WireTemplatesDialog(RhinoDoc doc)
        {
            Doc = doc;
            Padding = ViewDefaults.DialogPadding;
            Resizable = false;
            WindowStyle = WindowStyle.Default;
            Title = "Wire Templates";

            // Widgets are declared above so they are in order of layout.
            TemplateDropDown.DataStore =
                new DataStoreCollection<string>(DocumentData.DocData.WireTemplates.Keys);
            // Start on the template used for new wires. This assignment already runs FillData,
            // before the combo boxes get their data stores further down.
            SelectedTemplateName = DocumentData.DocData.TemplateForNewWires;
            // The selection is applied when the list closes.
            TemplateDropDown.DropDownClosed += (sender, e) => 
                SelectedTemplateName = TemplateDropDown.SelectedKey;

            UseTemplateCheckBox.LostFocus += OnUseTemplateCheckBoxLostFocus;

            RenameButton.Click += OnRenameButton;
            NewButton.Click += OnNewButton;
            DeleteButton.Click += OnDeleteButton;

            // Create a set of distinct values for each dropdown widget, to be
            // sucked in from the wires.
            HashSet<string>[] SPParsStr = NewInstances<HashSet<string>>(4);
            HashSet<string>[] Rots = NewInstances<HashSet<string>>(4);
            HashSet<string> Heights = new HashSet<string>();
            HashSet<string> LoopSPParsStr = new HashSet<string>();
            HashSet<string> ShiftAs = new HashSet<string>();
            HashSet<string> ShiftBs = new HashSet<string>();

            // Objects that carry no WireDef data load as null and are skipped.
            foreach (RhinoObject rhObj in doc.Objects.GetAllObjects())
            {
                WireDef wireDef = PlugInData.Load<WireDef>(rhObj, null);
                if (wireDef != null)
                {
                    for (int i = 0; i < wireDef.Feet.Count; i++)
                    {
                        int footSlot;
                        // The first foot is always a source foot, even on a one-foot wire where it
                        // is also the last. Example: with 3 feet, i=0 goes to the bond-type slot,
                        // i=1 to 2 and i=2 to 3; with 2 feet, i=1 goes straight to 3.
                        if (i == 0) footSlot = (int)wireDef.LayoutPars.BondType;
                        else if (i == wireDef.Feet.Count - 1) footSlot = 3;
                        else footSlot = 2;
                        Rots[footSlot].Add(wireDef.Feet[i].Rot.ToString());
                        SPParsStr[footSlot].Add(wireDef.Feet[i].SPParsStr);
                    }
                    // Reads Feet.Count - 1 loops, one for each gap between consecutive feet, so 3
                    // feet give loops 0 and 1.
                    for (int i = 0; i < wireDef.Feet.Count - 1; i++)
                    {
                        Heights.Add(wireDef.Loops[i].Height.ToString());
                        LoopSPParsStr.Add(wireDef.Loops[i].SPParsStr);
                        ShiftAs.Add(wireDef.Loops[i].ShiftA.ToString());
                        ShiftBs.Add(wireDef.Loops[i].ShiftB.ToString());
                    }
                }
            }
            // Set the drop-down collections of rows defined above.
            FootRowSourceBall.RotComboBox.DataStore = Rots[0];
            FootRowSourceWedge.RotComboBox.DataStore = Rots[1];
            FootRowStitch.RotComboBox.DataStore = Rots[2];
            FootRowDest.RotComboBox.DataStore = Rots[3];
            FootRowSourceBall.SPParsComboBox.DataStore = SPParsStr[(int)BondType.BallBond];
            FootRowSourceWedge.SPParsComboBox.DataStore = SPParsStr[1];
            FootRowStitch.SPParsComboBox.DataStore = SPParsStr[2];
            FootRowDest.SPParsComboBox.DataStore = SPParsStr[3];
            LoopRow.HeightComboBox.DataStore = Heights;
            LoopRow.SPParsComboBox.DataStore = LoopSPParsStr;
            LoopRow.ShiftAComboBox.DataStore = ShiftAs;
            LoopRow.ShiftBComboBox.DataStore = ShiftBs;

            // The same Close button is both the abort and the default button, so Escape and Enter
            // both close the dialog and neither applies anything.
            AbortButton = new Button() { Text = "Close" };
            AbortButton.Click += OnCloseButton;
            DefaultButton = AbortButton;
            FromWireButton.Click += OnFromWire;
            ApplyToWiresButton.Click += OnApplyButton;

            // Build the layout.
            var templateRow = new TableLayout(new TableRow[]
            {
                new TableRow(new TableCell(new Label() { Text = "Template:" }),
                    new TableCell(TemplateDropDown, true),
                    new TableCell(RenameButton),
                    new TableCell(NewButton),
                    new TableCell(DeleteButton) ),
                new TableRow(new TableCell(null), new TableCell(UseTemplateCheckBox))
            })
            { Spacing = ViewDefaults.Spacing };

            // The foot rows are TableRows themselves and sit under the shared header row.
            var footRows = new TableLayout(new TableRow[]
            {
                FootRow.HeaderRow,
                FootRowSourceBall,
                FootRowSourceWedge,
                FootRowStitch,
                FootRowDest
            })
            { Spacing = ViewDefaults.Spacing };

            // The type name is fully qualified because the LoopRow property hides the LoopRow type
            // here.
            var loopRow = new TableLayout(new TableRow[]
            {
                IxviRia.Views.LoopRow.HeaderRow,
                LoopRow
            })
            { Spacing = ViewDefaults.Spacing };

            var buttonRow = new TableLayout(new TableRow[]
            {
                new TableRow(
                    null,
                    new TableCell(FromWireButton, true),
                    new TableCell(ApplyToWiresButton, true),
                    new TableCell(AbortButton, true)
                )
            })
            { Spacing = ViewDefaults.Spacing };

            // The four sections are stacked vertically with the larger section spacing between
            // them.
            Content = new TableLayout(new TableRow[]
            {
                templateRow,
                footRows,
                loopRow,
                buttonRow
            })
            { Spacing = ViewDefaults.SectionSpacing };
        }


        // Methods:

        private void FillData()
        {
            // Local functions:

            void FillFootRow(FootRow row, Foot foot)
            {
                // Rot is shown as its ToString text, so the combo box holds text while the setter
                // receives a parsed value.
                row.RotComboBox.Text = foot.Rot.ToString();
                row.RotRefDropDown.SelectedEnumValue = foot.RotRef;
                row.SPParsComboBox.Text = foot.SPParsStr;

                // Each setter captures the Foot object itself, so edits go straight into the
                // template's foot with no separate save step.
                row.RotComboBox.ValueSetter = (val) => foot.Rot = val;
                row.RotRefDropDown.Setter = (val) => foot.RotRef = val;
                row.SPParsComboBox.TextSetter = (val) => foot.SPParsStr = val;
            }

            // The box is ticked only while this template is the one used for new wires.
            UseTemplateCheckBox.Checked = DocumentData.DocData.TemplateForNewWires == SelectedTemplateName;

            FillFootRow(FootRowSourceBall, SelectedTemplate.SourceFootBall);
            FillFootRow(FootRowSourceWedge, SelectedTemplate.SourceFootWedge);
            FillFootRow(FootRowStitch, SelectedTemplate.StitchFoot);
            FillFootRow(FootRowDest, SelectedTemplate.DestFoot);
            LoopRow.HeightComboBox.Text = SelectedTemplate.Loop.Height.ToString();
            LoopRow.HeightRefDropDown.SelectedEnumValue = SelectedTemplate.Loop.HeightRef;
            LoopRow.SPParsComboBox.Text = SelectedTemplate.Loop.SPParsStr;
            LoopRow.ShiftAComboBox.Text = SelectedTemplate.Loop.ShiftA.ToString();
            LoopRow.ShiftBComboBox.Text = SelectedTemplate.Loop.ShiftB.ToString();

            // Unlike the foot setters, these resolve SelectedTemplate when the edit happens, so
            // they write into whichever template is selected at that moment.
            LoopRow.HeightComboBox.ValueSetter = (val) => SelectedTemplate.Loop.Height = val;
            LoopRow.HeightRefDropDown.Setter = (val) => SelectedTemplate.Loop.HeightRef = val;
            LoopRow.SPParsComboBox.TextSetter = (val) => SelectedTemplate.Loop.SPParsStr = val;
            LoopRow.ShiftAComboBox.ValueSetter = (val) => SelectedTemplate.Loop.ShiftA = val;
            LoopRow.ShiftBComboBox.ValueSetter = (val) => SelectedTemplate.Loop.ShiftB = val;

            // Every template but Factory Defaults may be edited, renamed and deleted.
            bool templateIsEditable = SelectedTemplateName != DocumentData.FACTORY_DEFAULTS;
            // For Factory Defaults the box is enabled only while unticked: the user can make it
            // the template for new wires but cannot untick it there. Other templates can always be
            // toggled.
            UseTemplateCheckBox.Enabled = templateIsEditable || UseTemplateCheckBox.Checked == false;
            RenameButton.Enabled = templateIsEditable;
            DeleteButton.Enabled = templateIsEditable;
            FootRowSourceBall.Enabled = templateIsEditable;
            FootRowSourceWedge.Enabled = templateIsEditable;
            FootRowStitch.Enabled = templateIsEditable;
            FootRowDest.Enabled = templateIsEditable;
            LoopRow.Enabled = templateIsEditable;
            // Apply to wires stays enabled, since it only reads the template.
            FromWireButton.Enabled = templateIsEditable;
        }

        /// <summary>
        /// Unticking falls back to Factory Defaults, so TemplateForNewWires always names a
        /// template.
        /// </summary>
        private void OnUseTemplateCheckBoxLostFocus(object sender, EventArgs e)
        {
            if (UseTemplateCheckBox.Checked == true)
            {
                // FillData does not run here, so the Factory Defaults lock below has to be applied
                // directly.
                DocumentData.DocData.TemplateForNewWires = SelectedTemplateName;

                if (SelectedTemplateName == DocumentData.FACTORY_DEFAULTS)
                {
                    // CheckBox can't be unchecked if the template used is the Factory Defaults.
                    UseTemplateCheckBox.Enabled = false;
                }
            }
            else
            {
                // If this template is the one used for new wired, set the new wire template to the Factory Defaults template.
                if (SelectedTemplateName == DocumentData.DocData.TemplateForNewWires)
                    DocumentData.DocData.TemplateForNewWires = DocumentData.FACTORY_DEFAULTS;
            }
        }

        private void OnRenameButton(object sender, EventArgs e)
        {
            // Get valid new name:
            HashSet<string> existingNames = new HashSet<string>(DocumentData.DocData.WireTemplates.Keys);
            existingNames.Remove(SelectedTemplateName); // TryParse actually changes the name, so if the user just hits enter, the same name as before will be validated.
            var nameValidator = new NewNameValidator()
            {
                ExistingNames = existingNames
            };
            // The entry starts with the current name.
            var dialog = new SingleLineEntryDialog<string>()
            {
                Title = "Rename Template",
                Message = "Enter new template name:",
                TryParse = nameValidator.Validator,
                Text = SelectedTemplateName
            };
            // Confirming the unchanged name leaves everything as it is.
            if (dialog.ShowModal(RhinoEtoApp.MainWindow) == DialogResult.Ok && dialog.Text != SelectedTemplateName)
            {
                var newTemplateName = dialog.Text;
                // Add before Remove so the template object is never out of the dictionary; Add
                // throws if the name exists, which the validator and the check above prevent.
                DocumentData.DocData.WireTemplates.Add(newTemplateName, DocumentData.DocData.WireTemplates[SelectedTemplateName]);
                DocumentData.DocData.WireTemplates.Remove(SelectedTemplateName);

                // Keeps the template for new wires pointing at the renamed template.
                if (DocumentData.DocData.TemplateForNewWires == SelectedTemplateName)
                    DocumentData.DocData.TemplateForNewWires = newTemplateName;

                // The data store holds a snapshot of the keys, so it is rebuilt after every change
                // to the dictionary.
                TemplateDropDown.DataStore = new DataStoreCollection<string>(DocumentData.DocData.WireTemplates.Keys);
                // SelectedKey is set directly, so FillData does not run again. The foot setters
                // still point to the same moved template object, and the loop setters look it up
                // under the new name.
                TemplateDropDown.SelectedKey = newTemplateName;
            }
        }

        /// <summary>
        /// Suggests a name from the selected one. Example: "Gold 3" becomes base "Gold" with suffix
        /// 4; "Gold" or "Gold 2A" keep the whole name as base with suffix 2.
        /// </summary>
        private void OnNewButton(object sender, EventArgs e)
        {
            // Get suggested name:
            string templateName = SelectedTemplateName;
            int lastSpaceIndex = templateName.LastIndexOf(' ');
            int newNumberSuffix;
            // Substring keeps the leading space, which Int32.TryParse accepts by default, so " 3"
            // parses as 3.
            if (lastSpaceIndex >= 0 && Int32.TryParse(templateName.Substring(lastSpaceIndex), out newNumberSuffix))
            {
                templateName = templateName.Substring(0, templateName.LastIndexOf(' '));
                newNumberSuffix++;
            }
            else
            {
                newNumberSuffix = 2;
            }
            var existingNames = new HashSet<string>(DocumentData.DocData.WireTemplates.Keys); // Create a copy of the hashset so the new name is not stored here.
            var nameValidator = new NewNameValidator()
            {
                ExistingNames = existingNames
            };
            var suggestedName = "";
            // Counts up until the name is free. Example: from "Gold 2", with "Gold 3" taken, it
            // tries "Gold 3" and then settles on "Gold 4".
            do
            {
                suggestedName = templateName + $" {newNumberSuffix}";
                newNumberSuffix++;
            } while (existingNames.Contains(suggestedName));

            // Get valid new name:
            var dialog = new SingleLineEntryDialog<string>()
            {
                Title = "Create New Template",
                Message = "Enter new template name:",
                TryParse = nameValidator.Validator,
                Text = suggestedName
            };
            if (dialog.ShowModal(RhinoEtoApp.MainWindow) == DialogResult.Ok)
            {
                string newTemplateName = dialog.Text;
                // The new template starts from the values of the selected one, which may be
                // Factory Defaults.
                WireTemplate newTemplate = SelectedTemplate.CloneArchivable();
                DocumentData.DocData.WireTemplates.Add(newTemplateName, newTemplate);

                TemplateDropDown.DataStore = new DataStoreCollection<string>(DocumentData.DocData.WireTemplates.Keys);
                // Goes through the property so FillData binds the rows to the new template.
                SelectedTemplateName = newTemplateName;
            }
        }

        private void OnDeleteButton(object sender, EventArgs e)
        {
            // Delete is only enabled for templates other than Factory Defaults.
            if (MessageBox.Show("Are you sure to delete this template?", "Please confirm.", MessageBoxButtons.YesNo, MessageBoxType.Question, MessageBoxDefaultButton.Default)
                == DialogResult.Yes)
            {
                DocumentData.DocData.WireTemplates.Remove(SelectedTemplateName);
                // If the deleted template was used for new wires, Factory Defaults takes its
                // place.
                if (DocumentData.DocData.TemplateForNewWires == SelectedTemplateName)
                    DocumentData.DocData.TemplateForNewWires = DocumentData.FACTORY_DEFAULTS;

                TemplateDropDown.DataStore = new DataStoreCollection<string>(DocumentData.DocData.WireTemplates.Keys);
                // The deleted name no longer exists, so Factory Defaults is selected and the rows
                // are refilled.
                SelectedTemplateName = DocumentData.FACTORY_DEFAULTS;
            }
        }

        private void OnCloseButton(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Clears the list and the selection first, so a failed or cancelled pick leaves WireDefs
        /// empty.
        /// </summary>
        private void PickWireDefs(object sender, EventArgs e)
        {
            WireDefs.Clear();
            Doc.Objects.UnselectAll();

            Result rc = RhinoGet.GetMultipleObjects(
                "Select WireDef objects",
                true, // preselectObjects? User may want to pre-select wires before entering the command.
                new GetObjectGeometryFilter(WireDef.WireDefFilter),
                out var objRefs);

            if (rc != Result.Success)
                return;

            foreach (ObjRef objRef in objRefs)
            {
                // The geometry filter limits picks to wire objects; their WireDef data is loaded
                // from each one.
                var wireDef = PlugInData.Load<WireDef>(objRef, null);
                WireDefs.Add(wireDef);
            }
        }

        private void PickWireDef(object sender, EventArgs e)
        {
            WireDefs.Clear();
            Doc.Objects.UnselectAll();

            Result rc = RhinoGet.GetOneObject(
                "Select WireDef object",
                true, // preselectObjects? User may want to pre-select wires before entering the command.
                new GetObjectGeometryFilter(WireDef.WireDefFilter),
                out var objRef);

            // On cancel the list stays empty, which OnFromWire checks for.
            if (rc != Result.Success)
                return;

            var wireDef = PlugInData.Load<WireDef>(objRef, null);
            WireDefs.Add(wireDef);
        }

        private void OnFromWire(object sender, EventArgs e)
        {
            // Copies only the foot parameters ticked in the copy dialog.
            void GetFootValues(Foot wireFoot, Foot templateFoot)
            {
                if (CopyWireParsDialog.RotCheckBox.Checked == true)
                    templateFoot.Rot = wireFoot.Rot;
                if (CopyWireParsDialog.RotRefCheckBox.Checked == true)
                    templateFoot.RotRef = wireFoot.RotRef;
                if (CopyWireParsDialog.FootSPParsCheckBox.Checked == true)
                    templateFoot.SPParsStr = wireFoot.SPParsStr;
            }

            // An empty list after picking means no wire was picked, and nothing is copied.
            this.PushPickButton(PickWireDef);
            if (WireDefs.Count == 0)
                return;

            WireDef wireDef = WireDefs[0];

            var dialog = new CopyWireParsDialog()
            {
                Title = "Get template values from wire",
                FootSectionHeading = "Get from feet:",
                LoopSectionHeading = "Get from first loop:"
            };
            if (dialog.ShowModal(RhinoEtoApp.MainWindow) != DialogResult.Ok)
                return;

            if (CopyWireParsDialog.SourceCheckBox.Checked == true)
            {
                // A wire's source foot goes into the ball or the wedge source foot, depending on
                // its bond type.
                if (wireDef.LayoutPars.BondType == BondType.BallBond)
                    GetFootValues(wireDef.Feet[0], SelectedTemplate.SourceFootBall);
                else
                    GetFootValues(wireDef.Feet[0], SelectedTemplate.SourceFootWedge);
            }
            // Only Feet[1] is read as the stitch foot, even when a wire has several stitch feet.
            if (CopyWireParsDialog.StitchCheckBox.Checked == true && wireDef.Feet.Count >= 3) // i.e. wireDef has a stitch foot.
                GetFootValues(wireDef.Feet[1], SelectedTemplate.StitchFoot);
            if (CopyWireParsDialog.DestCheckBox.Checked == true)
                GetFootValues(wireDef.Feet[wireDef.Feet.Count - 1], SelectedTemplate.DestFoot);
            // All loop values are taken from Loops[0], matching the dialog heading.
            if (CopyWireParsDialog.HeightCheckBox.Checked == true)
                SelectedTemplate.Loop.Height = wireDef.Loops[0].Height;
            if (CopyWireParsDialog.HeightRefCheckBox.Checked == true)
                SelectedTemplate.Loop.HeightRef = wireDef.Loops[0].HeightRef;
            if (CopyWireParsDialog.LoopSPParsCheckBox.Checked == true)
                SelectedTemplate.Loop.SPParsStr = wireDef.Loops[0].SPParsStr;
            if (CopyWireParsDialog.ShiftACheckBox.Checked == true)
                SelectedTemplate.Loop.ShiftA = wireDef.Loops[0].ShiftA;
            if (CopyWireParsDialog.ShiftBCheckBox.Checked == true)
                SelectedTemplate.Loop.ShiftB = wireDef.Loops[0].ShiftB;

            // Refreshes the rows so they show the values just copied into the template.
            FillData();
        }

        /// <summary>
        /// Each foot is mapped by position: the first is the source, the last is the destination
        /// and any in between are stitches. Example: with 4 feet, foot 0 is the source, feet 1 and
        /// 2 are stitches and foot 3 is the destination.
        /// </summary>
        private void OnApplyButton(object sender, EventArgs e)
        {
            this.PushPickButton(PickWireDefs);
            if (WireDefs.Count == 0)
                return;

            var dialog = new CopyWireParsDialog()
            {
                Title = "Apply Template to Wires",
                FootSectionHeading = "Apply to feet:",
                LoopSectionHeading = "Apply to loops:"
            };
            if (dialog.ShowModal(RhinoEtoApp.MainWindow) != DialogResult.Ok)
                return;

            foreach (WireDef wireDef in WireDefs)
            {
                for (int i = 0; i < wireDef.Feet.Count; i++)
                {
                    Foot templateFoot;
                    if (i == 0)
                    {
                        // When the source section is unticked, the foot is skipped with continue
                        // before any parameter is written.
                        if (CopyWireParsDialog.SourceCheckBox.Checked != true)
                            continue;
                        if (wireDef.LayoutPars.BondType == BondType.BallBond)
                            templateFoot = SelectedTemplate.SourceFootBall;
                        else
                            templateFoot = SelectedTemplate.SourceFootWedge;
                    }
                    else if (i == wireDef.Feet.Count - 1)
                    {
                        if (CopyWireParsDialog.DestCheckBox.Checked != true)
                            continue;
                        templateFoot = SelectedTemplate.DestFoot;
                    }
                    else
                    {
                        if (CopyWireParsDialog.StitchCheckBox.Checked != true)
                            continue;
                        templateFoot = SelectedTemplate.StitchFoot;
                    }
                    if (CopyWireParsDialog.RotCheckBox.Checked == true)
                        wireDef.Feet[i].Rot = templateFoot.Rot;
                    if (CopyWireParsDialog.RotRefCheckBox.Checked == true)
                        wireDef.Feet[i].RotRef = templateFoot.RotRef;
                    if (CopyWireParsDialog.FootSPParsCheckBox.Checked == true)
                        wireDef.Feet[i].SPParsStr = templateFoot.SPParsStr;
                }
                for (int i = 0; i < wireDef.Loops.Count; i++)
                {
                    // The single template loop is applied to every loop of the wire.
                    var templateLoop = SelectedTemplate.Loop;
                    if (CopyWireParsDialog.HeightCheckBox.Checked == true)
                        wireDef.Loops[i].Height = templateLoop.Height;
                    if (CopyWireParsDialog.HeightRefCheckBox.Checked == true)
                        wireDef.Loops[i].HeightRef = templateLoop.HeightRef;
                    if (CopyWireParsDialog.LoopSPParsCheckBox.Checked == true)
                        wireDef.Loops[i].SPParsStr = templateLoop.SPParsStr;
                    if (CopyWireParsDialog.ShiftACheckBox.Checked == true)
                        wireDef.Loops[i].ShiftA = templateLoop.ShiftA;
                    if (CopyWireParsDialog.ShiftBCheckBox.Checked == true)
                        wireDef.Loops[i].ShiftB = templateLoop.ShiftB;
                }
                // UpdateWire runs only when IsChanged reports a change, so wires the copy left as
                // they were are not rebuilt.
                if (wireDef.IsChanged)
                    wireDef.UpdateWire();
            }
            // The views are redrawn once, after all wires are done.
            Doc.Views.Redraw();
        }

        private void TemplateDropDown_SelectedValueChanged(object sender, EventArgs e)
        {
            // Goes through the property, so the rows are refilled for the new selection.
            SelectedTemplateName = TemplateDropDown.SelectedKey;
        }
    }
}
