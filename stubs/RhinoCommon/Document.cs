// Stand-in for the Rhino document (RhinoDoc with its object and layer tables, objects, layers and the
// document events) and RhinoApp: an in-memory document that fires its events as Rhino fires them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Rhino.Collections;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.DocObjects.Tables;
using Rhino.Geometry;

namespace Rhino
{
  public static class RhinoApp
  {
    /// <summary>
    /// Fixed at 7 here. Rhino gives the major version of the program that is running.
    /// </summary>
    public static int ExeVersion => 7;
    public static event EventHandler Idle;
    /// <summary>
    /// No member of this class raises it, unlike Rhino, which raises it when the Escape key is
    /// pressed.
    /// </summary>
    public static event EventHandler EscapeKeyPressed;
    /// <summary>
    /// Writes to standard output here. Rhino writes to its command-line history.
    /// </summary>
    public static void Write(string message) => Console.Write(message);
    public static void WriteLine(string message) => Console.WriteLine(message);
    internal static void RaiseIdle() => Idle?.Invoke(null, EventArgs.Empty);
  }

  public class DocumentOpenEventArgs : EventArgs
  {
    internal DocumentOpenEventArgs(bool merge, bool reference) { Merge = merge; Reference = reference; }
    public bool Merge { get; }
    public bool Reference { get; }
  }

  public class RhinoDoc
  {
    static readonly List<RhinoDoc> documents = new List<RhinoDoc>();
    readonly Stack<EventHandler<CustomUndoEventArgs>> undoEvents = new Stack<EventHandler<CustomUndoEventArgs>>();
    readonly Stack<EventHandler<CustomUndoEventArgs>> redoEvents = new Stack<EventHandler<CustomUndoEventArgs>>();

    RhinoDoc()
    {
      Objects = new ObjectTable(this);
      Layers = new LayerTable(this);
      Layers.Add(new Layer { Name = "Default" });
    }

    public static RhinoDoc ActiveDoc { get; private set; }

    /// <summary>A new empty document with one layer, "Default", made the active one.</summary>
    public static RhinoDoc Create(string modelTemplateFileName)
    {
      // The template name is ignored, and the document starts with only its Default layer. Rhino
      // opens the given template.
      var doc = new RhinoDoc();
      documents.Add(doc);
      ActiveDoc = doc;
      return doc;
    }

    internal static IEnumerable<RhinoDoc> OpenDocuments => documents;

    public ObjectTable Objects { get; }
    public LayerTable Layers { get; }
    public ViewTable Views { get; } = new ViewTable();
    /// <summary>
    /// Both tolerances are fixed here. Rhino reads them from the document's settings, which the
    /// user can change.
    /// </summary>
    public double ModelAbsoluteTolerance => 0.001;
    public double ModelAngleToleranceRadians => Math.PI / 180;
    public bool UndoActive { get; private set; }
    public bool RedoActive { get; private set; }

    /// <summary>An event recorded while an undo runs is the one that redoes it, as in Rhino.</summary>
    public uint AddCustomUndoEvent(string description, EventHandler<CustomUndoEventArgs> handler)
    {
      // The description is not kept here, unlike Rhino, which shows it in its undo list.
      var events = UndoActive ? redoEvents : undoEvents;
      events.Push(handler);
      return (uint)events.Count;
    }

    /// <summary>Undoes the last custom undo event recorded.</summary>
    public bool Undo() => Replay(undoEvents, active => UndoActive = active);

    /// <summary>Redoes the last custom event recorded by an undo.</summary>
    public bool Redo() => Replay(redoEvents, active => RedoActive = active);

    /// <summary>
    /// Only custom undo events are replayed here. Objects added, deleted or replaced in the object
    /// table stay as they are, whereas Rhino's undo reverts those changes as well.
    /// </summary>
    bool Replay(Stack<EventHandler<CustomUndoEventArgs>> events, Action<bool> setActive)
    {
      if (events.Count == 0) return false;
      var handler = events.Pop();
      setActive(true);
      try { handler(this, new CustomUndoEventArgs()); }
      finally { setActive(false); }
      return true;
    }

