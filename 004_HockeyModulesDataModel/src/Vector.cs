/*
 * A value type of three doubles with arithmetic, normalising, distance, dot product and angle
 * helpers. Every operator builds a new vector and leaves its operands unchanged. The constructor's
 * z defaults to 0, so planar points need only x and y. Equality compares components exactly, so ==
 * and Equals agree, and a vector holding NaN is not equal even to itself.
 */
using System;

namespace HockeyModules.DataModel
{
    /// <summary>
    /// A value type of three doubles; two vectors are equal when their components are.
    /// </summary>
    public struct Vector : IEquatable<Vector>
    {
        public double x;
        public double y;
        public double z;

        public static readonly Vector Zero = new Vector(0, 0, 0);

        public Vector(double x, double y, double z = 0)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public double Magnitude
        {
            get { return Math.Sqrt(x * x + y * y + z * z); }
        }

        /// <summary>
        /// Divides each component by Magnitude; for example, (3, 4) has magnitude 5 and becomes
        /// (0.6, 0.8).
        /// </summary>
        public Vector Normalize()
        {
            return this / Magnitude;
        }

        /// <summary>
        /// A zero vector has no direction, so it stays zero instead of turning into NaN.
        /// </summary>
        public Vector NormalizeOrDefault()
        {
            var magnitude = Magnitude;
            return magnitude == 0 ? Zero : this / magnitude;
        }

        public double Distance(Vector other)
        {
            // This is the magnitude of the difference; for example, (1, 1) to (4, 5) differs by
            // (-3, -4), which gives 5.
            return (this - other).Magnitude;
        }

        public static Vector Normalize(Vector v)
        {
            return v.Normalize();
        }

        public static Vector NormalizeOrDefault(Vector v)
        {
            return v.NormalizeOrDefault();
        }

        public static double Distance(Vector a, Vector b)
        {
            return a.Distance(b);
        }

        public static double DotProduct(Vector a, Vector b)
        {
            return a.x * b.x + a.y * b.y + a.z * b.z;
        }

        /// <summary>
        /// The unsigned angle between two vectors, in radians; 0 when either is zero.
        /// </summary>
        public static double Angle(Vector a, Vector b)
        {
            var magnitudes = a.Magnitude * b.Magnitude;
            if (magnitudes == 0)
            {
                return 0;
            }
            // Rounding can push the cosine just past ±1, where Acos returns NaN, so it is clamped
            // first. For example, (1, 0) and (0, 2) have dot product 0, which gives π/2.
            return Math.Acos(Math.Max(-1, Math.Min(1, DotProduct(a, b) / magnitudes)));
        }

        public static bool IsNaN(Vector v)
        {
            return double.IsNaN(v.x) || double.IsNaN(v.y) || double.IsNaN(v.z);
        }

        public static Vector operator +(Vector a, Vector b)
        {
            return new Vector(a.x + b.x, a.y + b.y, a.z + b.z);
        }

        public static Vector operator -(Vector a, Vector b)
        {
            return new Vector(a.x - b.x, a.y - b.y, a.z - b.z);
        }

        public static Vector operator -(Vector v)
        {
            return new Vector(-v.x, -v.y, -v.z);
        }

        public static Vector operator *(Vector v, double d)
        {
            return new Vector(v.x * d, v.y * d, v.z * d);
        }

        public static Vector operator /(Vector v, double d)
        {
            return new Vector(v.x / d, v.y / d, v.z / d);
        }

        public static bool operator ==(Vector a, Vector b)
        {
            return a.Equals(b);
        }

        public static bool operator !=(Vector a, Vector b)
        {
            return !a.Equals(b);
        }

        public bool Equals(Vector other)
        {
            // The comparison is exact, with no tolerance, so values that differ only by rounding
            // count as unequal.
            return x == other.x && y == other.y && z == other.z;
        }

        public override bool Equals(object obj)
        {
            return obj is Vector && Equals((Vector)obj);
        }

        public override int GetHashCode()
        {
            // This hashes the same three components that Equals compares, so equal vectors give
            // equal hashes.
            return HashCode.Combine(x, y, z);
        }

        public override string ToString()
        {
            return string.Format("({0}, {1}, {2})", x, y, z);
        }
    }
}
