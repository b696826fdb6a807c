// Stand-in for the Eto platform that Rhino brings (no registry serves one): every Eto handler is a
// proxy that keeps the values set on it and raises the widget's changed events as a native toolkit
// does. Dialogs, message boxes and file dialogs hand what is shown to a hook that the host program
// or a test sets, and return at once where none is set.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Eto.Forms;

namespace Rhino.UI
{
  public static class EtoStandIn
  {
    static bool initialized;

    /// <summary>Called with each dialog shown modally; it returns once the user is done with it.</summary>
    public static Action<Dialog> DialogHook { get; set; }
    /// <summary>Called with the text, caption and buttons of each message box; returns the answer.</summary>
    public static Func<string, string, MessageBoxButtons, DialogResult> MessageBoxHook { get; set; }
    /// <summary>Called with each file dialog; sets its FileName and returns the answer.</summary>
    public static Func<FileDialog, DialogResult> FileDialogHook { get; set; }

    public static void Initialize()
    {
      if (initialized) return;
      initialized = true;
      var platform = new Platform();
      Eto.Platform.Initialize(platform);
      foreach (var type in typeof(Control).Assembly.GetTypes().Where(t => t.IsInterface && t.IsNested && t.Name == "IHandler" && !t.ContainsGenericParameters))
        platform.Add(type, () => HandlerProxy.Create(type));
      new Application();
    }

    /// <summary>Whether the dialog is shown and not closed yet.</summary>
    public static bool IsOpen(Window window) => HandlerProxy.Of(window)?.Open == true;

    /// <summary>Every control inside the container, in layout order.</summary>
    public static IEnumerable<Control> Controls(Eto.Forms.Container container) => container.Children;

    /// <summary>The controls a user types into or chooses from, in layout order, as the host numbers them.</summary>
    public static List<Control> Inputs(Eto.Forms.Container container) =>
      Controls(container).Where(c => (c is TextControl && !(c is Label) && !(c is Button)) || c is ListControl || c is RadioButtonList).ToList();

    public static Button FindButton(Dialog dialog, string caption) =>
      Controls(dialog).OfType<Button>().FirstOrDefault(b => b.Text == caption && b.Visible)
      ?? new[] { dialog.DefaultButton, dialog.AbortButton }.FirstOrDefault(b => b?.Text == caption);

    /// <summary>Clicks the button with this caption, as a user would; false when there is none or it is disabled.</summary>
    public static bool Click(Dialog dialog, string caption)
    {
      var button = FindButton(dialog, caption);
      if (button == null || !button.Enabled) return false;
      button.PerformClick();
      return true;
    }

    /// <summary>The text a user sees for an item of a list control.</summary>
    public static string ItemText(object item) => item?.ToString() ?? "";

    /// <summary>
    /// Changes an input as a user's edit would: focus, change, leave; a drop-down is opened, an
    /// item whose text matches is chosen, and it is closed.
    /// </summary>
    public static bool Edit(Control control, string value)
    {
      if (!control.Enabled) return false;
      string open = "OnGotFocus", close = "OnLostFocus";
      Action change;
      switch (control)
      {
        case CheckBox checkBox:
          change = () => checkBox.Checked = value.Trim().ToLowerInvariant() is "true" or "on" or "yes" or "x";
          break;
        case ComboBox comboBox:
          change = () => comboBox.Text = value;
          break;
        case TextControl textControl:
          change = () => textControl.Text = value;
          break;
        case DropDown dropDown:
          int index = dropDown.DataStore?.Select(ItemText).ToList().IndexOf(value) ?? -1;
          if (index < 0) return false;
          (open, close) = ("OnDropDownOpening", "OnDropDownClosed");
          change = () => dropDown.SelectedIndex = index;
          break;
        case RadioButtonList radios:
          int radio = radios.DataStore?.Select(ItemText).ToList().IndexOf(value) ?? -1;
          if (radio < 0) return false;
          change = () => radios.SelectedIndex = radio;
          break;
        default:
          return false;
      }
      Raise(control, open);
      change();
      Raise(control, close);
      return true;
    }

