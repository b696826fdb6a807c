/*
 * Two modal dialogs for mailing a request by hand. MailTemplateDialog merges address, subject and
 * body into one read-only text that a button copies to the clipboard. MailTemplateDialogOld offers
 * a button that hands a mailto command to the shell, plus separate buttons that copy address,
 * subject or body. Each class has static helpers that fill in the trial-key or activation-file
 * template and show a MailTemplateDialog modally over the Rhino main window.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Text;
using Eto.Drawing;
using Eto.Forms;
using BrataLix;
using Rhino;
using Rhino.Input;
using Rhino.UI;

namespace IxviRia.Views
{
  class MailTemplateDialog : Dialog
  {
    #region properties
    string MailAddress { get; set; } = "";
    string MailSubject { get; set; } = "";
    string MailBody { get; set; } = "";
    /// <summary>
    /// The full text that the copy button puts on the clipboard; it is set once in the constructor
    /// and never changes afterwards.
    /// </summary>
    string MailTemplate { get; set; } = "";

    #endregion properties

    internal MailTemplateDialog(string title, string text, string address, string subject, string body)
    {
      MailAddress = address;
      MailSubject = subject;
      MailBody = body;

      Padding = ViewDefaults.DialogPadding;
      Resizable = false;
      WindowStyle = WindowStyle.Default;
      Title = title;

      // Builds the template from a header and the body. For address "a", subject "s" and body "b"
      // the result is "send to: a\nsubject: s\n\nb\n". The header uses bare \n, while the bodies
      // passed in by the static helpers use \r\n.
      var templateBuilder = new StringBuilder();
      templateBuilder.Append($"send to: {address}" + "\n");
      templateBuilder.Append($"subject: {subject}" + "\n");
      templateBuilder.Append("\n" + body + "\n");
      MailTemplate = templateBuilder.ToString();

      // The caret is placed at index 0, so the field opens at the start of the template with the
      // send-to line.
      var templateField = new TextArea
      {
        ReadOnly = true,
        Text = MailTemplate,
        Height = 400,
        CaretIndex = 0
      };

      #region copyButton
      Button copyMailTemplateButton = new Button { Text = "Copy mail template" };
      copyMailTemplateButton.Click += CopyMailTemplateButton_Click;
      #endregion

      #region closeButton
      // The same button serves as DefaultButton and AbortButton, so both the default action and
      // the abort action just close the dialog.
      DefaultButton = new Button { Text = "Close" };
      DefaultButton.Click += (sender, e) => Close();
      AbortButton = DefaultButton;
      #endregion

      Content = new TableLayout
      {
        Spacing = ViewDefaults.Spacing,
        Rows =
        {
          new Label{Text=text},
          templateField,
          copyMailTemplateButton,
          DefaultButton
        }
      };

    }
    #region buttons

    void CopyMailTemplateButton_Click(object sender, EventArgs e)
    {
      // add text to clipboard
      Clipboard.Instance.Text = MailTemplate;
      // The message confirms the copy; the clipboard then holds the whole template, header lines
      // included.
      CustomMessageBox.ShowInfo($"Mail template is copied to clipboard. Paste it in your mail client.");
    }

    #endregion buttons

    #region request activation file or trial key

    /// <summary>
    /// opens a modal dialog form a mail template to request a trial key
    /// </summary>
    internal static void RequestTrialKey()
    {
      // The constructor arguments are title, explanatory label text, address, subject and body.
      // The body's placeholders in angle brackets are left for the user to replace.
      var mtd = new MailTemplateDialog(
        "Request 90 Days Trial Key",
        "Extend your trial by sending a mail to wire@vendor.example.\n" +
          "Use the below mail template and your preferred mail\n" +
          "program to send the mail\n",
        "wire@vendor.example",
        "Request for 90 days trial",
        "Hello,\r\n\r\nI'm interested in using IxviRia and like to test it for 90 days. Could you please send me an activation key?\r\n\r\nfull name: <please fill>\r\ncompany: <please fill>\r\naddress: <please fill>\r\ncity: <please fill>\r\ncountry: <please fill>\r\nphone: <optionally fill>\r\nI learned about IxviRia from: <please fill>\r\n\r\nthanks and regards,\r\n\r\n<your name>\r\n"
        );
      mtd.ShowModal(RhinoEtoApp.MainWindow);
    }

    /// <summary>
    /// opens a modal dialog form a mail template to request an activation file
    /// </summary>
    internal static void RequestActivationFile()
    {
      // The hostname and device code are filled in automatically below; the license key
      // placeholder stays for the user to complete.
      string body =
        "Hello,\r\n" +
        "\r\n" +
        "Could you please send me an activation file for the following device:\r\n" +
        "\r\n" +
        "Hostname: <hostname>\r\n" +
        "Device code: <device code>\r\n" +
        "License key: <please fill>\r\n" +
        "\r\n" +
        "thanks and regards,\r\n" +
        "\r\n" +
        "<your name>\r\n";
      body = body.Replace("<hostname>", System.Environment.MachineName);
      // The device code comes from License.LocalMachineCode, so the request identifies the machine
      // this dialog runs on.
      body = body.Replace("<device code>", License.LocalMachineCode);
      var mtd = new MailTemplateDialog(
        "Request Activation File for Offline Activation",
        "Request an offline activation file by sending a mail\n" +
          "to wire@vendor.example.\n" +
          "Use the below mail template and your preferred mail\n" +
          "program to send the mail\n",
        "wire@vendor.example",
        "Request for activation file",
        body
        );
      mtd.ShowModal(RhinoEtoApp.MainWindow);
    }
    #endregion request activation file or trial key
  }


  /// <summary>
  /// Unlike MailTemplateDialog, it keeps no combined template. Each copy button carries its own
  /// text, and one button builds a mailto command for the default mail client.
  /// </summary>
  class MailTemplateDialogOld : Dialog
  {
    #region properties
    string MailAddress { get; set; } = "";
    string MailSubject { get; set; } = "";
    string MailBody { get; set; } = "";

    #endregion properties

    internal MailTemplateDialogOld(string title, string text, string address, string subject, string body)
    {
      MailAddress = address;
      MailSubject = subject;
      MailBody = body;

      Padding = ViewDefaults.DialogPadding;
      Resizable = false;
      WindowStyle = WindowStyle.Default;
      Title = title;

      #region buttons
      Button openMailClientButton = new Button { Text = "Open mail client with template" };
      openMailClientButton.Click += OpenMailClientButton_Click;

      // DataContext holds a two-element array: index 0 is the caption used in the confirmation
      // message, and index 1 is the text copied. CopyButton_Click relies on this layout.
      Button copyMailAddressButton = new Button { Text = $"Copy mail address: {MailAddress}", DataContext = new string[] { "Mail address", MailAddress } };
      copyMailAddressButton.Click += CopyButton_Click;

      Button copyMailSubjectButton = new Button { Text = $"Copy subject: {MailSubject}", DataContext = new string[] { "Subject", MailSubject } };
      copyMailSubjectButton.Click += CopyButton_Click;

      Button copyMailBodyButton = new Button { Text = "Copy mail body", DataContext = new string[] { "Mail body ", MailBody } };
      copyMailBodyButton.Click += CopyButton_Click;

      DefaultButton = new Button { Text = "Close" };
      DefaultButton.Click += (sender, e) => Close();
      AbortButton = DefaultButton;
      #endregion buttons
      Content = new TableLayout
      {
        Spacing = ViewDefaults.SectionSpacing,
        Rows =
        {
          new TableLayout
          {
            Spacing = ViewDefaults.Spacing,
            Rows =
            {
              new Label{Text=text},
              openMailClientButton
            }
          },
          new TableLayout
          {
            Spacing = ViewDefaults.Spacing,
            Rows =
            {
              new Label{Text="If pressing the above botton does not work as expected,\nmanually copy and paste the message template to your\nmail client using the buttons below."},
              copyMailAddressButton,
              copyMailSubjectButton,
              copyMailBodyButton
            }
          },
          DefaultButton
        }
      };
    }
    #region buttons
    /// <summary>
    /// Shared by the three copy buttons. It reads the sender's DataContext pair, copies element 1
    /// and names element 0 in the info message.
    /// </summary>
    void CopyButton_Click(object sender, EventArgs e)
    {
      // get action-button property 
      var button = sender as Button;
      var copyText = button.DataContext as string[];
      // add text to clipboard
      Clipboard.Instance.Text = copyText[1];
      CustomMessageBox.ShowInfo($"{copyText[0]} is copied to clipboard. Paste it in your mail client.");
    }

    /// <summary>
    /// opens mail client with message template. Best is to use Outlook as client because formatting is left intact (new lines). 
    /// Will open the user's default mail client, even when it's Outlook the text can tacitly not be submitted and left in the inbox
    /// It is copied to the mail editor, because not all formating (new lines) are respected, this has to be corrected by the user.
    /// </summary> 
    void OpenMailClientButton_Click(object sender, EventArgs e)
    {
      // newlines are encoded \r\n which doesn't work for Outlook, sadly
      var command = new StringBuilder();
      // The whole mailto URI is wrapped in double quotes so it reaches explorer.exe as a single
      // argument, spaces included.
      command.Append("\"mailto:");
      command.Append(MailAddress);
      command.Append("?subject=");
      command.Append(MailSubject.Replace(" ", "%20"));
      command.Append("&body=");
      // Only spaces and line breaks are escaped. For "a b\r\n", spaces give "a%20b\r\n", \n gives
      // "a%20b\r%0D%0A", and removing \r gives "a%20b%0D%0A", so each \r\n pair becomes one
      // encoded CRLF.
      command.Append(MailBody
        .Replace(" ", "%20")
        .Replace("\n", "%0D%0A")
        .Replace("\r", ""));
      command.Append("\"");
      try
      {
        // explorer.exe receives the quoted mailto URI and passes it on to whatever handler is
        // registered for mailto.
        System.Diagnostics.Process.Start("explorer.exe", command.ToString());
      }
      catch (Win32Exception ex)
      {
        // A Win32Exception with this error code shows its message. A Win32Exception with any other
        // code is caught without any message to the user.
        if (ex.ErrorCode == -2147467259)
        {
          MessageBox.Show(ex.Message, MessageBoxType.Information);
        }
      }
      catch (Exception ex)
      {
        MessageBox.Show(ex.Message, MessageBoxType.Information);
      }
    }
    #endregion buttons

    #region request activation file or trial key

    /// <summary>
    /// opens a modal dialog form a mail template to request a trial key
    /// </summary>
    internal static void RequestTrialKey()
    {
      // Both static helpers of this class create and show a MailTemplateDialog, not a
      // MailTemplateDialogOld. Their label text refers to a button that opens the mail client.
      var mtd = new MailTemplateDialog(
        "Request 90 Days Trial Key",
        "Extend your trial by sending a mail to wire@vendor.example.\n" +
          "Click the button below to open the request template in\n" +
          "your mail client.",
        "wire@vendor.example",
        "Request for 90 days trial",
        "Hello,\r\n\r\nI'm interested in using IxviRia and like to test it for 90 days. Could you please send me an activation key?\r\n\r\nfull name: <please fill>\r\ncompany: <please fill>\r\naddress: <please fill>\r\ncity: <please fill>\r\ncountry: <please fill>\r\nphone: <optionally fill>\r\nI learned about IxviRia from: <please fill>\r\n\r\n<delete the following if not appropriate>\r\nPlease send me a key for <number> devices as some of my collegues might be interested as well.\r\n\r\n\r\nthanks and regards,\r\n\r\n<your name>\r\n"
        );
      mtd.ShowModal(RhinoEtoApp.MainWindow);
    }

    /// <summary>
    /// opens a modal dialog form a mail template to request an activation file
    /// </summary>
    internal static void RequestActivationFile()
    {
      string body =
        "Hello,\r\n" +
        "\r\n" +
        "Could you please send me an activation file for the following device:\r\n" +
        "\r\n" +
        "Hostname: <hostname>\r\n" +
        "Device code: <device code>\r\n" +
        "License key: <please fill>\r\n" +
        "\r\n" +
        "thanks and regards,\r\n" +
        "\r\n" +
        "<your name>\r\n";
      // Same placeholder replacement as in MailTemplateDialog.RequestActivationFile. The body text
      // and the order of the two Replace calls match.
      body = body.Replace("<hostname>", System.Environment.MachineName);
      body = body.Replace("<device code>", License.LocalMachineCode);
      var mtd = new MailTemplateDialog(
        "Request Activation File for Offline Activation",
        "Request an offline activation file by sending a mail to\n" +
          "wire@vendor.example. Click the button below to open the\n" +
          "request template in your mail client.",
        "wire@vendor.example",
        "Request for activation file",
        body
        );
      mtd.ShowModal(RhinoEtoApp.MainWindow);
    }
    #endregion request activation file or trial key
  }
}
