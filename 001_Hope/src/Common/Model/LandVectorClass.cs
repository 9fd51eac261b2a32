/*
 * Reference-type holder of a point's X and Y; LandVector() rebuilds the struct.
 */
namespace Hope.Common.Model
{
    public class LandVectorClass
    {
        public short X;
        public short Y;

        public LandVector LandVector()
        {
            return new LandVector(X,Y);
        }
    }
}
