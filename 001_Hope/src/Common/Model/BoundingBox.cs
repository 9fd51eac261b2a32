using System;
using System.Linq;

namespace Hope.Common.Model
{
    /// <summary>
    /// An axis-aligned box between Min and Max; sent on the wire as 24 bytes (CustomProtocol.SerializeBoundingBox).
    /// </summary>
    [Serializable]
    public struct BoundingBox
    {
        public Vector Min { get; set; }

        public Vector Max { get; set; }

        public BoundingBox(Vector min, Vector max)
        {
            Min = min;
            Max = max;
        }

        public Vector Size => Max - Min;

        public static BoundingBox CreateFromPoints(Vector[] points)
        {
            return new BoundingBox(
                new Vector(points.Min(p => p.X), points.Min(p => p.Y), points.Min(p => p.Z)),
                new Vector(points.Max(p => p.X), points.Max(p => p.Y), points.Max(p => p.Z)));
        }

        /// <summary>
        /// The part of this box that lies inside the other one.
        /// </summary>
        public BoundingBox IntersectWith(BoundingBox other)
        {
            return new BoundingBox(
                new Vector(Math.Max(Min.X, other.Min.X), Math.Max(Min.Y, other.Min.Y), Math.Max(Min.Z, other.Min.Z)),
                new Vector(Math.Min(Max.X, other.Max.X), Math.Min(Max.Y, other.Max.Y), Math.Min(Max.Z, other.Max.Z)));
        }
    }
}
