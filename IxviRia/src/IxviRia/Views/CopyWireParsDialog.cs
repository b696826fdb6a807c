/*
 * A modal dialog that lets the user pick which wire parameter groups to copy, split into a foot
 * section and a loop section, each under a heading. OK closes with DialogResult.Ok and Cancel
 * closes with DialogResult.Cancel. The checkboxes are static, so every instance shows the same
 * controls. Their checked state therefore carries over from one opening to the next, and code can
 * read it through the class after the dialog closes. The section headings start empty and are
 * filled through write-only setters.
 */
using Eto.Forms;

using BrataLix;


namespace IxviRia.Views
{
    internal class CopyWireParsDialog : DialogStorePos<DialogResult>
    {
        /// <summary>
        /// Static, so one checkbox per option is shared by every dialog instance and keeps its
        /// state between openings; each one starts checked.
        /// </summary>
        internal static CheckBox SourceCheckBox { get; } = new CheckBox() { Text = "Source", Checked = true };
        internal static CheckBox StitchCheckBox { get; } = new CheckBox() { Text = "Stitch", Checked = true };
        internal static CheckBox DestCheckBox { get; } = new CheckBox() { Text = "Destination", Checked = true };
        internal static CheckBox RotCheckBox { get; } = new CheckBox() { Text = "Rotation", Checked = true };
        internal static CheckBox RotRefCheckBox { get; } = new CheckBox() { Text = "Rotation reference", Checked = true };
        internal static CheckBox FootSPParsCheckBox { get; } = new CheckBox() { Text = "Support point parameters", Checked = true };
        internal static CheckBox HeightCheckBox { get; } = new CheckBox() { Text = "Height", Checked = true };
        internal static CheckBox HeightRefCheckBox { get; } = new CheckBox() { Text = "Height reference", Checked = true };
        /// <summary>
        /// Its text matches FootSPParsCheckBox's; only the section heading above each one tells the
        /// two apart.
        /// </summary>
        internal static CheckBox LoopSPParsCheckBox { get; } = new CheckBox() { Text = "Support point parameters", Checked = true };
        internal static CheckBox ShiftACheckBox { get; } = new CheckBox() { Text = "Shift A", Checked = true };
        internal static CheckBox ShiftBCheckBox { get; } = new CheckBox() { Text = "Shift B", Checked = true };

        Label FootSectionLabel { get; } = new Label();
        Label LoopSectionLabel { get; } = new Label();

        /// <summary>
        /// Write-only. When it is never set, the foot section heading label stays empty.
        /// </summary>
        internal string FootSectionHeading { set => FootSectionLabel.Text = value; }
        internal string LoopSectionHeading { set => LoopSectionLabel.Text = value; }

        internal CopyWireParsDialog()
        {
            Padding = ViewDefaults.DialogPadding;
            // Result starts as Cancel, so closing the window any way other than OK reports Cancel.
            Result = DialogResult.Cancel;

            DefaultButton = new Button() { Text = "OK" };
            DefaultButton.Click += (sender, e) => Close(DialogResult.Ok);

            AbortButton = new Button() { Text = "Cancel" };
            AbortButton.Click += (sender, e) => Close(DialogResult.Cancel);

            // Foot options form two columns: source, stitch and destination on the left, rotation,
            // rotation reference and support points on the right; ScaleWidth on the first row
            // makes both columns share extra width.
            TableLayout footSection = new TableLayout()
            {
                Spacing = ViewDefaults.Spacing,
                Rows =
                {
                    FootSectionLabel,
                    new TableRow(new TableCell(SourceCheckBox) {ScaleWidth = true}, new TableCell(RotCheckBox) {ScaleWidth = true}),
                    new TableRow(StitchCheckBox, RotRefCheckBox),
                    new TableRow(DestCheckBox, FootSPParsCheckBox)
                }
            };
            TableLayout loopSection = new TableLayout()
            {
                Spacing = ViewDefaults.Spacing,
                Rows =
                {
                    LoopSectionLabel,
                    new TableRow(new TableCell(HeightCheckBox) {ScaleWidth = true}, new TableCell(ShiftACheckBox) {ScaleWidth = true}),
                    new TableRow(HeightRefCheckBox, ShiftBCheckBox),
                    new TableRow(LoopSPParsCheckBox, null)
                }
            };
            TableLayout buttonRow = new TableLayout()
            {
                Spacing = ViewDefaults.Spacing,
                Rows =
                {
                    new TableRow(null, new TableCell(DefaultButton, true), new TableCell(AbortButton, true))
                }
            };

            // The sections are stacked with SectionSpacing, while controls inside each section use
            // the smaller Spacing.
            Content = new TableLayout()
            {
                Spacing = ViewDefaults.SectionSpacing,
                Rows =
                {
                    footSection,
                    loopSection,
                    buttonRow
                }
            };
        }
    }
}
