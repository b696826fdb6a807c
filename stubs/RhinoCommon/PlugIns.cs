// Stand-in for RhinoCommon's plug-in and command classes (Rhino.PlugIns, Rhino.Commands,
// Rhino.FileIO) and for what Rhino itself does with them: create and load the plug-in, run its
// commands, write and read its document data and ask for its document properties pages.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Rhino.Collections;
using Rhino.FileIO;
using Rhino.PlugIns;
using Rhino.UI;

namespace Rhino.PlugIns
{
  public enum LoadReturnCode { Success, ErrorShowDialog, ErrorNoDialog }
  public enum PlugInLoadTime { Disabled, AtStartup, WhenNeeded }

  /// <summary>The plug-in's settings, kept in memory for the host's session.</summary>
  public class PersistentSettings
  {
    readonly Dictionary<string, object> values = new Dictionary<string, object>();
    public int GetInteger(string key, int defaultValue) => values.TryGetValue(key, out var v) && v is int i ? i : defaultValue;
    public void SetInteger(string key, int value) => values[key] = value;
    public string GetString(string key, string defaultValue) => TryGetString(key, out var s) ? s : defaultValue;
    public void SetString(string key, string value) => values[key] = value;
    public bool TryGetString(string key, out string value)
    {
      value = values.TryGetValue(key, out var v) ? v as string : null;
      return value != null;
    }
  }

  public abstract class PlugIn
  {
    public PersistentSettings Settings { get; } = new PersistentSettings();
    public Assembly Assembly => GetType().Assembly;
    public string Version => Assembly.GetName().Version.ToString();
    public virtual PlugInLoadTime LoadTime => PlugInLoadTime.WhenNeeded;

    protected virtual LoadReturnCode OnLoad(ref string errorMessage) => LoadReturnCode.Success;
    protected virtual bool ShouldCallWriteDocument(FileWriteOptions options) => false;
    protected virtual void WriteDocument(RhinoDoc doc, BinaryArchiveWriter archive, FileWriteOptions options) { }
    protected virtual void ReadDocument(RhinoDoc doc, BinaryArchiveReader archive, FileReadOptions options) { }
    protected virtual void DocumentPropertiesDialogPages(RhinoDoc doc, List<OptionsDialogPage> pages) { }

    internal LoadReturnCode Load(ref string errorMessage) => OnLoad(ref errorMessage);
    internal bool CallShouldWrite(FileWriteOptions options) => ShouldCallWriteDocument(options);
    internal void CallWrite(RhinoDoc doc, BinaryArchiveWriter archive, FileWriteOptions options) => WriteDocument(doc, archive, options);
    internal void CallRead(RhinoDoc doc, BinaryArchiveReader archive, FileReadOptions options) => ReadDocument(doc, archive, options);
    internal void CallPages(RhinoDoc doc, List<OptionsDialogPage> pages) => DocumentPropertiesDialogPages(doc, pages);
  }
}

namespace Rhino.Commands
{
  public enum Result { Success, Cancel, Nothing, Failure }
  public enum RunMode { Interactive, Scripted }
  [Flags] public enum Style { None = 0, Hidden = 1 }

  [AttributeUsage(AttributeTargets.Class)]
  public class CommandStyleAttribute : Attribute
  {
    public CommandStyleAttribute(Style styles) { }
  }

  public class CommandEventArgs : EventArgs
  {
    internal CommandEventArgs(string englishName, RhinoDoc doc) { CommandEnglishName = englishName; Document = doc; }
    public string CommandEnglishName { get; }
    public RhinoDoc Document { get; }
  }

  public class CustomUndoEventArgs : EventArgs { }

  public abstract class Command
  {
    public abstract string EnglishName { get; }
    protected abstract Result RunCommand(RhinoDoc doc, RunMode mode);

    public static event EventHandler<CommandEventArgs> BeginCommand;
    public static event EventHandler<CommandEventArgs> EndCommand;