    public static event EventHandler<DocumentOpenEventArgs> BeginOpenDocument;
    public static event EventHandler<RhinoObjectEventArgs> AddRhinoObject;
    public static event EventHandler<RhinoObjectEventArgs> DeleteRhinoObject;
    public static event EventHandler<RhinoObjectEventArgs> UndeleteRhinoObject;
    public static event EventHandler<RhinoReplaceObjectEventArgs> ReplaceRhinoObject;
    public static event EventHandler<RhinoModifyObjectAttributesEventArgs> ModifyObjectAttributes;
    public static event EventHandler<RhinoDeselectAllObjectsEventArgs> DeselectAllObjects;
    public static event EventHandler<RhinoTransformObjectsEventArgs> BeforeTransformObjects;

    internal static void OnBeginOpenDocument(bool merge, bool reference) => BeginOpenDocument?.Invoke(null, new DocumentOpenEventArgs(merge, reference));
    internal static void OnAdd(RhinoObject obj) => AddRhinoObject?.Invoke(null, new RhinoObjectEventArgs(obj));
    internal static void OnDelete(RhinoObject obj) => DeleteRhinoObject?.Invoke(null, new RhinoObjectEventArgs(obj));
    internal static void OnReplace(Guid objectId) => ReplaceRhinoObject?.Invoke(null, new RhinoReplaceObjectEventArgs(objectId));
    internal static void OnModifyAttributes(RhinoObject obj, ObjectAttributes oldAttributes, ObjectAttributes newAttributes) =>
      ModifyObjectAttributes?.Invoke(null, new RhinoModifyObjectAttributesEventArgs(obj, oldAttributes, newAttributes));
    internal static void OnDeselectAll(RhinoDoc doc) => DeselectAllObjects?.Invoke(null, new RhinoDeselectAllObjectsEventArgs(doc));
    internal static void OnBeforeTransform(RhinoObject[] objects) => BeforeTransformObjects?.Invoke(null, new RhinoTransformObjectsEventArgs(objects));
  }
}

namespace Rhino.DocObjects
{
  public enum ObjectMode { Normal, Hidden, Locked }

  public class ObjectAttributes
  {
    public int LayerIndex { get; set; }
    public ObjectMode Mode { get; set; }
    public ArchivableDictionary UserDictionary { get; private set; } = new ArchivableDictionary();

    public ObjectAttributes Duplicate() => new ObjectAttributes { LayerIndex = LayerIndex, Mode = Mode, UserDictionary = UserDictionary.Clone() };
  }

  public class RhinoObject
  {
    ObjectAttributes committed;

    internal RhinoObject(RhinoDoc doc, Guid id, GeometryBase geometry, ObjectAttributes attributes)
    {
      Document = doc;
      Id = id;
      Geometry = geometry;
      Attributes = attributes;
      committed = attributes.Duplicate();
    }

    internal static RhinoObject Create(RhinoDoc doc, Guid id, GeometryBase geometry, ObjectAttributes attributes) =>
      geometry is Curve ? new CurveObject(doc, id, geometry, attributes) : new RhinoObject(doc, id, geometry, attributes);

    public Guid Id { get; }
    public RhinoDoc Document { get; }
    public GeometryBase Geometry { get; }
    public ObjectAttributes Attributes { get; set; }
    public bool IsDeleted { get; internal set; }
    public bool GripsOn { get; set; }
    internal bool IsSelected { get; set; }

    Layer Layer => Document.Layers.FindIndex(Attributes.LayerIndex);
    public bool IsHidden => Attributes.Mode == ObjectMode.Hidden;
    /// <summary>Locked by its own mode or by its layer or one of that layer's parents.</summary>
    public bool IsLocked => Attributes.Mode == ObjectMode.Locked || Document.Layers.IsLockedWithParents(Layer);
    public bool Visible => !IsHidden && Layer?.IsVisible != false;

