/*
 * A confirmation dialog for starting a trial licence on this machine. It shows the local machine
 * code and host name, which are read once when the dialog is built. The Activate button calls
 * License.ActivateTrial and then closes the dialog. Cancel closes it without any licensing call.
 */
using System;

using Eto.Forms;
using BrataLix;


namespace IxviRia.Views
{
    internal class ActivateTrialDialog : Dialog
    {
        internal ActivateTrialDialog()
        {
            Padding = ViewDefaults.DialogPadding;
            Resizable = false;
            WindowStyle = WindowStyle.Default;

            Title = "Activate 15 days trial for IxviRia";

            // The text only describes what activation sends; the values actually shown come from
            // the device-code and host-name rows in the layout below.
            Label lbl = new Label() { Text = "By clicking the Activate button you will activate this device for a 15 days trial.\n" +
                "The information below will be sent to DalleMex GmbH using the licensing cloud service Cryptolens.\n" +
                "The host name is used as friendly device name for easier management of activated devices\n" +
                "(e. g. for deactivating devices on which IxviRia is not used anymore)."};

            // Assigning DefaultButton and AbortButton lets Eto run these buttons for the Enter and
            // Escape keys as well as for clicks.
            DefaultButton = new Button() { Text = "Activate" };
            DefaultButton.Click += OnActivateButton;

            AbortButton = new Button() { Text = "Cancel" };
            AbortButton.Click += (sender, e) => Close();

            // The outer table stacks the explanation, a two-column grid of captions and values,
            // and the button row; the leading null cell in the button row is an empty cell to the
            // left of both buttons.
            TableLayout til = new TableLayout()
            {
                Spacing = ViewDefaults.SectionSpacing,
                Rows =
                {
                    lbl,
                    new TableLayout()
                    {
                        Spacing = ViewDefaults.Spacing,
                        Rows =
                        {
                            new TableRow(
                                new TableCell(new Label(){Text = "Device code:" }),
                                new TableCell(new Label(){Text = License.LocalMachineCode})),
                            new TableRow(
                                new TableCell(new Label(){Text = "Hostname:" }),
                                new TableCell(new Label(){Text = Environment.MachineName}))
                        }
                    },

                    new TableLayout()
                    {
                        Spacing = ViewDefaults.Spacing,
                        Rows =
                        {
                            new TableRow(null, new TableCell(DefaultButton, true), new TableCell(AbortButton, true))
                        }
                    }
                }
            };

            Content = til;
        }

        /// <summary>
        /// ActivateTrial runs before Close, so if it throws, Close is never reached and the dialog
        /// stays open.
        /// </summary>
        void OnActivateButton(object sender, EventArgs e)
        {
            // apply
            License.ActivateTrial();
            Close();
            return;
        }
    }
}
