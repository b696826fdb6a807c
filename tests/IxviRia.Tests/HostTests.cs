/*
 * Drives the console host's Program.Main with scripted standard input and checks what the typed
 * commands print.
 */
using System;
using System.IO;
using Rhino.Runtime;
using RhinoHost;

namespace IxviRia.Tests
{
  public class HostTests : TestHost
  {
    [Fact]
    public void Program_loop_runs_typed_commands_and_a_licensed_command_fails_without_licence()
    {
      Console.SetIn(new StringReader("IxviRiaTest\nBondWire\nCancel\nExit\nIxviRiaTest\n"));
      Program.Main();
      string printed = Output.ToString();
      Assert.Contains("IxviRiaTest: Success", printed);
      Assert.Contains("BondWire: Failure", printed);
      // Exactly one success line is expected, because the IxviRiaTest typed after Exit must never
      // run.
      Assert.Equal(1, printed.Split("IxviRiaTest: Success").Length - 1);
    }
  }
}
