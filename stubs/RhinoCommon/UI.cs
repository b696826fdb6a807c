// Stand-in for Rhino.UI: the options page base class, Rhino's main window and the Eto extensions
// that Rhino adds to windows and dialogs.
using System;
using Eto.Forms;

namespace Rhino.UI
{
  public abstract class OptionsDialogPage
  {
    protected OptionsDialogPage(string englishPageTitle) { EnglishPageTitle = englishPageTitle; }
    public string EnglishPageTitle { get; }
    public bool Modified { get; set; }
    public virtual bool OnApply() => true;
    public virtual void OnCancel() { }
    public abstract object PageControl { get; }
  }

  public static class RhinoEtoApp
  {
    /// <summary>Rhino's main window; this host has none, so dialogs are shown without an owner.</summary>
    public static Window MainWindow => null;
  }

  public static class EtoExtensions
  {
    public static void RestorePosition(this Window window) { }
    public static void SavePosition(this Window window) { }

    /// <summary>Lets the user pick in the document while the dialog steps aside, then shows it again.</summary>
    public static void PushPickButton(this Window window, EventHandler<EventArgs> pickHandler) => pickHandler(window, EventArgs.Empty);

    public static void ShowSemiModal(this Dialog dialog, RhinoDoc doc, Window parent) => dialog.ShowModal(parent);
  }
}