    /// <summary>Calls the widget's protected On... method that raises the event of that name.</summary>
    internal static void Raise(object widget, string method)
    {
      for (var type = widget.GetType(); type != null; type = type.BaseType)
      {
        var m = type.GetMethods(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly)
          .FirstOrDefault(mi => mi.Name == method && mi.GetParameters().Length == 1 && typeof(EventArgs).IsAssignableFrom(mi.GetParameters()[0].ParameterType));
        if (m != null)
        {
          m.Invoke(widget, new[] { Activator.CreateInstance(m.GetParameters()[0].ParameterType) });
          return;
        }
      }
    }

    class Platform : Eto.Platform
    {
      public override string ID => "RhinoStandIn";
    }
  }

  /// <summary>An Eto handler that keeps the values set on it.</summary>
  public class HandlerProxy : DispatchProxy
  {
    static readonly Dictionary<string, string> changedEvents = new Dictionary<string, string>
    {
      ["Text"] = "OnTextChanged", ["Checked"] = "OnCheckedChanged", ["SelectedIndex"] = "OnSelectedIndexChanged",
    };
    readonly Dictionary<string, object> values = new Dictionary<string, object>();
    Type handlerType;

    internal bool Open { get; private set; }
    object Widget => values.TryGetValue("Widget", out var w) ? w : null;

    internal static object Create(Type handlerType)
    {
      var proxy = DispatchProxy.Create(handlerType, typeof(HandlerProxy));
      ((HandlerProxy)proxy).handlerType = handlerType;
      return proxy;
    }

    internal static HandlerProxy Of(Eto.Widget widget) => widget?.Handler as HandlerProxy;

    protected override object Invoke(MethodInfo method, object[] args)
    {
      string name = method.Name;
      if (name.StartsWith("set_") && args.Length == 1)
      {
        string property = name.Substring(4);
        values.TryGetValue(property, out var old);
        values[property] = args[0];
        if (changedEvents.TryGetValue(property, out var raise) && !Equals(old ?? Default(method.GetParameters()[0].ParameterType), args[0]) && Widget != null)
          EtoStandIn.Raise(Widget, raise);
        return null;
      }
      if (name.StartsWith("get_") && args.Length == 0)
      {
        if (values.TryGetValue(name.Substring(4), out var value)) return value;
        if (name == "get_Enabled" || name == "get_Visible") return true;
        if (name == "get_SelectedIndex") return -1;
        if (method.ReturnType == typeof(string)) return ""; // a native toolkit gives "" for an unset text
        return Default(method.ReturnType);
      }
      switch (name)
      {
        case "SelectRow":
          values["SelectedRows"] = new[] { (int)args[0] };
          return null;
        case "ShowModal":
          Open = true;
          EtoStandIn.DialogHook?.Invoke((Dialog)Widget);
          return null;
        case "Close":
          if (!Open) return null;
          EtoStandIn.Raise(Widget, "OnClosing");
          Open = false;
          EtoStandIn.Raise(Widget, "OnClosed");
          return null;
        case "ShowDialog" when handlerType == typeof(MessageBox.IHandler):
          return EtoStandIn.MessageBoxHook?.Invoke(Value<string>("Text"), Value<string>("Caption"), Value<MessageBoxButtons>("Buttons")) ?? DialogResult.None;
        case "ShowDialog" when Widget is FileDialog fileDialog:
          return EtoStandIn.FileDialogHook?.Invoke(fileDialog) ?? DialogResult.Cancel;
      }
      return Default(method.ReturnType);
    }

    T Value<T>(string key) => values.TryGetValue(key, out var v) ? (T)v : default(T);

    static object Default(Type type)
    {
      if (type == typeof(void)) return null;
      if (type.IsValueType) return Activator.CreateInstance(type);
      if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(IEnumerable<>))
        return Array.CreateInstance(type.GetGenericArguments()[0], 0);
      return null;
    }
  }
}
