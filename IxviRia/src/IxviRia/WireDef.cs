/*
 * Turns a Rhino polyline into a bond wire. WireDef keeps per-point foot settings and per-segment
 * loop settings, checks that its polyline still has the archived segment shape, and from these
 * rebuilds a cubic wire curve and a piped or swept solid. NewWire adds the polyline and fills the
 * settings from the current template. UpdateWire then runs GetWireLayout, GetWireCrvGeometry and
 * GetWirePolysrfGeometry in that order, adding or replacing the linked curve and polysurface
 * objects. ToArchive and FromArchive save and restore the fields, IsWireDef reads the same archive
 * keys, and GetWireDef limits interactive picking to wires that pass IsWireDef.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry.Intersect;
using Rhino.Geometry;
using Rhino.Collections;

using BrataLix;
using LanmeBex;

namespace IxviRia
{
  /// <summary>
  /// One instance per wire polyline. feet holds one entry per polyline point plus an extra source
  /// slot, and loops holds one entry per segment, with loop i joining foot i to foot i + 1.
  /// </summary>
  class WireDef : ChangeTracking, IPlugInData
  {
    #region public publics and statics
    /// <summary>
    /// Returns null if the polyline object could not be added. Every foot and loop setter stores a
    /// clone, so the template objects assigned repeatedly below become independent copies for this
    /// wire.
    /// </summary>
    internal static WireDef NewWire(RhinoDoc doc, Polyline polyline)
    {
      ObjId polylineId = doc.Objects.AddPolyline(polyline);
      if (polylineId.Object() == null) return null; // unexpected error

      WireTemplate template = DocData.WireTemplates[DocData.TemplateForNewWires].CloneArchivable();
      var wireDef = new WireDef { Id = polylineId, Doc = doc };
      PlugInData.RegisterInstance(wireDef);

      // A fresh LayoutParameters is set here; GetWireLayout inside UpdateWire later replaces it
      // with the layer layout's parameters, or copies it into a newly created layout.
      wireDef.LayoutPars = new LayoutParameters();
      int nPoints = polyline.Count;
      // Slots 0 and 1 hold the ball and wedge source feet, and slot k + 1 holds the foot of point
      // k for k ≥ 1; a 3-point polyline gives 4 slots.
      wireDef.feet = new Foot[nPoints + 1]; //(end foot is repeated, so bonds = points - 1)

      wireDef.SourceFootBall = template.SourceFootBall;
      wireDef.SourceFootWedge = template.SourceFootWedge;
      wireDef.DestFoot = template.DestFoot;
      // Feet[i] maps to feet[i + 1], so i from 1 to nPoints - 2 fills slots 2 to nPoints - 1,
      // leaving the last slot to DestFoot.
      for (int i = 1; i < nPoints - 1; i++) // all internal feet are the stitch foot
        wireDef.Feet[i] = template.StitchFoot;

      wireDef.loops = new Loop[nPoints - 1];
      for (int i = 0; i < nPoints - 1; i++)
        wireDef.Loops[i] = template.Loop;

      // Its false result is not passed on, so the wire is returned even when geometry building
      // failed.
      wireDef.UpdateWire();
      return wireDef;
    }

    /// <summary>
    /// Filled step by step by IsWireDef: IsWireDef becomes true once the archive and segment count
    /// match, and IsValidWireDef only when the shape checks also pass.
    /// </summary>
    internal class IsWireDefResult
    {
      internal ObjId ArchId;
      internal bool IsWireDef;
      internal bool IsValidWireDef;
    }

    /// <summary>
    /// Returns true only when the polyline still has the archived shape: same segment count, and
    /// every segment length and every dot product of neighbouring segments within 1e-6 of the
    /// stored BondVectors. These quantities do not change under moving or rotating, so a moved wire
    /// stays valid while a stretched or bent one fails.
    /// </summary>
    internal static bool IsWireDef(ObjId id, out IsWireDefResult result)
    {
      result = new IsWireDefResult();
      if (id.Object() == null) return false;
      var archive = PlugInData.LoadArchive<WireDef>(id, null);
      if (archive is null) return false;
      // ArchId can differ from id; FromArchive handles that case by not reusing the stored curve
      // and polysurface ids.
      result.ArchId = archive.GetGuid("Id");
      if (!(id.Object() is CurveObject curveOb) || !curveOb.CurveGeometry.TryGetPolyline(out Polyline polyline))
        return false;
      List<Vector3d> bondVectors = archive.GetVector3dList("BondVectors");
      // Example: a 4-point polyline has 3 segments, so exactly 3 stored bond vectors are required.
      if (polyline.Count - 1 != bondVectors.Count) return false;
      result.IsWireDef = true;

      List<Vector3d> polyLineVectors = new List<Vector3d>();
      for (int i = 0; i < polyline.Count - 1; i++) 
        polyLineVectors.Add(polyline[i + 1] - polyline[i]);

      double epsilon = .000001;
      for (int i = 0; i < polyLineVectors.Count; i++)
        if (Math.Abs(polyLineVectors[i].Length - bondVectors[i].Length) >= epsilon) return false;
      for (int i = 0; i < polyLineVectors.Count - 1; i++)
      {
        double polyProd = polyLineVectors[i] * polyLineVectors[i + 1];
        double bondProd = bondVectors[i] * bondVectors[i + 1];
        if (Math.Abs(polyProd - bondProd) >= epsilon) return false;
      }
      result.IsValidWireDef = true; // passed all tests
      return true;
    }

    /// <summary>
    /// Has the signature of an object-picking geometry filter and delegates to IsWireDef, so only
    /// valid wires pass.
    /// </summary>
    internal static bool WireDefFilter(RhinoObject rhObject, GeometryBase geometry, ComponentIndex componentIndex)
    {
      return IsWireDef(rhObject, out _);
    }

    /// <summary>
    /// Wires that fail IsWireDef, such as ones whose polyline was bent out of its archived shape,
    /// are not updated.
    /// </summary>
    internal static void UpdateAllWires(RhinoDoc doc, bool updateHidden)
    {
      foreach (var obj in doc.Objects.GetAllObjects())
        if (updateHidden || obj.Visible)
          if (IsWireDef(obj, out _))
            PlugInData.Load<WireDef>(obj, null).UpdateWire();
    }

    /// <summary>
    /// Turns on editing grips for every valid wire, hidden ones included.
    /// </summary>
    internal static void WirePointsOn(RhinoDoc doc)
    { 
      foreach (var obj in doc.Objects.GetAllObjects())
        if (IsWireDef(obj.Id, out _))
          obj.GripsOn = true;
    }
    #endregion
    #region private and internal properties
    public RhinoDoc Doc { get; set; }

    public ObjId Id { get => id; set => SetAndNotify(ref id, value); }
    internal ObjId WireCrvId { get => wireCrvId; set => SetAndNotify(ref wireCrvId, value); }
    internal ObjId WirePolysrfId { get => polysrfId; set => SetAndNotify(ref polysrfId, value); }
    internal LayoutParameters LayoutPars { get => layoutPars; set => SetNotifyListen(ref layoutPars, value); }
    /// <summary>
    /// Shortcut to the diameter in LayoutPars, which GetWireLayout may swap for the layout's own
    /// parameter object.
    /// </summary>
    private double Dia { get => LayoutPars.Dia; set => LayoutPars.Dia = value; }

    /// <summary>
    /// Direct slot access: 0 is the ball source foot, 1 the wedge source foot and the last slot the
    /// destination foot; each setter stores a clone.
    /// </summary>
    internal Foot SourceFootWedge
    { get => feet[1];
      set => SetNotifyListen(ref feet[1], value.CloneArchivable()); }
    internal Foot SourceFootBall
    { get => feet[0]; 
      set => SetNotifyListen(ref feet[0], value.CloneArchivable()); }
    internal Foot DestFoot
    { get => feet[feet.Length - 1]; 
      set => SetNotifyListen(ref feet[feet.Length - 1], value.CloneArchivable()); }
    internal IndexedProperty<int, Foot> Feet { get; set; } = new IndexedProperty<int, Foot>();//(foot[bondType == wedge? 1 : 0])

    /// <summary>
    /// Segment vectors of the polyline at the last curve build; archived and compared against in
    /// IsWireDef.
    /// </summary>
    Vector3d[] BondVectors { get => bondVectors; set => SetAndNotify(ref bondVectors, value); }
    internal IndexedProperty<int, Loop> Loops = new IndexedProperty<int, Loop>();//(Count array: inverse bond index)

    static DocumentData DocData => DocumentData.DocData;
    #endregion
    #region private backing storage
    private ObjId id;
    private ObjId wireCrvId;
    private ObjId polysrfId;
    private LayoutParameters layoutPars;
    private Foot[] feet;
    private Loop[] loops;
    private Vector3d[] bondVectors;
    #endregion
    #region constructor
    /// <summary>
    /// Connects the indexers to the backing arrays; they can only be used after NewWire or
    /// FromArchive assigns feet and loops.
    /// </summary>
    public WireDef() //constructor
    {
      // Feet[0] reads slot (int)BondType and Feet[i] for i ≥ 1 reads slot i + 1, so with 4 slots
      // Feet[2] reads slot 3 and Count is 3, one foot per polyline point.
      Feet.IndexMapper = (idx => (idx == 0) ? (int)LayoutPars.BondType : idx + 1);
      Feet.Getter = i => feet[i];
      Feet.Setter = (i, value) => SetNotifyListen(ref feet[i], value.CloneArchivable());
      Feet.GetCount = () => feet.Length - 1;

      Loops.Getter = i => loops[i];
      Loops.Setter = (i, value) => SetNotifyListen(ref loops[i], value.CloneArchivable());
      Loops.GetCount = () => loops.Length;
    }
    #endregion
    #region update geometry code
    /// <summary>
    /// Returns null if the wire object is gone or no layout can be made. A layout found for the
    /// object's layer keeps its own parameters, which then replace this wire's; a new layout starts
    /// from a copy of this wire's. The object is then moved to the layout's wire-definition layer.
    /// </summary>
    internal WireLayout GetWireLayout()
    {
      RhinoObject obj = Id.Object(); // obj null if deleted since start of command
      if (obj is null) return null;
      WireLayout wireLayout = WireLayout.AssociatedLayout(Doc, obj.Layer());
      if (wireLayout is null)
      {
        wireLayout = WireLayout.NewLayout(Doc, obj.Layer());
        if (wireLayout is null) return null;
        wireLayout.LayoutPars = LayoutPars.CloneArchivable();
      }
      // Assigns the layout's object itself, not a copy, so later changes to the layout's
      // parameters are seen by this wire.
      LayoutPars = wireLayout.LayoutPars;
      obj.Attributes.LayerIndex = wireLayout.WireDefLayer.Index;
      obj.CommitChanges();
      return wireLayout;
    }

    /// <summary>
    /// Returns null if the object is no longer a polyline curve, a segment or foot direction has
    /// nothing left after projecting onto the plane normal to up, a rotation fails, or a loop end
    /// cannot be placed. footPoints are each foot's support point at parameter 0, and footDirs the
    /// horizontal foot directions.
    /// </summary>
    internal NurbsCurve GetWireCrvGeometry(out Point3d[] footPoints, out Vector3d[] footDirs)
    {
      footPoints = null; footDirs = null;
      if (!(Id.Object() is CurveObject curveOb) || !curveOb.CurveGeometry.TryGetPolyline(out Polyline polyline))
        return null;

      int nBonds = polyline.Count - 1;
      int nFeet = polyline.Count;
      var  currentBondVectors = new Vector3d[nBonds]; //line segments bond vectors
      for (int i = 0; i < polyline.Count - 1; i++)
        currentBondVectors[i] = polyline[i + 1] - polyline[i];
      // Assigned only when changed, so an unchanged wire raises no change notification here.
      if (BondVectors is null || !BondVectors.SequenceEqual(currentBondVectors))
        BondVectors = currentBondVectors;

      //make directions and points of footSupport
      footDirs = new Vector3d[nFeet];
      // Out parameters cannot be captured by local functions, so FootSupportPoint reads this alias
      // of the same array.
      Vector3d[] localFootDirs = footDirs;
      var up = DocData.Up;

      for (int fi = 0; fi < nFeet; fi++)
      {
        Vector3d rawDir;
        RotRef rRef;
        // SnapToAxis first takes a base direction by position: the first segment for the first
        // foot, the last segment for the end foot, the bisector elsewhere.
        if (Feet[fi].RotRef == RotRef.SnapToAxis)
        {
          if (fi == 0)
            rRef = RotRef.Forward;
          else if (fi == nFeet - 1)
            rRef = RotRef.Backward;
          else rRef = RotRef.Bisector; //if bisector is snapToAxis,
                                       //use nearest snap to bond to the left or right, prefer left
        }
        else
          rRef = Feet[fi].RotRef;
        switch (rRef)
        {
          case RotRef.Forward: rawDir = polyline[fi + 1] - polyline[fi]; break;
          case RotRef.Backward: rawDir = polyline[fi] - polyline[fi - 1]; break;
          // Bisector: sum of the unit outgoing and incoming segment directions. Example: incoming
          // (1,0,0) and outgoing (0,1,0) give (1,1,0), halfway through the turn.
          default:
            {
              Vector3d v1 = polyline[fi + 1] - polyline[fi];
              Vector3d v2 = polyline[fi] - polyline[fi - 1];
              v1.Unitize(); v2.Unitize();
              rawDir = v1 + v2;
            }
            break;
        }
        // Only the part normal to up counts, so a segment parallel to up leaves no direction to
        // orient the foot.
        rawDir.ProjectToPlane(up);
        if (rawDir.IsZero) return null; // should have already checked this
        if (Feet[fi].RotRef == RotRef.SnapToAxis)
        {
          // After scaling by the per-axis preference factors, keeps only the first of X, Y, Z
          // whose magnitude reaches the maximum and zeroes the other two.
          rawDir.X *= Globals.X_PREFERENCE; rawDir.Y *= Globals.Y_PREFERENCE; rawDir.Z *= Globals.Z_PREFERENCE; // add some skew so ==max distinguishes better
          double max = rawDir.MaximumCoordinate;
          if (Math.Abs(rawDir.X) >= max)
          { rawDir.Y = 0; rawDir.Z = 0; }
          else if (Math.Abs(rawDir.Y) >= max)
          { rawDir.X = 0; rawDir.Z = 0; }
          if (Math.Abs(rawDir.Z) >= max)
          { rawDir.X = 0; rawDir.Y = 0; }
        }
        rawDir.Unitize();
        // Rot is in degrees and turns the unit direction about up.
        if (!rawDir.Rotate(Feet[fi].Rot * Math.PI / 180.0, up)) return null;
        footDirs[fi] = rawDir;
      }

      Point3d[] loopMids = new Point3d[polyline.Count - 1]; 
      Vector3d[] loopDirs = new Vector3d[polyline.Count - 1]; //(at half height, before applying loop shifts)

      // spPar counts tenths: a foot moves along its direction by Dia / 10 per unit, so Dia 1 and
      // spPar 3 shift it by 0.3. The ball source foot instead moves along up by a tenth of the
      // first loop's height, plus, for a Dest height reference, a tenth of the first-to-last point
      // offset taken along up.
      Point3d FootSupportPoint(int footIndex, double spPar)
      {
        Vector3d penetrationVector;
        if (LayoutPars.BondType == BondType.BallBond && footIndex == 0)
        {
          penetrationVector = up * Loops[0].Height;
          if (Loops[0].HeightRef == HeightRef.Dest)
            penetrationVector += Vector3DExtensions.GetProjectToVector(polyline[nFeet - 1] - polyline[0], up);
          penetrationVector /= 10;
        }
        else
          penetrationVector = localFootDirs[footIndex] * LayoutPars.Dia / 10;

        Point3d FootSupportPt = polyline[footIndex] + penetrationVector * spPar;
        // The ball foot at the source stays on its point. Every other foot is raised by Dia *
        // (0.5 - Penetration), so Penetration * Dia of the wire sinks into the substrate. For
        // example, Dia 1 and Penetration 0.2 raise it by 0.3.
        if (LayoutPars.BondType == BondType.WedgeBond || footIndex > 0)
          FootSupportPt += Dia * (0.5 - LayoutPars.Penetration) * up;//wire center above the bond point
        return FootSupportPt;
      }

      // loopDirs hold a twentieth of each loop's span, so spPar -10 and 10 reach the loop's two
      // ends and 0 its middle.
      Point3d LoopSupportPoint(int LoopIndex, double spPar)
      { return loopMids[LoopIndex] + loopDirs[LoopIndex] * spPar; }

      // Each loop's ends start from the bond points shifted by ShiftA along the start foot and by
      // -ShiftB along the end foot. Both are levelled with the reference point, raised by Height -
      // Dia / 2, then clipped to the planes through the bond points that have the bond as normal.
      for (int ii = 0; ii < nBonds; ii++) //Loop indexes are equal to start Foot index
      {
        Vector3d v = polyline[ii + 1] - polyline[ii];
        v.ProjectToPlane(up);
        double factor = v.Length;
        if (v.IsZero) return null;
        v.Unitize();
        // These equal the foot shifts themselves, because FootSupportPoint is linear in spPar and
        // its raise cancels in the difference.
        Vector3d fDirA1 = FootSupportPoint(ii, Loops[ii].ShiftA) - FootSupportPoint(ii, 0); // should be projected to plane perp to up
        Vector3d fDirB1 = FootSupportPoint(ii + 1, -Loops[ii].ShiftB) - FootSupportPoint(ii + 1, 0);

        //Though is is possible these vectors are in near opposite.
        //When they exactly oppose, their cross product must = factor, and the projection length along the loop must be zero
        //if too near opposite, they will diverge at the loop mid point, so limit length, targeted toward halting at loopMid
        //limiting length is relative to relative deflection toward the loop

        double projectedForce = (fDirA1 * v - fDirB1 * v) / factor;
        const double limitForce = 0.5; // 0.5 > limit length > 3 * projected length, depending on deflation (1*pF is too long)
        // projectedForce is how far the two shifts advance toward each other along the bond, as a
        // fraction of its horizontal length. Example: length 10 with A advancing 4 and B advancing
        // 3 gives 0.7, above 0.5, so both shifts are scaled by 0.5 / 0.7 and their combined
        // advance becomes 5.
        if (projectedForce > limitForce)
        {
          fDirA1 *= limitForce / projectedForce;
          fDirB1 *= limitForce / projectedForce;
        }

        // Loop ends start from the raw bond points, not from the raised foot support points.
        Point3d fLoopMid = polyline[ii] + fDirA1;
        Point3d eLoopMid = polyline[ii + 1] + fDirB1;

        // Each end gets the offset to the reference point taken along up, which levels both ends
        // with the first point (Source) or the last point (Dest) before the loop height is added.
        switch (Loops[ii].HeightRef)
        {
          case HeightRef.Source:
            fLoopMid += Vector3DExtensions.GetProjectToVector(polyline[0] - fLoopMid, up);
            eLoopMid += Vector3DExtensions.GetProjectToVector(polyline[0] - eLoopMid, up);
            break;
          default: // HeightRef.Dest
            fLoopMid += Vector3DExtensions.GetProjectToVector(polyline[polyline.Count - 1] - fLoopMid, up);
            eLoopMid += Vector3DExtensions.GetProjectToVector(polyline[polyline.Count - 1] - eLoopMid, up);
            break;
        }
        fLoopMid += up * (Loops[ii].Height - Dia / 2); //half of loop height goes below top connector
        eLoopMid += up * (Loops[ii].Height - Dia / 2);

        //raise loop parallel to up vector, connect to loop cons, loop points on the original wire plane

        var profileLine = new Line(fLoopMid, eLoopMid);
        // Intersecting the loop line with this plane moves the loop end to the position of the
        // bond point along the bond. When the loop line lies parallel to the plane the
        // intersection fails and the method returns null.
        Plane profilePlane = new Plane(polyline[ii], v);
        if (Intersection.LinePlane(profileLine, profilePlane, out double t)) 
          fLoopMid = profileLine.PointAt(t);
        else return null;
        profilePlane = new Plane(polyline[ii + 1], v);
        if (Intersection.LinePlane(profileLine, profilePlane, out t))
          eLoopMid = profileLine.PointAt(t);
        else return null;

        loopMids[ii] = (fLoopMid + eLoopMid) / 2;
        loopDirs[ii] = (eLoopMid - fLoopMid) / 10 / 2;
      }

      //make the support points in correct order
      var allSp = new List<Point3d>();
      // Order is foot 0, loop 0, foot 1, loop 1, and so on; the last foot's points end the list.
      // Feet[0] here is the source foot for the current bond type.
      for (int fi = 0; ; fi++) // iterate through feet and loops until done
      {
        double[] feetSpPars = Feet[fi].SPPars;
        for (int spIdx = 0; spIdx < feetSpPars.Length; spIdx++)
          allSp.Add(FootSupportPoint(fi, feetSpPars[spIdx]));

        if (fi == nFeet - 1) break;

        double[] loopSpPars = Loops[fi].SPPars;
        for (int spIdx = 0; spIdx < loopSpPars.Length; spIdx++)
          allSp.Add(LoopSupportPoint(fi, loopSpPars[spIdx]));
      }

      footPoints = new Point3d[nFeet];
      for (int i = 0; i < nFeet; i++)
        footPoints[i] = FootSupportPoint(i, 0);

      // The support points serve as the control points of a non-periodic degree-3 curve.
      return NurbsCurve.Create(false, 3, allSp);
    }

    /// <summary>
    /// Circular sections use a flat-capped pipe of radius Dia / 2 and require exactly one Brep.
    /// Other sections sweep one profile per foot along the curve and cap the planar ends. Returns
    /// null when either operation fails.
    /// </summary>
    internal Brep GetWirePolysrfGeometry(Point3d[] footPoints, Vector3d[] footDirs, NurbsCurve curve)
    {
      int nFeet = footPoints.Length;
      Brep polysrf;
      switch (LayoutPars.CrossSection)
      {
        case CrossSection.Circular:
          var pipe = Brep.CreatePipe(curve, Dia / 2, false, PipeCapMode.Flat, false, Doc.ModelAbsoluteTolerance, Doc.ModelAngleToleranceRadians);
          if (pipe == null || pipe.Length != 1) return null;
          polysrf = pipe[0];
          break;
        default: // Square, Diamond, Polygon (parameterized with number of sides)
          var profiles = new Curve[nFeet];
          for (int i = 0; i < nFeet; i++)
          {
            Vector3d v1, v2;
            // The ball source profile lies flat, spanned by two horizontal axes; every other
            // profile stands upright, with up as its second axis and the foot direction as its
            // normal.
            if (LayoutPars.BondType == BondType.BallBond && i == 0)
            {
              v1 = Vector3d.CrossProduct(footDirs[0], DocData.Up);
              v2 = -footDirs[0];
            }
            else
            {
              v1 = Vector3d.CrossProduct(footDirs[i], DocData.Up);
              v2 = DocData.Up;
            }

            Point3d center;
            switch (i)
            {
              // End profiles sit on the curve's ends, interior ones on the foot support points.
              case 0: center = curve.PointAtStart; break;
              case int n when n == nFeet - 1: center = curve.PointAtEnd; break;
              default: center = footPoints[i]; break; // bond loop location (center of loops are offset from bonds)
            }

            var profilePlane = new Plane(center,v1, v2);
            switch (LayoutPars.CrossSection)
            {
              case CrossSection.Rectangular: 
                // Width spans the profile plane's first axis and Dia its second axis.
                var rect = new Rectangle3d (profilePlane, new Interval (-LayoutPars.Width / 2, LayoutPars.Width / 2), new Interval(-Dia / 2, Dia / 2));
                profiles[i] = rect.ToNurbsCurve(); break;
              default:
                double radius;
                switch (LayoutPars.DiaDef)
                {
                  // A regular n-gon with circumradius r has area n r² sin(π/n) cos(π/n); equating
                  // it to the circle area π Dia² / 4 gives r. Example: a square with Dia 1 gets r
                  // ≈ 0.627.
                  case DiaDef.EqualArea:
                    radius = Math.Sqrt(Dia * Dia / 4 * Math.PI / 
                      (LayoutPars.NumSides * Math.Sin(Math.PI / LayoutPars.NumSides) * Math.Cos(Math.PI / LayoutPars.NumSides)));
                    break;
                  case DiaDef.Inner:
                    // Inner makes the apothem Dia / 2, giving r = 0.5 / cos 45° ≈ 0.707 for a
                    // square with Dia 1; Outer puts the vertices on the circle of diameter Dia.
                    radius = Dia / 2 / Math.Cos(Math.PI / LayoutPars.NumSides);
                    break;
                  default: //DiaDef.Outer:
                    radius = Dia / 2;
                    break;
                }
                Point3d[] points = new Point3d[LayoutPars.NumSides + 1];
                for (int j = 0; j < LayoutPars.NumSides + 1; j++)
                {
                  // Vertices start half a step off the negative second axis, so a side rather than
                  // a vertex faces down, and with 4 sides the edges line up with the plane's axes.
                  // The point at j = NumSides repeats the first and closes the profile.
                  double angle = (2 * j + 1) * Math.PI / LayoutPars.NumSides;
                  points[j] = profilePlane.PointAt(radius * Math.Sin(angle), -radius * Math.Cos(angle));
                }
                profiles[i] = new PolylineCurve(points);
                break;
            }
          }
          var polysrfs = Brep.CreateFromSweep(curve, profiles, true, Doc.ModelAbsoluteTolerance);
          if (polysrfs == null) return null;
          if (polysrfs.Length == 0) return null;
          polysrf = polysrfs[0].CapPlanarHoles(Doc.ModelAbsoluteTolerance);
          if (polysrf is null) return null;
          break;
      }
      return polysrf;
    }

    /// <summary>
    /// Returns false at the first failure, leaving objects made before it in place. GetWireLayout
    /// must run first because it settles LayoutPars and the target layers, and the polysurface
    /// needs the curve and foot data from the curve step.
    /// </summary>
    internal bool UpdateWire()
    {
      WireLayout wireLayout = GetWireLayout();
      if (wireLayout is null) return false;

      if (DocData.KeepWirePointsOn)
      {
        RhinoObject wireObj = Id.Object();
        if (wireObj is null) return false;
        wireObj.GripsOn = true;
      }

      var curve = GetWireCrvGeometry(out var footPoints, out var footDirs);
      if (curve is null) return false;

      if (DocData.DrawWireCrv)
      {
        RhinoObject wireCrvObj = null;
        if (WireCrvId != null)
          wireCrvObj = WireCrvId.Object();
        // A missing or deleted curve object is recreated and registered as a WireCrv pointing back
        // to this wire through MasterId; an existing one is moved to the curve layer and replaced
        // in place, keeping its id.
        if (wireCrvObj == null) // either singular command creation, error in other creation, or accidental deletion
        {
          WireCrvId = Doc.Objects.AddCurve(curve);
          WireCrvId.Object().ChangeLayer(wireLayout.WireCrvLayer);
          PlugInData.RegisterInstance(new WireCrv { Id = WireCrvId, MasterId = Id });
        }
        else // replacement
        {
          wireCrvObj.ChangeLayer(wireLayout.WireCrvLayer);
          if (!wireCrvObj.TemporaryUnlock(() => Doc.Objects.Replace(wireCrvObj.Id, curve)))
            return false;
        }
      }
      else
      {
        // With curve drawing off, any linked curve is deleted quietly even if locked or hidden,
        // and its id is forgotten.
        RhinoObject wireCrvObj = WireCrvId?.Object();
        if (wireCrvObj != null) Doc.Objects.Delete(wireCrvObj, true, true);
        WireCrvId = null;
      }

      // With polysurfaces off, the wire counts as updated once any old polysurface is removed.
      if (!DocData.DrawWirePolysrf)
      {
        RhinoObject wirePolysrfObj = WirePolysrfId?.Object();
        if (wirePolysrfObj != null) Doc.Objects.Delete(wirePolysrfObj, true, true);
        WirePolysrfId = null;
        return true;
      }

      var polysrf = GetWirePolysrfGeometry(footPoints, footDirs, curve);
      if (polysrf is null) return false;

      RhinoObject wirePolyObj = WirePolysrfId?.Object();
      if (wirePolyObj == null)
      {
        WirePolysrfId = Doc.Objects.AddBrep(polysrf);
        WirePolysrfId.Object().ChangeLayer(wireLayout.WirePolysrfLayer);
        PlugInData.RegisterInstance(new WirePolysrf { Id = WirePolysrfId, MasterId = Id });
      }
      else
      {
        wirePolyObj.ChangeLayer(wireLayout.WirePolysrfLayer);
        if (!wirePolyObj.TemporaryUnlock(() => Doc.Objects.Replace(wirePolyObj.Id, polysrf)))
          return false;
      }

      return true;
    }
    #endregion
    #region IPlugInData
    /// <summary>
    /// Writes the backing fields directly; IsWireDef reads Id and BondVectors back from these keys.
    /// </summary>
    public ArchivableDictionary ToArchive()
    {
      var archive = new ArchivableDictionary { Version = PlugInData.CurrentVersion };
      archive.Set("Id", id);
      archive.Set("WireCrvId", wireCrvId);
      archive.Set("PolysrfId", polysrfId);
      archive.Set("Feet", feet);
      archive.Set("Loops", loops);
      archive.Set("LayoutPars", layoutPars);
      archive.Set("BondVectors", bondVectors);
      return archive;
    }

    /// <summary>
    /// Needs id set beforehand, since the archived Id is compared against it. IsChanged is reset
    /// first, and restored values go to backing storage without notification, except when the
    /// linked ids are cleared.
    /// </summary>
    public void FromArchive(ArchivableDictionary archive)
    {
      IsChanged = false;
      // An archive saved under another object id does not reuse its curve and polysurface ids, so
      // the next UpdateWire creates new ones.
      if ((ObjId)archive.GetGuid("Id") != id)
      {
        WireCrvId = WirePolysrfId = null;
      }
      else
      {
        wireCrvId = archive.GetGuid("WireCrvId");
        polysrfId = archive.GetGuid("PolysrfId");
      }
      layoutPars = archive.GetArchivable<LayoutParameters>("LayoutPars");
      feet = archive.GetArchivables<Foot>("Feet");
      loops = archive.GetArchivables<Loop>("Loops");
      bondVectors = archive.GetVector3dList("BondVectors").ToArray();
      // The fields were restored without their setters, so the restored feet, loops and layoutPars
      // are hooked to this object's change events here.
      this.ListenArrayChanges(feet);
      this.ListenArrayChanges(loops);
      layoutPars.PropertyChanged += RaisePropertyChanged;
    }
    #endregion
  }

  /// <summary>
  /// Object picker that accepts only objects passing WireDef.WireDefFilter.
  /// </summary>
  class GetWireDef : Rhino.Input.Custom.GetObject
  {
    public override bool CustomGeometryFilter(RhinoObject rhObject, GeometryBase geometry, ComponentIndex componentIndex)
    {
      return WireDef.WireDefFilter(rhObject, geometry, componentIndex);
    }
  }
}
