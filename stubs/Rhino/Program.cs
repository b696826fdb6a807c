// Stand-in for the Rhino host program, which can't run here: it starts the Eto stand-in platform,
// creates a document, creates and loads the plug-in as Rhino does, and runs commands typed on
// standard input. Dialogs, message boxes and file dialogs are shown as text and answered by typing.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Eto.Forms;
using Rhino;
using Rhino.Commands;
using Rhino.PlugIns;
using Rhino.Runtime;
using Rhino.UI;
using Command = Rhino.Commands.Command;

namespace RhinoHost
{
  public static class Host
  {
    public static PlugIn PlugIn { get; private set; }
    public static Dictionary<string, Command> Commands { get; private set; }

    /// <summary>Starts the host once: platform, document, plug-in and its commands.</summary>
    public static void Start()
    {
      if (PlugIn != null) return;
      EtoStandIn.Initialize();
      RhinoDoc.Create(null);
      var assembly = Assembly.Load("IxviRia");
      PlugIn = StubHost.LoadPlugIn(assembly, out LoadReturnCode code);
      Commands = StubHost.CreateCommands(assembly).ToDictionary(c => c.EnglishName, StringComparer.OrdinalIgnoreCase);
      Console.WriteLine($"IxviRia plug-in loaded: {code}. Commands: {string.Join(", ", Commands.Keys.OrderBy(k => k))}, DocumentProperties, Exit.");
    }

    /// <summary>Runs one typed command; false when the program should end.</summary>
    public static bool Execute(string line)
    {
      string name = line.Trim();
      if (name.Equals("Exit", StringComparison.OrdinalIgnoreCase)) return false;
      if (name == "") return true;
      if (name.Equals("DocumentProperties", StringComparison.OrdinalIgnoreCase))
        ShowDocumentProperties();
      else if (Commands.TryGetValue(name, out Command command))
        Console.WriteLine($"{command.EnglishName}: {StubHost.RunCommand(command, RhinoDoc.ActiveDoc, RunMode.Interactive)}");
      else
        Console.WriteLine($"Unknown command: {name}");
      // Idle is raised only here, once after each typed line. Rhino raises it again and again
      // whenever the application is idle.
      StubHost.RaiseIdle();
      return true;
    }

    /// <summary>Rhino's DocumentProperties: each page of the plug-in in a dialog, applied on OK, cancelled on Cancel.</summary>
    static void ShowDocumentProperties()
    {
      // Each page gets its own modal dialog, shown one after another, and OK or Cancel acts on
      // that page alone. Rhino shows all Document Properties pages together in one window.
      foreach (var page in StubHost.DocumentPropertiesPages(PlugIn, RhinoDoc.ActiveDoc))
      {
        var dialog = new Dialog<bool> { Title = "Document Properties: " + page.EnglishPageTitle };
        dialog.DefaultButton = new Button { Text = "OK" };
        dialog.DefaultButton.Click += (s, e) => dialog.Close(true);
        dialog.AbortButton = new Button { Text = "Cancel" };
        dialog.AbortButton.Click += (s, e) => dialog.Close(false);
        dialog.Content = new TableLayout((Control)page.PageControl, new TableRow(null, dialog.DefaultButton, dialog.AbortButton));
        if (dialog.ShowModal(RhinoEtoApp.MainWindow)) page.OnApply();
        else page.OnCancel();
      }
    }
  }

  public static class ConsoleDialogs
  {
    /// <summary>Reads a typed line, echoed when the input is not a terminal; null at end of input.</summary>
    internal static string ReadLine()
    {
      string line = Console.ReadLine();
      if (line != null && Console.IsInputRedirected) Console.WriteLine(line);
      return line;
    }

    static string Choices(IEnumerable<object> items) => string.Join(" | ", items?.Select(EtoStandIn.ItemText) ?? new string[0]);

    static string Describe(Control input)
    {
      string state = input.Enabled ? "" : " (disabled)";
      switch (input)
      {
        case CheckBox checkBox: return $"[{(checkBox.Checked == true ? "x" : " ")}] {checkBox.Text}{state}";
        case ComboBox comboBox: return $"{comboBox.Text} (choices: {Choices(comboBox.DataStore)}){state}";
        case DropDown dropDown: return $"{EtoStandIn.ItemText(dropDown.SelectedValue)} (choices: {Choices(dropDown.DataStore)}){state}";
        case RadioButtonList radios: return $"{EtoStandIn.ItemText(radios.SelectedValue)} (choices: {Choices(radios.DataStore)}){state}";
        case TextArea textArea: return $"\"{textArea.Text}\"{state}";
        case TextControl text: return $"{text.Text}{state}";
      }
      return "";
    }

