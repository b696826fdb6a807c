// Stand-in for RhinoCommon's geometry (Rhino.Geometry), written from the plug-in's calls: value
// types with their real math, curves that keep their points, and solids that keep their inputs.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Rhino.Geometry
{
  /// <summary>
  /// The indexer gives Z for any index other than 0 or 1 in this stub and has no setter, unlike
  /// RhinoCommon, whose indexer also sets and throws for an index outside 0 to 2.
  /// </summary>
  public struct Point3d
  {
    public Point3d(double x, double y, double z) { X = x; Y = y; Z = z; }
    public double X { get; set; }
    public double Y { get; set; }
    public double Z { get; set; }
    public double this[int index] => index == 0 ? X : index == 1 ? Y : Z;
    public static Point3d operator +(Point3d p, Vector3d v) => new Point3d(p.X + v.X, p.Y + v.Y, p.Z + v.Z);
    public static Point3d operator +(Point3d p, Point3d q) => new Point3d(p.X + q.X, p.Y + q.Y, p.Z + q.Z);
    public static Vector3d operator -(Point3d p, Point3d q) => new Vector3d(p.X - q.X, p.Y - q.Y, p.Z - q.Z);
    public static Point3d operator /(Point3d p, double d) => new Point3d(p.X / d, p.Y / d, p.Z / d);
    public static bool operator ==(Point3d a, Point3d b) => a.X == b.X && a.Y == b.Y && a.Z == b.Z;
    public static bool operator !=(Point3d a, Point3d b) => !(a == b);
    public override bool Equals(object obj) => obj is Point3d p && p == this;
    public override int GetHashCode() => HashCode.Combine(X, Y, Z);
    public override string ToString() => FormattableString.Invariant($"{X},{Y},{Z}");
  }

  public struct Vector3d : IEquatable<Vector3d>
  {
    public Vector3d(double x, double y, double z) { X = x; Y = y; Z = z; }
    public double X { get; set; }
    public double Y { get; set; }
    public double Z { get; set; }
    public static Vector3d XAxis => new Vector3d(1, 0, 0);
    public static Vector3d YAxis => new Vector3d(0, 1, 0);
    public static Vector3d ZAxis => new Vector3d(0, 0, 1);
    public double Length => Math.Sqrt(X * X + Y * Y + Z * Z);
    public bool IsZero => X == 0 && Y == 0 && Z == 0;
    public double MaximumCoordinate => Math.Max(Math.Abs(X), Math.Max(Math.Abs(Y), Math.Abs(Z)));

    public bool Unitize()
    {
      double length = Length;
      if (length == 0) return false;
      X /= length; Y /= length; Z /= length;
      return true;
    }

    /// <summary>Turns the vector by angleRadians about axis (right hand rule), as Rodrigues' formula gives.</summary>
    public bool Rotate(double angleRadians, Vector3d rotationAxis)
    {
      if (!rotationAxis.Unitize()) return false;
      double cos = Math.Cos(angleRadians), sin = Math.Sin(angleRadians);
      Vector3d v = this;
      this = v * cos + CrossProduct(rotationAxis, v) * sin + rotationAxis * ((rotationAxis * v) * (1 - cos));
      return true;
    }

    public static Vector3d CrossProduct(Vector3d a, Vector3d b) =>
      new Vector3d(a.Y * b.Z - a.Z * b.Y, a.Z * b.X - a.X * b.Z, a.X * b.Y - a.Y * b.X);
    public static Vector3d operator +(Vector3d a, Vector3d b) => new Vector3d(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
    public static Vector3d operator -(Vector3d a, Vector3d b) => new Vector3d(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
    public static Vector3d operator -(Vector3d a) => new Vector3d(-a.X, -a.Y, -a.Z);
    public static Vector3d operator *(Vector3d a, double d) => new Vector3d(a.X * d, a.Y * d, a.Z * d);
    public static Vector3d operator *(double d, Vector3d a) => a * d;
    public static Vector3d operator /(Vector3d a, double d) => new Vector3d(a.X / d, a.Y / d, a.Z / d);
    public static double operator *(Vector3d a, Vector3d b) => a.X * b.X + a.Y * b.Y + a.Z * b.Z;
    public static bool operator ==(Vector3d a, Vector3d b) => a.X == b.X && a.Y == b.Y && a.Z == b.Z;
    public static bool operator !=(Vector3d a, Vector3d b) => !(a == b);
    public bool Equals(Vector3d other) => this == other;
    public override bool Equals(object obj) => obj is Vector3d v && v == this;
    public override int GetHashCode() => HashCode.Combine(X, Y, Z);
    public override string ToString() => FormattableString.Invariant($"{X},{Y},{Z}");
  }

  public struct Plane
  {
    public Plane(Point3d origin, Vector3d normal)
    {
      Origin = origin;
      normal.Unitize();
      ZAxis = normal;
      // Any unit vector perpendicular to the normal serves as X axis.
      Vector3d x = Math.Abs(normal.X) < 0.9 ? Vector3d.CrossProduct(Vector3d.XAxis, normal) : Vector3d.CrossProduct(Vector3d.YAxis, normal);
      x.Unitize();
      XAxis = x;
      YAxis = Vector3d.CrossProduct(normal, x);
    }
    public Plane(Point3d origin, Vector3d xDirection, Vector3d yDirection)
    {
      Origin = origin;
      xDirection.Unitize();
      Vector3d z = Vector3d.CrossProduct(xDirection, yDirection);
      z.Unitize();
      XAxis = xDirection;
      ZAxis = z;
      YAxis = Vector3d.CrossProduct(z, xDirection);
    }
    public Point3d Origin { get; set; }
    public Vector3d XAxis { get; set; }
    public Vector3d YAxis { get; set; }
    public Vector3d ZAxis { get; set; }
    public Point3d PointAt(double u, double v) => Origin + XAxis * u + YAxis * v;
  }

  public struct Line
  {
    public Line(Point3d from, Point3d to) { From = from; To = to; }
    public Point3d From { get; set; }
    public Point3d To { get; set; }
    public Point3d PointAt(double t) => From + (To - From) * t;
  }

  public struct Interval
  {
    public Interval(double t0, double t1) { T0 = t0; T1 = t1; }
    public double T0 { get; set; }
    public double T1 { get; set; }
  }

  public struct Rectangle3d
  {
    public Rectangle3d(Plane plane, Interval x, Interval y) { Plane = plane; X = x; Y = y; }
    public Plane Plane { get; }
    public Interval X { get; }
    public Interval Y { get; }
    public NurbsCurve ToNurbsCurve() => NurbsCurve.Create(false, 1, new[] {
      Plane.PointAt(X.T0, Y.T0), Plane.PointAt(X.T1, Y.T0), Plane.PointAt(X.T1, Y.T1), Plane.PointAt(X.T0, Y.T1), Plane.PointAt(X.T0, Y.T0) });
  }

  /// <summary>
  /// This stub has no members, unlike RhinoCommon's ComponentIndex, which carries a component type
  /// and an index.
  /// </summary>
  public struct ComponentIndex { }

  public enum PipeCapMode { None, Flat, Round }

  public class Polyline : List<Point3d>
  {
    public Polyline() { }
    public Polyline(int initialCapacity) : base(initialCapacity) { }
    public Polyline(IEnumerable<Point3d> points) : base(points) { }
  }

  public abstract class GeometryBase
  {
    public abstract GeometryBase Duplicate();
  }

  /// <summary>
  /// This stub keeps no location, so Duplicate gives a bare Point, unlike RhinoCommon's Point,
  /// whose Location is carried into the duplicate.
  /// </summary>
  public class Point : GeometryBase
  {
    public override GeometryBase Duplicate() => new Point();
  }

  public abstract class Curve : GeometryBase
  {
    public abstract Point3d PointAtStart { get; }
    public abstract Point3d PointAtEnd { get; }
    public abstract bool TryGetPolyline(out Polyline polyline);
  }

  public class PolylineCurve : Curve
  {
    readonly Polyline points;
    public PolylineCurve(IEnumerable<Point3d> points) { this.points = new Polyline(points); }
    public override Point3d PointAtStart => points[0];
    public override Point3d PointAtEnd => points[points.Count - 1];
    public override bool TryGetPolyline(out Polyline polyline)
    {
      polyline = new Polyline(points);
      return true;
    }
    public override GeometryBase Duplicate() => new PolylineCurve(points);
  }

  /// <summary>A clamped curve kept as its control points; a degree 1 curve is a polyline.</summary>
  public class NurbsCurve : Curve
  {
    public int Degree { get; private set; }
    public List<Point3d> Points { get; private set; }

    /// <summary>
    /// A periodic request gives null in this stub, unlike RhinoCommon, which builds a periodic
    /// curve; the points are kept as control points with no knot vector.
    /// </summary>
    public static NurbsCurve Create(bool periodic, int degree, IEnumerable<Point3d> points)
    {
      var list = points.ToList();
      if (periodic || degree < 1 || list.Count <= degree) return null;
      return new NurbsCurve { Degree = degree, Points = list };
    }
    public override Point3d PointAtStart => Points[0];
    public override Point3d PointAtEnd => Points[Points.Count - 1];
    public override bool TryGetPolyline(out Polyline polyline)
    {
      polyline = Degree == 1 ? new Polyline(Points) : null;
      return polyline != null;
    }
    public override GeometryBase Duplicate() => new NurbsCurve { Degree = Degree, Points = new List<Point3d>(Points) };
  }

  /// <summary>
  /// Plain stand-in for a solid: no served package builds pipes or sweeps, so a Brep keeps the rail,
  /// the pipe radius or the profiles it was made from.
  /// </summary>
  public class Brep : GeometryBase
  {
    public Curve Rail { get; private set; }
    public double PipeRadius { get; private set; }
    public Curve[] Profiles { get; private set; }
    public bool IsSolid { get; private set; }

    /// <summary>
    /// No faces are built here, and localBlending, fitRail and both tolerances are ignored; IsSolid
    /// comes only from the cap mode, where RhinoCommon derives solidity from the pipe's actual
    /// topology.
    /// </summary>
    public static Brep[] CreatePipe(Curve rail, double radius, bool localBlending, PipeCapMode cap, bool fitRail, double absoluteTolerance, double angleToleranceRadians)
    {
      if (rail == null || radius <= 0) return new Brep[0];
      return new[] { new Brep { Rail = rail, PipeRadius = radius, IsSolid = cap != PipeCapMode.None } };
    }

    /// <summary>
    /// The closed flag and the tolerance are ignored in this stub, while RhinoCommon uses them to
    /// shape the swept surface.
    /// </summary>
    public static Brep[] CreateFromSweep(Curve rail, IEnumerable<Curve> shapes, bool closed, double tolerance)
    {
      if (rail == null || shapes == null || shapes.Any(s => s == null)) return new Brep[0];
      return new[] { new Brep { Rail = rail, Profiles = shapes.ToArray() } };
    }

    /// <summary>
    /// This stub gives a copy marked solid whatever its shape, while RhinoCommon caps only planar
    /// openings and can give null when capping fails.
    /// </summary>
    public Brep CapPlanarHoles(double tolerance) => new Brep { Rail = Rail, PipeRadius = PipeRadius, Profiles = Profiles, IsSolid = true };

    public override GeometryBase Duplicate() => new Brep { Rail = Rail, PipeRadius = PipeRadius, Profiles = Profiles, IsSolid = IsSolid };
  }
}

namespace Rhino.Geometry.Intersect
{
  public static class Intersection
  {
    /// <summary>Parameter t on the line where it meets the plane; false when the line is parallel to it.</summary>
    public static bool LinePlane(Line line, Plane plane, out double lineParameter)
    {
      Vector3d direction = line.To - line.From;
      double denominator = direction * plane.ZAxis;
      lineParameter = 0;
      if (Math.Abs(denominator) < 1e-12) return false;
      lineParameter = ((plane.Origin - line.From) * plane.ZAxis) / denominator;
      return true;
    }
  }
}
