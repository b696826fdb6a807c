// Stand-in for RhinoCommon's ArchivableDictionary (Rhino.Collections): the typed, ordered key and
// value store that Rhino saves with objects, layers and documents, with the calls the plug-in makes.
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.Geometry;

namespace Rhino.Collections
{
  public class ArchivableDictionary
  {
    readonly List<KeyValuePair<string, object>> items = new List<KeyValuePair<string, object>>();

    public ArchivableDictionary() { }
    public ArchivableDictionary(int version) { Version = version; }

    public int Version { get; set; }
    public int Count => items.Count;
    public ICollection<string> Keys => items.Select(i => i.Key).ToList();
    public object this[string key] => TryGetValue(key, out object value) ? value : throw new KeyNotFoundException(key);

    bool TryGetValue(string key, out object value)
    {
      int i = items.FindIndex(p => p.Key == key);
      value = i < 0 ? null : items[i].Value;
      return i >= 0;
    }

    bool SetValue(string key, object value)
    {
      if (string.IsNullOrEmpty(key)) return false;
      int i = items.FindIndex(p => p.Key == key);
      if (i < 0) items.Add(new KeyValuePair<string, object>(key, value));
      else items[i] = new KeyValuePair<string, object>(key, value);
      return true;
    }

    public bool Set(string key, bool val) => SetValue(key, val);
    public bool Set(string key, byte val) => SetValue(key, val);
    public bool Set(string key, sbyte val) => SetValue(key, val);
    public bool Set(string key, short val) => SetValue(key, val);
    public bool Set(string key, ushort val) => SetValue(key, val);
    public bool Set(string key, int val) => SetValue(key, val);
    public bool Set(string key, uint val) => SetValue(key, val);
    public bool Set(string key, long val) => SetValue(key, val);
    public bool Set(string key, float val) => SetValue(key, val);
    public bool Set(string key, double val) => SetValue(key, val);
    public bool Set(string key, string val) => SetValue(key, val);
    public bool Set(string key, Guid val) => SetValue(key, val);
    public bool Set(string key, Vector3d val) => SetValue(key, val);
    public bool Set(string key, ArchivableDictionary val) => SetValue(key, val);

    /// <summary>Enums are kept by member name, so a name stored as a plain string reads back too.</summary>
    public bool SetEnumValue<T>(string key, T enumValue) where T : struct, Enum => SetValue(key, enumValue.ToString());
    public bool SetEnumValue<T>(T enumValue) where T : struct, Enum => SetEnumValue(typeof(T).Name, enumValue);
    public T GetEnumValue<T>(string key) where T : struct, Enum
    {
      object value = this[key];
      if (value is string name) return Enum.Parse<T>(name);
      return (T)Enum.ToObject(typeof(T), value);
    }
    public T GetEnumValue<T>() where T : struct, Enum => GetEnumValue<T>(typeof(T).Name);

    T Get<T>(string key) => (T)this[key];
    public bool GetBool(string key) => Get<bool>(key);
    public int GetInteger(string key) => Convert.ToInt32(this[key]);
    public double GetDouble(string key) => Convert.ToDouble(this[key]);
    public string GetString(string key) => Get<string>(key);
    public Guid GetGuid(string key) => Get<Guid>(key);
    public Vector3d GetVector3d(string key) => Get<Vector3d>(key);
    public ArchivableDictionary GetDictionary(string key) => Get<ArchivableDictionary>(key);

    bool TryGet<T>(string key, out T value)
    {
      bool found = TryGetValue(key, out object obj) && obj is T;
      value = found ? (T)obj : default(T);
      return found;
    }
    public bool TryGetDictionary(string key, out ArchivableDictionary value) => TryGet(key, out value);
    public bool TryGetInteger(string key, out int value) => TryGet(key, out value);
    public bool TryGetDouble(string key, out double value) => TryGet(key, out value);
    public bool TryGetFloat(string key, out float value) => TryGet(key, out value);

    public bool Remove(string key) => items.RemoveAll(p => p.Key == key) > 0;

    /// <summary>Deep copy: nested dictionaries are copied too.</summary>
    public ArchivableDictionary Clone()
    {
      var clone = new ArchivableDictionary(Version);
      foreach (var item in items)
        clone.items.Add(new KeyValuePair<string, object>(item.Key, item.Value is ArchivableDictionary d ? d.Clone() : item.Value));
      return clone;
    }
  }
}