    static void Print(Dialog dialog)
    {
      Console.WriteLine($"=== {dialog.Title} ===");
      var inputs = EtoStandIn.Inputs(dialog);
      foreach (var control in EtoStandIn.Controls(dialog))
      {
        if (control is Label label && label.Visible) Console.WriteLine("  " + label.Text.TrimEnd().Replace("\n", "\n  "));
        else if (inputs.Contains(control)) Console.WriteLine($"  {inputs.IndexOf(control) + 1}={Describe(control)}");
      }
      var buttons = EtoStandIn.Controls(dialog).OfType<Button>().Where(b => !string.IsNullOrEmpty(b.Text)).Select(b => b.Enabled ? $"[{b.Text}]" : $"[{b.Text} (disabled)]");
      Console.WriteLine("  Buttons: " + string.Join(" ", buttons.Append("[x] (close box)")));
    }

    /// <summary>Shows the dialog and reads "N=value" edits, button captions and "x" for the close box until it closes or input ends.</summary>
    public static void ShowDialog(Dialog dialog)
    {
      Print(dialog);
      while (EtoStandIn.IsOpen(dialog))
      {
        string line = ReadLine();
        if (line == null) return;
        int eq = line.IndexOf('=');
        var inputs = EtoStandIn.Inputs(dialog);
        if (eq > 0 && int.TryParse(line.Substring(0, eq), out int n) && n >= 1 && n <= inputs.Count)
        {
          if (!EtoStandIn.Edit(inputs[n - 1], line.Substring(eq + 1)))
            Console.WriteLine($"  Input {n} can't take that.");
          else if (!string.IsNullOrEmpty(inputs[n - 1].ToolTip) && inputs[n - 1] is TextControl text && text.TextColor == Eto.Drawing.Colors.Red)
            Console.WriteLine($"  {n}: {inputs[n - 1].ToolTip}");
        }
        else if (line.Trim() == "x")
          dialog.Close();
        else if (!EtoStandIn.Click(dialog, line.Trim()))
          Console.WriteLine($"  No enabled button or input: {line}");
        if (EtoStandIn.IsOpen(dialog)) Print(dialog);
      }
    }

    public static DialogResult ShowMessageBox(string text, string caption, MessageBoxButtons buttons)
    {
      var answers = buttons switch
      {
        MessageBoxButtons.OKCancel => new[] { DialogResult.Ok, DialogResult.Cancel },
        MessageBoxButtons.YesNo => new[] { DialogResult.Yes, DialogResult.No },
        MessageBoxButtons.YesNoCancel => new[] { DialogResult.Yes, DialogResult.No, DialogResult.Cancel },
        _ => new[] { DialogResult.Ok },
      };
      Console.WriteLine($"=== {caption} ===\n  {text}\n  Buttons: {string.Join(" ", answers.Select(a => $"[{a}]"))}");
      string line = ReadLine();
      return answers.FirstOrDefault(a => a.ToString().Equals(line?.Trim(), StringComparison.OrdinalIgnoreCase));
    }

    public static DialogResult ShowFileDialog(FileDialog dialog)
    {
      Console.WriteLine($"=== {(string.IsNullOrEmpty(dialog.Title) ? "Open" : dialog.Title)} ===\n  File path:");
      string line = ReadLine();
      if (string.IsNullOrWhiteSpace(line)) return DialogResult.Cancel;
      dialog.FileName = line.Trim();
      return DialogResult.Ok;
    }
  }

  public static class Program
  {
    public static void Main()
    {
      Host.Start();
      EtoStandIn.DialogHook = ConsoleDialogs.ShowDialog;
      EtoStandIn.MessageBoxHook = ConsoleDialogs.ShowMessageBox;
      EtoStandIn.FileDialogHook = ConsoleDialogs.ShowFileDialog;
      while (true)
      {
        Console.WriteLine("Command:");
        string line = ConsoleDialogs.ReadLine();
        if (line == null || !Host.Execute(line)) break;
      }
    }
  }
}
