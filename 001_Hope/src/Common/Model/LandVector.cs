/*
 * Map coordinate value type that stores X and Y as shorts and works out its region once, at
 * construction, from fixed region sizes. It converts to and from LandVectorClass, which keeps only
 * X and Y, and computes straight-line distance. Equality compares every field, so InUse and Region
 * count as well as X and Y.
 */
using MongoDB.Bson.Serialization.Attributes;
using System;
using Hope.Common.Code;

namespace Hope.Common.Model
{
    public struct LandVector
    {
        public readonly short X;
        public readonly short Y;

        public bool InUse;

        public LandRegion Region;

        /// <summary>
        /// These sizes are mutable statics read only in the constructor, so changing them affects
        /// vectors built afterwards, not existing ones.
        /// </summary>
        public static byte RowInRegion = 4;

        public static byte ColumnInRegion = 5;

        public static byte RegionANumber = 26;

        public static byte RegionBNumber = 100;


        /// <summary>
        /// new LandVector() with no arguments uses the struct's default constructor, not this one,
        /// so its Region is (0,0) while new LandVector(0,0) gets (1,1).
        /// </summary>
        public LandVector(short x=0,short  y=0)
        {
            X = x;
            Y = y;
            InUse = false;
            // Example: X=7, Y=10 gives region_x = floor(10/4)+1 = 3 and region_y = floor(7/5)+1 =
            // 2, stored as RegionX 2, RegionY 3 because the arguments are swapped below.
            var region_x = (byte) (Math.Floor((float) Y/RowInRegion) + 1);
            var region_y = (byte) (Math.Floor((float) X/ColumnInRegion) + 1);
            Region=new LandRegion(region_y, region_x);
        }

        public double Distance(LandVector lv)
        {
            // Example: from (0,0) to (3,4) gives 9 + 16 = 25, so the result is 5.0.
            var absX = Math.Abs(X - lv.X);//绝对值X
            var absY = Math.Abs(Y - lv.Y); //绝对值Y
            var squared = absX * absX + absY * absY; //勾股A方+B方
            var tmp = Math.Sqrt(squared);
            return tmp;


        }

        public override string ToString()
        {
            return GetLvName(X, Y);
        }

        public static String GetLvName(short x, short y)
        {
            var lvName = "X:" + x + ",Y:" + y;
            return lvName;
        }

        /// <summary>
        /// Only X and Y are copied; converting back recomputes Region and resets InUse to false.
        /// </summary>
        public LandVectorClass LandVectorClass()
        {
            return new LandVectorClass()
            {
                X = this.X,
                Y = this.Y,
            };
        }

        /// <summary>
        /// Two vectors with the same X and Y but different InUse are not equal.
        /// </summary>
        public static bool operator ==(LandVector a1, LandVector a2) => a1.Equals(a2);
        public static bool operator !=(LandVector a1, LandVector a2) => !a1.Equals(a2);

    }

    public struct LandRegion
    {
        public byte RegionX;
        public byte RegionY;

        public LandRegion(byte regionX, byte regionY)
        {
            RegionX = regionX;
            RegionY = regionY;
        }

        public static bool operator ==(LandRegion a1, LandRegion a2) => a1.Equals(a2);
        public static bool operator !=(LandRegion a1, LandRegion a2) => !a1.Equals(a2);

        public override string ToString()
        {
            // Prints the RegionY value through the RegionY enum, followed by the RegionX number.
            return ((Hope.Common.Model.RegionY) this.RegionY).ToString() + this.RegionX.ToString();
        }
    }
}
