/*
 * Projects vectors onto a vector or onto a plane. The projected length is dot / |toVector|, and
 * toVector is then rescaled to that length. For example, (3,4,0) onto (2,0,0) gives 6/2 = 3, so
 * the result is (3,0,0). Projecting onto a plane subtracts the projection onto the normal. The ref
 * versions return false for a zero target and leave the vector unchanged, but GetProjectToVector
 * has no zero check.
 */
using Rhino.Geometry;

namespace BrataLix
{
	public static class Vector3DExtensions
	{
		#region Vector3d extension methods

		public static void ScaleToLength(this ref Vector3d vec, double len)
		{
			vec.Unitize();
			vec.X = vec.X * len;
			vec.Y = vec.Y * len;
			vec.Z = vec.Z * len;
		}

		public static bool ProjectToVector(
			this ref Vector3d vector,
			Vector3d toVector)
		{
			if (toVector.IsZero)
				return false;

			var length = (vector * toVector) / toVector.Length;
			vector.X = toVector.X;
			vector.Y = toVector.Y;
			vector.Z = toVector.Z;

			vector.ScaleToLength(length);

			return true;
		}

		public static Vector3d GetProjectToVector(
			this Vector3d vector,
			Vector3d toVector)
		{
			var length = (vector * toVector) / toVector.Length;
			toVector.ScaleToLength(length);
			return toVector;
		}

		public static bool ProjectToPlane(
			this ref Vector3d vector,
			Vector3d planeNormal)
		{
			if (planeNormal.IsZero)
				return false;

			var vec = vector.GetProjectToPlane(planeNormal);
			vector.X = vec.X;
			vector.Y = vec.Y;
			vector.Z = vec.Z;

			return true;
		}

		public static Vector3d GetProjectToPlane(this Vector3d vector, Vector3d normalVector)
		{
			return vector - vector.GetProjectToVector(normalVector);
		}

		#endregion Vector3d extension methods
	}
}