    public GeometryBase DuplicateGeometry() => Geometry.Duplicate();

    /// <summary>Writes the attributes changed on this object back to the document.</summary>
    public bool CommitChanges()
    {
      if (IsDeleted) return false;
      var old = committed;
      committed = Attributes.Duplicate();
      RhinoDoc.OnModifyAttributes(this, old, committed);
      return true;
    }

    internal void SetAttributes(ObjectAttributes attributes)
    {
      Attributes = attributes.Duplicate();
      CommitChanges();
    }
  }

  public class CurveObject : RhinoObject
  {
    internal CurveObject(RhinoDoc doc, Guid id, GeometryBase geometry, ObjectAttributes attributes) : base(doc, id, geometry, attributes) { }
    public Curve CurveGeometry => (Curve)Geometry;
  }

  public class Layer
  {
    bool persistentLocking;
    internal RhinoDoc Document { get; set; }

    public Guid Id { get; internal set; }
    public int Index { get; internal set; } = -1;
    public string Name { get; set; }
    public Guid ParentLayerId { get; set; }
    public Color Color { get; set; } = Color.Black;
    public bool IsLocked { get; set; }
    public bool IsVisible { get; set; } = true;
    public ArchivableDictionary UserDictionary { get; } = new ArchivableDictionary();

    public string FullPath
    {
      get
      {
        var parent = Document?.Layers.FindId(ParentLayerId);
        return parent == null ? Name : parent.FullPath + "::" + Name;
      }
    }

    /// <summary>The child layers, or null when there are none.</summary>
    public Layer[] GetChildren()
    {
      var children = Document?.Layers.Where(l => l.ParentLayerId == Id && Id != Guid.Empty).ToArray();
      return children == null || children.Length == 0 ? null : children;
    }

    public bool GetPersistentLocking() => persistentLocking;
    public void SetPersistentLocking(bool persistentLocking) => this.persistentLocking = persistentLocking;
  }

  public class ObjRef
  {
    readonly RhinoObject rhinoObject;
    public ObjRef(Guid id) { ObjectId = id; }
    public ObjRef(RhinoObject rhinoObject) { this.rhinoObject = rhinoObject; ObjectId = rhinoObject.Id; }
    public Guid ObjectId { get; }

    /// <summary>The live object with this id in any open document, null once it is deleted.</summary>
    public RhinoObject Object()
    {
      if (rhinoObject != null && !rhinoObject.IsDeleted) return rhinoObject.Document.Objects.FindId(ObjectId) ?? rhinoObject;
      foreach (var doc in RhinoDoc.OpenDocuments)
        if (doc.Objects.FindId(ObjectId) is RhinoObject obj) return obj;
      return null;
    }
    public GeometryBase Geometry() => Object()?.Geometry;
    public Curve Curve() => Geometry() as Curve;
    public Brep Brep() => Geometry() as Brep;
    public Rhino.Geometry.Point Point() => Geometry() as Rhino.Geometry.Point;
  }

  public class ObjectEnumeratorSettings
  {
    public bool HiddenObjects { get; set; }
    public bool LockedObjects { get; set; } = true;
  }

  public class RhinoObjectEventArgs : EventArgs
  {
    internal RhinoObjectEventArgs(RhinoObject obj) { TheObject = obj; }
    public RhinoObject TheObject { get; }
    public Guid ObjectId => TheObject.Id;
  }

  public class RhinoReplaceObjectEventArgs : EventArgs
  {
    internal RhinoReplaceObjectEventArgs(Guid objectId) { ObjectId = objectId; }
    public Guid ObjectId { get; }
  }

  public class RhinoModifyObjectAttributesEventArgs : EventArgs
  {
    internal RhinoModifyObjectAttributesEventArgs(RhinoObject obj, ObjectAttributes oldAttributes, ObjectAttributes newAttributes)
    { RhinoObject = obj; OldAttributes = oldAttributes; NewAttributes = newAttributes; }
    public RhinoObject RhinoObject { get; }
    public RhinoDoc Document => RhinoObject.Document;
    public ObjectAttributes OldAttributes { get; }
    public ObjectAttributes NewAttributes { get; }
  }

