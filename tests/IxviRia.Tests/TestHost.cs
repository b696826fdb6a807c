using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Eto.Forms;
using Rhino;
using Rhino.FileIO;
using Rhino.Runtime;
using Rhino.UI;
using RhinoHost;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace IxviRia.Tests
{
  /// <summary>
  /// Starts the stand-in host once, as the host program does, and gives each test a new document
  /// with fresh document data, typed input and dialogs answered by the test's own steps.
  /// </summary>
  public abstract class TestHost : IDisposable
  {
    readonly Queue<Action<Dialog>> dialogSteps = new Queue<Action<Dialog>>();
    readonly Queue<string> messageAnswers = new Queue<string>();
    protected readonly StringWriter Output = new StringWriter();
    protected readonly List<string> Shown = new List<string>();
    readonly TextWriter consoleOut = Console.Out;

    protected TestHost()
    {
      Host.Start();
      Doc = StubHost.OpenDocument(Host.PlugIn, new BinaryArchiveWriter(), false);
      // Work that an earlier test left queued by the plug-in's event handling is dropped at a command's end.
      Console.SetOut(TextWriter.Null);
      StubHost.RunHostCommand("", Doc, () => Rhino.Commands.Result.Nothing);
      Console.SetOut(Output);
      Console.SetIn(new StringReader(""));
      EtoStandIn.DialogHook = dialog =>
      {
        Shown.Add(dialog.Title);
        if (dialogSteps.Count > 0) dialogSteps.Dequeue()(dialog);
      };
      EtoStandIn.MessageBoxHook = (text, caption, buttons) =>
      {
        Shown.Add(text);
        return messageAnswers.Count > 0 ? Enum.Parse<DialogResult>(messageAnswers.Dequeue()) : DialogResult.None;
      };
      EtoStandIn.FileDialogHook = null;
    }

    public void Dispose()
    {
      Console.SetOut(consoleOut);
      Console.SetIn(new StringReader(""));
    }

    protected RhinoDoc Doc { get; }

    /// <summary>What the user types on the command line, one entry a line.</summary>
    protected static void Type(params string[] lines) => Console.SetIn(new StringReader(string.Join("\n", lines) + "\n"));

    /// <summary>One step a dialog, in the order the dialogs are shown.</summary>
    protected void Answer(params Action<Dialog>[] steps)
    {
      foreach (var step in steps) dialogSteps.Enqueue(step);
    }

    protected void AnswerMessageBoxes(params string[] answers)
    {
      foreach (var answer in answers) messageAnswers.Enqueue(answer);
    }

    protected static Action<Dialog> Click(string caption) => dialog => Assert.True(EtoStandIn.Click(dialog, caption), "no button " + caption);

    /// <summary>Edits the inputs (numbered as the host program numbers them) and clicks a button.</summary>
    protected static Action<Dialog> Edit(string caption, params (int Input, string Value)[] edits) => dialog =>
    {
      foreach (var (input, value) in edits)
        Assert.True(EtoStandIn.Edit(Inputs(dialog)[input - 1], value), $"input {input} refused {value}");
      if (caption != null) Click(caption)(dialog);
    };

    protected static List<Control> Inputs(Dialog dialog) => EtoStandIn.Inputs(dialog);

    /// <summary>Runs the command's own MainAction, behind its licence check, with the plug-in's listening off as RunCommand has it.</summary>
    protected Rhino.Commands.Result Run(string command)
    {
      EventHandling.ListenRhinoObjectChanges = false;
      try
      {
        return (Rhino.Commands.Result)Host.Commands[command].GetType().GetMethod("MainAction", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(Host.Commands[command], new object[] { Doc });
      }
      finally { EventHandling.ListenRhinoObjectChanges = true; }
    }

    protected static void AssertNear(Rhino.Geometry.Point3d expected, Rhino.Geometry.Point3d actual) =>
      Assert.True((expected - actual).Length < 1e-9, $"expected {expected}, got {actual}");

    /// <summary>Answers the "Create New Layout?" box and the Layout Parameters dialog, then draws a wire through the points.</summary>
    internal WireDef DrawWire(string command, params string[] points)
    {
      if (WireLayout.AssociatedLayout(Doc) == null) Answer(Click("Create New Layout"), Click("OK"));
      Type(points.Concat(new[] { "" }).ToArray());
      Assert.Equal(Rhino.Commands.Result.Success, Run(command));
      return BrataLix.PlugInData.Load<WireDef>(Doc.Objects.Last(o => o.Geometry is Rhino.Geometry.PolylineCurve));
    }
  }
}
