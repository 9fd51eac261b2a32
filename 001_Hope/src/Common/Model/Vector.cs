using System;

namespace Hope.Common.Model
{
    /// <summary>
    /// A point or offset on the map; a struct, so an unset field reads as (0, 0, 0).
    /// Sent on the wire as 12 bytes X, Y, Z (CustomProtocol.SerializeVector).
    /// </summary>
    [Serializable]
    public struct Vector
    {
        public float X;
        public float Y;
        public float Z;

        public Vector(float x, float y) : this(x, y, 0f)
        {
        }

        public Vector(float x, float y, float z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public bool IsZero => X == 0f && Y == 0f && Z == 0f;

        public static Vector operator +(Vector a, Vector b) => new Vector(a.X + b.X, a.Y + b.Y, a.Z + b.Z);

        public static Vector operator -(Vector a, Vector b) => new Vector(a.X - b.X, a.Y - b.Y, a.Z - b.Z);

        public override string ToString() => $"({X}, {Y}, {Z})";
    }
}