  public class RhinoDeselectAllObjectsEventArgs : EventArgs
  {
    internal RhinoDeselectAllObjectsEventArgs(RhinoDoc doc) { Document = doc; }
    public RhinoDoc Document { get; }
  }

  public class RhinoTransformObjectsEventArgs : EventArgs
  {
    internal RhinoTransformObjectsEventArgs(RhinoObject[] objects) { Objects = objects; }
    public RhinoObject[] Objects { get; }
  }
}

namespace Rhino.DocObjects.Tables
{
  public class ViewTable
  {
    /// <summary>
    /// Empty here. Rhino redraws every view.
    /// </summary>
    public void Redraw() { }
  }

  public class ObjectTable : IEnumerable<RhinoObject>
  {
    readonly RhinoDoc doc;
    readonly List<RhinoObject> objects = new List<RhinoObject>();
    internal ObjectTable(RhinoDoc doc) { this.doc = doc; }

    public RhinoObject FindId(Guid id) => objects.Find(o => o.Id == id);

    Guid AddObject(GeometryBase geometry, Guid id, ObjectAttributes attributes)
    {
      if (geometry == null) return Guid.Empty;
      var obj = RhinoObject.Create(doc, id, geometry, attributes ?? new ObjectAttributes { LayerIndex = doc.Layers.CurrentLayerIndex });
      objects.Add(obj);
      RhinoDoc.OnAdd(obj);
      return obj.Id;
    }

    public Guid Add(GeometryBase geometry) => AddObject(geometry, Guid.NewGuid(), null);
    public Guid AddCurve(Curve curve) => Add(curve);
    public Guid AddBrep(Brep brep) => Add(brep);
    public Guid AddPolyline(Polyline polyline) => polyline == null || polyline.Count < 2 ? Guid.Empty : Add(new PolylineCurve(polyline));

    public bool Delete(RhinoObject obj, bool quiet, bool ignoreModes)
    {
      if (obj == null || obj.IsDeleted || (!ignoreModes && obj.IsLocked)) return false;
      RhinoDoc.OnDelete(obj);
      objects.Remove(obj);
      obj.IsDeleted = true;
      return true;
    }
    public bool Delete(ObjRef objref, bool quiet, bool ignoreModes) => Delete(objref?.Object(), quiet, ignoreModes);

    /// <summary>
    /// The replace event comes while the old object is still in place; then the old object is
    /// deleted and the new one added under the same id and attributes. A locked object is not replaced.
    /// </summary>
    bool ReplaceObject(Guid objectId, GeometryBase geometry)
    {
      var old = FindId(objectId);
      if (old == null || geometry == null || old.IsLocked) return false;
      var replacement = RhinoObject.Create(doc, objectId, geometry, old.Attributes.Duplicate());
      replacement.GripsOn = old.GripsOn;
      RhinoDoc.OnReplace(objectId);
      Delete(old, true, true);
      objects.Add(replacement);
      RhinoDoc.OnAdd(replacement);
      return true;
    }
    public bool Replace(Guid objectId, Curve curve) => ReplaceObject(objectId, curve);
    public bool Replace(Guid objectId, Brep brep) => ReplaceObject(objectId, brep);
    public bool Replace(Guid objectId, Polyline polyline) => ReplaceObject(objectId, new PolylineCurve(polyline));

    /// <summary>Moves objects as Rhino's transform commands do: the before-transform event, then a replace.</summary>
    public Guid Transform(Guid objectId, Func<Point3d, Point3d> transform)
    {
      // Only curves that are polylines can be moved here, and anything else gives Guid.Empty.
      // Rhino transforms any object.
      if (!(FindId(objectId) is CurveObject obj) || !obj.CurveGeometry.TryGetPolyline(out Polyline polyline)) return Guid.Empty;
      RhinoDoc.OnBeforeTransform(new RhinoObject[] { obj });
      return ReplaceObject(objectId, new PolylineCurve(polyline.Select(transform))) ? objectId : Guid.Empty;
    }

