/*
 * Wraps a Rhino ObjRef so that an object can be identified and compared by its object Guid.
 * Equality and hashing use only ObjRef.ObjectId, so two wrappers built from different ObjRefs to
 * the same object are equal and act as the same dictionary key. The implicit conversions from
 * ObjRef, Guid and RhinoObject return null for a null input, for Guid.Empty, or for an object
 * whose id is empty. Converting back gives null or Guid.Empty for a null ObjId. The geometry
 * accessors pass straight through to the ObjRef.
 */
using Rhino.DocObjects;
using Rhino.Geometry;
using System;

namespace BrataLix
{
    public class ObjId : IEquatable<ObjId>
    {
        public ObjRef ObjRef { get; private set; }

        /// <summary>
        /// Because the constructor is private, instances come only from the implicit conversions
        /// below.
        /// </summary>
        private ObjId() { }

        public override bool Equals(object obj)
        {
            return Equals(obj as ObjId);
        }
        public bool Equals(ObjId other)
        {
            // If parameter is null, return false.
            if (ReferenceEquals(other, null))
                return false;

            // Optimization for a common success case.
            if (ReferenceEquals(this, other))
                return true;

            // If run-time types are not exactly the same, return false.
            if (GetType() != other.GetType())
                return false;

            // Return true if the fields match.
            return ObjRef.ObjectId == other.ObjRef.ObjectId;
        }
        public override int GetHashCode()
        {
            return ObjRef.ObjectId.GetHashCode();
        }

        /// <summary>
        /// A null left side is handled here. Any other case goes to Equals, which returns false
        /// when the right side is null.
        /// </summary>
        public static bool operator ==(ObjId lhs, ObjId rhs)
        {
            // Check for null on left side.
            if (ReferenceEquals(lhs, null))
            {
                if (ReferenceEquals(rhs, null))
                    // null == null = true.
                    return true;

                // Only the left side is null.
                return false;
            }
            return lhs.Equals(rhs);
        }
        public static bool operator !=(ObjId lhs, ObjId rhs)
        {
            return !(lhs == rhs);
        }

        public static implicit operator ObjId(ObjRef objRef)
        {
            if (objRef == null)
                return null;
            return new ObjId { ObjRef = objRef };
        }

        /// <summary>
        /// Guid.Empty maps to null, which mirrors the Guid conversion below that turns null back
        /// into Guid.Empty.
        /// </summary>
        public static implicit operator ObjId(Guid guid)
        {
            if (guid == Guid.Empty)
                return null;
            return new ObjId { ObjRef = new ObjRef(guid) };
        }

        public static implicit operator ObjId(RhinoObject rhinoObject)
        {
            if (rhinoObject == null)
                return null;
            var objId = new ObjId();
            objId.ObjRef = new ObjRef(rhinoObject);
            // When the reference resolves to an empty id, the result is null rather than an ObjId,
            // so callers only need to test for null.
            if (objId.ObjRef.ObjectId == System.Guid.Empty)
                return null;
            return objId;
        }

        public static implicit operator ObjRef(ObjId objId)
        {
            if (objId == null)
                return null;
            return objId.ObjRef;
        }

        public static implicit operator Guid(ObjId objId)
        {
            if (objId == null)
                return Guid.Empty;
            return objId.ObjRef.ObjectId;
        }

        public override string ToString()
        {
            return ObjRef.ObjectId.ToString();
        }

        public Curve Curve()
        {
            return ObjRef.Curve();
        }

        public Brep Brep()
        {
            return ObjRef.Brep();
        }

        public GeometryBase Geometry()
        {
            return ObjRef.Geometry();
        }

        public RhinoObject Object()
        {
            return ObjRef.Object();
        }

        public Point Point()
        {
            return ObjRef.Point();
        }
    }
}
