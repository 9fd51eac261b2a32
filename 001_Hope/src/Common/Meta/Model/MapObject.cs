/*
 * Reads map definitions from spreadsheet rows and turns each free-region rectangle into a grid of
 * candidate points. LoadFromReader parses the size and spawn position from 'x#y' cells and flags
 * copies. It then expands each rectangle in column 8 into points 0.5 apart and appends them to
 * FreeRegion. GetRandomFreePosition picks one of those points, and Insert keeps the first map seen
 * for each Id.
 */
using ExcelDataReader;
using System;
using System.Collections.Generic;
using System.Linq;
using Hope.Common.Meta;
using Hope.Common.Model;

namespace Hope.Common.Meta.Model
{
    [Serializable]
    public class MapObject : IExcelRow
    {
        public byte Id;
        public string Name; 
        public Vector Size;
        public Vector BornPosition;
        public string Prefab;
        public bool IsCopy;
        public string BG1;
        public string BG2;

        /// <summary>
        /// Filled only by LoadFromReader and shared by all rectangles of the map. Where rectangles
        /// overlap, their shared points are added more than once.
        /// </summary>
        public List<Vector> FreeRegion = new List<Vector>();


        public override string ToString()
        {
            return $"Id={Id},Name={Name}";
        }

        public void LoadFromReader(IExcelDataReader reader, Action<string> log)
        {
            Id = MetaFactory.ReadStreamByte(reader, 0);
            Name = reader.GetString(1);

            Size = new Vector();
            BornPosition = new Vector();

            // The cell format is 'x#y', so '100#80' gives Size (100, 80). An empty cell leaves the
            // vector at its new default.
            if (!string.IsNullOrEmpty(reader.GetString(2)))
            {
                var data = reader.GetString(2).ToString().Split('#');
                Size.X = Convert.ToSingle(data[0]);
                Size.Y = Convert.ToSingle(data[1]);
            }

            if (!string.IsNullOrEmpty(reader.GetString(3)))
            {
                var arr = reader.GetString(3).Split('#');
                BornPosition.X = Convert.ToSingle(arr[0]);
                BornPosition.Y = Convert.ToSingle(arr[1]);
            }

            Prefab = reader.GetString(4);

            // Exact text match; any other value leaves IsCopy false.
            if (reader.GetString(5) == "副本")
                IsCopy = true;

            BG1 = reader.GetString(6);
            BG2 = reader.GetString(7);

            // Rectangles are separated by '|'. A missing cell becomes an empty string, so the loop
            // sees only an empty piece and adds nothing.
            var freeRegions = reader.GetString(8);
            var freeRegionsArray = (freeRegions ?? string.Empty).Split('|');
            foreach (var freeRegion in freeRegionsArray)
            {
                if (string.IsNullOrEmpty(freeRegion))
                    continue;

                // Each rectangle is four 'x,y' corners joined by ':', in the order left-up,
                // right-up, left-bottom, right-bottom. Fewer than four corners throws
                // IndexOutOfRangeException.
                var pointArray = freeRegion.Split(':');
                var leftUp = pointArray[0];
                var rightUp = pointArray[1];
                var leftBottom = pointArray[2];
                var rightBottom = pointArray[3];

                var leftUpCoordinateArray = leftUp.Split(',');
                var rightUpCoordinateArray = rightUp.Split(',');
                var leftBottomCoordinateArray = leftBottom.Split(',');
                var rightBottomCoordinateArray = rightBottom.Split(',');

                Vector leftUpVector = new Vector(Convert.ToSingle(leftUpCoordinateArray[0]),
                    Convert.ToSingle(leftUpCoordinateArray[1]));
                Vector rightUpVector = new Vector(Convert.ToSingle(rightUpCoordinateArray[0]),
                    Convert.ToSingle(rightUpCoordinateArray[1]));
                Vector leftBottomVector = new Vector(Convert.ToSingle(leftBottomCoordinateArray[0]),
                    Convert.ToSingle(leftBottomCoordinateArray[1]));
                Vector rightBottomVector = new Vector(Convert.ToSingle(rightBottomCoordinateArray[0]),
                    Convert.ToSingle(rightBottomCoordinateArray[1]));

                //找出区域的最大最小值
                var minX = leftUpVector.X;
                // The bounds come from three corners: x runs from left-up to right-up, and y runs
                // from right-bottom up to left-up.
                var maxX = rightUpVector.X;
                var minY = rightBottomVector.Y;
                var maxY = leftUpVector.Y;

                //0.5m生成一个坐标点
                float x = minX;
                float y = minY;

                // Both ends are inclusive. For left-up (0,1), right-up (1,1) and right-bottom
                // (1,0), the loops add x = 0, 0.5, 1 crossed with y = 0, 0.5, 1, which is nine
                // points. y is reset to minY for each new x.
                while (x <= maxX)
                {
                    while (y <= maxY)
                    {
                        Vector tmp = new Vector(x, y);
                        y += 0.5f;
                        FreeRegion.Add(tmp);
                    }
                    x += 0.5f;
                    y = minY;
                }
            }
        }

        /// <summary>
        /// Each call builds its own Random seeded from a new GUID's hash. FreeRegion must hold at
        /// least one point; when it is empty, Next(0) returns 0 and the indexer throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public Vector GetRandomFreePosition()
        {
            var rand=new Random(Guid.NewGuid().GetHashCode());;
           
            var index = rand.Next(FreeRegion.Count);
            var point = FreeRegion[index];
            return point;
        }

        /// <summary>
        /// Keeps the first map for an Id: a duplicate is not stored and false is returned.
        /// </summary>
        public bool Insert()
        {
            var ex = MetaTable<MapObject>.ItemList.FirstOrDefault(p => p.Id == Id);
            if (ex != null)
            {
                return false;
            }
            else
            {
                MetaTable<MapObject>.Insert(this);
                return true;
            }
        }
    }
}