    public bool ModifyAttributes(RhinoObject obj, ObjectAttributes newAttributes, bool quiet)
    {
      if (obj == null || obj.IsDeleted || newAttributes == null) return false;
      obj.SetAttributes(newAttributes);
      return true;
    }

    bool SetMode(RhinoObject obj, ObjectMode mode)
    {
      var attributes = obj.Attributes.Duplicate();
      attributes.Mode = mode;
      return ModifyAttributes(obj, attributes, true);
    }
    public bool Lock(RhinoObject obj, bool ignoreLayerMode) => SetMode(obj, ObjectMode.Locked);
    public bool Unlock(RhinoObject obj, bool ignoreLayerMode) => SetMode(obj, ObjectMode.Normal);
    public bool Hide(RhinoObject obj, bool ignoreLayerMode) => SetMode(obj, ObjectMode.Hidden);
    public bool Show(RhinoObject obj, bool ignoreLayerMode) => SetMode(obj, ObjectMode.Normal);

    public bool Select(Guid objectId) => FindId(objectId) is RhinoObject obj && (obj.IsSelected = true);
    public bool Select(ObjRef objref) => objref != null && Select(objref.ObjectId);
    public int Select(IEnumerable<ObjRef> objRefs) => objRefs.Count(Select);
    public int UnselectAll()
    {
      int count = objects.Count(o => o.IsSelected);
      objects.ForEach(o => o.IsSelected = false);
      RhinoDoc.OnDeselectAll(doc);
      return count;
    }
    internal IEnumerable<RhinoObject> Selected => objects.Where(o => o.IsSelected).ToList();

    public IEnumerable<RhinoObject> GetObjectList(ObjectEnumeratorSettings settings) =>
      objects.Where(o => (settings.HiddenObjects || o.Visible) && (settings.LockedObjects || !o.IsLocked)).ToList();

    public IEnumerator<RhinoObject> GetEnumerator() => objects.ToList().GetEnumerator();
    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
  }

  public class LayerTable : IEnumerable<Layer>
  {
    readonly RhinoDoc doc;
    readonly List<Layer> layers = new List<Layer>();
    internal LayerTable(RhinoDoc doc) { this.doc = doc; }

    public Layer this[int index] => layers[index];
    public int CurrentLayerIndex { get; set; }
    public Layer CurrentLayer => layers[CurrentLayerIndex];

    public Layer FindIndex(int index) => index >= 0 && index < layers.Count ? layers[index] : null;
    public Layer FindId(Guid id) => id == Guid.Empty ? null : layers.Find(l => l.Id == id);

    /// <summary>Adds a copy of the layer; -1 when the name is empty or a sibling has it already.</summary>
    public int Add(Layer layer)
    {
      if (string.IsNullOrEmpty(layer.Name)) return -1;
      if (layer.ParentLayerId != Guid.Empty && FindId(layer.ParentLayerId) == null) return -1;
      if (layers.Any(l => l.ParentLayerId == layer.ParentLayerId && l.Name == layer.Name)) return -1;
      var added = new Layer
      {
        Document = doc, Id = Guid.NewGuid(), Index = layers.Count, Name = layer.Name, ParentLayerId = layer.ParentLayerId,
        Color = layer.Color, IsLocked = layer.IsLocked, IsVisible = layer.IsVisible
      };
      layers.Add(added);
      return added.Index;
    }

    internal bool IsLockedWithParents(Layer layer)
    {
      for (; layer != null; layer = FindId(layer.ParentLayerId))
        if (layer.IsLocked) return true;
      return false;
    }

    public IEnumerator<Layer> GetEnumerator() => layers.ToList().GetEnumerator();
    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
  }
}
