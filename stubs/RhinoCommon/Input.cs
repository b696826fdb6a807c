// Stand-in for Rhino's command line input (Rhino.Input, Rhino.Input.Custom): points typed as
// "x,y,z", one a line, and object ids typed on one line, read from standard input.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input.Custom;

namespace Rhino.Input
{
  public enum GetResult { Nothing, Cancel, Object, Point }

  public static class RhinoGet
  {
    /// <summary>
    /// acceptNothing is ignored in this stub, so picking nothing always gives Cancel, while
    /// RhinoCommon gives Nothing in that case when acceptNothing is true.
    /// </summary>
    public static Result GetOneObject(string prompt, bool acceptNothing, GetObjectGeometryFilter filter, out ObjRef rhObject)
    {
      var go = new GetObject { GeometryFilter = filter };
      go.SetCommandPrompt(prompt);
      go.GetMultiple(1, 1);
      rhObject = go.Objects()?.FirstOrDefault();
      return rhObject == null ? Result.Cancel : Result.Success;
    }

    public static Result GetMultipleObjects(string prompt, bool acceptNothing, GetObjectGeometryFilter filter, out ObjRef[] rhObjects)
    {
      var go = new GetObject { GeometryFilter = filter };
      go.SetCommandPrompt(prompt);
      go.GetMultiple(1, 0);
      rhObjects = go.Objects();
      return rhObjects == null || rhObjects.Length == 0 ? Result.Cancel : Result.Success;
    }
  }
}

namespace Rhino.Input.Custom
{
  public delegate bool GetObjectGeometryFilter(RhinoObject rhObject, GeometryBase geometry, ComponentIndex componentIndex);

  public class GetObject
  {
    string prompt = "Select objects";
    bool preSelect = true;
    ObjRef[] picked;

    internal GetObjectGeometryFilter GeometryFilter { get; set; }
    /// <summary>
    /// This stub stores the flag but never reads it, while Rhino clears the selection before
    /// post-selection when it is true.
    /// </summary>
    public bool DeselectAllBeforePostSelect { get; set; } = true;
    public void SetCommandPrompt(string prompt) => this.prompt = prompt;
    public void EnablePreSelect(bool enable, bool ignoreUnacceptablePreselectedObjects) => preSelect = enable;

    public virtual bool CustomGeometryFilter(RhinoObject rhObject, GeometryBase geometry, ComponentIndex componentIndex) =>
      GeometryFilter == null || GeometryFilter(rhObject, geometry, componentIndex);

    /// <summary>
    /// Takes the preselected objects that pass the filter where pre-selection is on; else reads ids
    /// typed on one line, keeping those that pass. Nothing kept is a cancel.
    /// </summary>
    public GetResult GetMultiple(int minimumNumber, int maximumNumber)
    {
      var doc = RhinoDoc.ActiveDoc;
      var accepted = preSelect ? doc.Objects.Selected.Where(o => CustomGeometryFilter(o, o.Geometry, new ComponentIndex())).ToList() : new List<RhinoObject>();
      if (accepted.Count == 0)
      {
        Console.WriteLine(prompt + ":");
        string line = Console.ReadLine();
        foreach (var word in (line ?? "").Split(new[] { ' ', ',', ';' }, StringSplitOptions.RemoveEmptyEntries))
          if (Guid.TryParse(word, out Guid id) && doc.Objects.FindId(id) is RhinoObject obj && CustomGeometryFilter(obj, obj.Geometry, new ComponentIndex()))
            accepted.Add(obj);
      }
      if (maximumNumber > 0) accepted = accepted.Take(maximumNumber).ToList();
      picked = accepted.Count >= Math.Max(1, minimumNumber) ? accepted.Select(o => new ObjRef(o)).ToArray() : null;
      return picked == null ? GetResult.Cancel : GetResult.Object;
    }

    public ObjRef[] Objects() => picked;
  }

  public class GetPolyline
  {
    public string FirstPointPrompt { get; set; }
    public string SecondPointPrompt { get; set; }
    public string ThirdPointPrompt { get; set; }
    public string FourthPointPrompt { get; set; }
    public int MaxPointCount { get; set; }

    /// <summary>Reads points until an empty line, end of input or MaxPointCount; fewer than two is a cancel.</summary>
    public Result Get(out Polyline polyline)
    {
      polyline = new Polyline();
      while (MaxPointCount <= 0 || polyline.Count < MaxPointCount)
      {
        string prompt = polyline.Count switch { 0 => FirstPointPrompt, 1 => SecondPointPrompt, 2 => ThirdPointPrompt, _ => FourthPointPrompt };
        Console.WriteLine((prompt ?? "Next point") + " (x,y,z):");
        string line = Console.ReadLine();
        if (string.IsNullOrWhiteSpace(line)) break;
        var parts = line.Split(',');
        if (parts.Length != 3 || !parts.All(p => double.TryParse(p, NumberStyles.Float, CultureInfo.InvariantCulture, out _)))
        {
          Console.WriteLine("Point expected as x,y,z.");
          continue;
        }
        var c = parts.Select(p => double.Parse(p, CultureInfo.InvariantCulture)).ToArray();
        polyline.Add(new Point3d(c[0], c[1], c[2]));
      }
      if (polyline.Count < 2)
      {
        polyline = null;
        return Result.Cancel;
      }
      return Result.Success;
    }
  }
}
