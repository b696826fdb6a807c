/*
 * Projection helpers for RhinoCommon Vector3d, where * between two vectors is the dot product. Ref
 * variants overwrite the caller's vector, returning false untouched for a zero target.
 */
using Rhino.Geometry;

namespace BrataLix
{
    public static class Vector3DExtensions
    {
        public static void ScaleToLength(this ref Vector3d vec, double len)
        {
            // Keeps the direction and sets the length; a negative len reverses it, e.g. (3,4,0)
            // with 10 gives (6,8,0).
            vec.Unitize();
            vec.X *= len;
            vec.Y *= len;
            vec.Z *= len;
        }

        public static bool ProjectToVector(this ref Vector3d vector, Vector3d toVector)
        {
            if (toVector.IsZero) return false;

            // Vector projection
            //-------------------
            var len = (vector * toVector) / toVector.Length;
            vector.X = toVector.X;
            vector.Y = toVector.Y;
            vector.Z = toVector.Z;
            ScaleToLength(ref vector, len);
            return true;
        }

        public static Vector3d GetProjectToVector(this Vector3d vector, Vector3d toVector)
        {
            // Signed length along toVector, e.g. (1,2,0) onto (2,0,0) gives 2 / 2 = 1, result
            // (1,0,0).
            var len = (vector * toVector) / toVector.Length;
            ScaleToLength(ref toVector, len);
            return toVector;
        }

        public static bool ProjectToPlane(this ref Vector3d vector, Vector3d planeNormal)
        {
            if (planeNormal.IsZero) return false;
            var proj = GetProjectToPlane(vector, planeNormal);
            vector.X = proj.X;
            vector.Y = proj.Y;
            vector.Z = proj.Z;
            return true;
        }

        public static Vector3d GetProjectToPlane(this Vector3d vector, Vector3d normalVector)
        {
            // Removes the normal component, e.g. (1,2,3) with normal (0,0,5) gives (1,2,0).
            return vector - vector.GetProjectToVector(normalVector);
        }
    }
}