    /// <summary>Runs a command as Rhino does, between the begin and end command events.</summary>
    internal static Result Run(string englishName, RhinoDoc doc, Func<Result> run)
    {
      BeginCommand?.Invoke(null, new CommandEventArgs(englishName, doc));
      Result result = run();
      EndCommand?.Invoke(null, new CommandEventArgs(englishName, doc));
      return result;
    }
    internal Result Run(RhinoDoc doc, RunMode mode) => Run(EnglishName, doc, () => RunCommand(doc, mode));
  }
}

namespace Rhino.FileIO
{
  public class FileWriteOptions
  {
    public bool WriteGeometryOnly { get; set; }
    public bool WriteUserData { get; set; } = true;
  }

  public class FileReadOptions
  {
    public bool NewMode { get; set; }
    public bool OpenMode { get; set; }
  }

  /// <summary>An in-memory archive: the dictionaries written, in order.</summary>
  public class BinaryArchiveWriter
  {
    internal List<ArchivableDictionary> Dictionaries { get; } = new List<ArchivableDictionary>();
    public bool WriteDictionary(ArchivableDictionary dictionary)
    {
      Dictionaries.Add(dictionary.Clone());
      return true;
    }
  }

  public class BinaryArchiveReader
  {
    readonly Queue<ArchivableDictionary> dictionaries;
    public BinaryArchiveReader(BinaryArchiveWriter written) { dictionaries = new Queue<ArchivableDictionary>(written.Dictionaries.Select(d => d.Clone())); }
    /// <summary>The next dictionary written, or null when the archive holds no more.</summary>
    public ArchivableDictionary ReadDictionary() => dictionaries.Count > 0 ? dictionaries.Dequeue() : null;
  }
}

namespace Rhino.Runtime
{
  using Rhino.Commands;

  /// <summary>What the Rhino host does with a plug-in, for the stand-in host program and tests.</summary>
  public static class StubHost
  {
    /// <summary>Creates the one PlugIn subclass of the assembly, as Rhino does, and loads it.</summary>
    public static PlugIn LoadPlugIn(Assembly assembly, out LoadReturnCode code)
    {
      var type = assembly.GetTypes().Single(t => t.IsSubclassOf(typeof(PlugIn)) && !t.IsAbstract);
      var plugIn = (PlugIn)Activator.CreateInstance(type);
      string message = "";
      code = plugIn.Load(ref message);
      return plugIn;
    }

    public static IEnumerable<Command> CreateCommands(Assembly assembly) =>
      assembly.GetTypes().Where(t => t.IsSubclassOf(typeof(Command)) && !t.IsAbstract).Select(t => (Command)Activator.CreateInstance(t));

    public static Result RunCommand(Command command, RhinoDoc doc, RunMode mode) => command.Run(doc, mode);

    /// <summary>Runs one of Rhino's own commands (such as "Open") between the command events.</summary>
    public static Result RunHostCommand(string englishName, RhinoDoc doc, Func<Result> run) => Command.Run(englishName, doc, run);

    public static void RaiseIdle() => RhinoApp.RaiseIdle();

    /// <summary>Saves the plug-in's document data as Rhino does when it writes a file.</summary>
    public static BinaryArchiveWriter WriteDocument(PlugIn plugIn, RhinoDoc doc, FileWriteOptions options)
    {
      var archive = new BinaryArchiveWriter();
      if (plugIn.CallShouldWrite(options)) plugIn.CallWrite(doc, archive, options);
      return archive;
    }

    /// <summary>Opens a document (a new one, unless merging) and reads the plug-in's data into it.</summary>
    public static RhinoDoc OpenDocument(PlugIn plugIn, BinaryArchiveWriter written, bool merge)
    {
      RhinoDoc doc = merge ? RhinoDoc.ActiveDoc : RhinoDoc.Create(null);
      RhinoDoc.OnBeginOpenDocument(merge, false);
      plugIn.CallRead(doc, new BinaryArchiveReader(written), new FileReadOptions { OpenMode = !merge });
      return doc;
    }

    public static List<OptionsDialogPage> DocumentPropertiesPages(PlugIn plugIn, RhinoDoc doc)
    {
      var pages = new List<OptionsDialogPage>();
      plugIn.CallPages(doc, pages);
      return pages;
    }
  }
}
