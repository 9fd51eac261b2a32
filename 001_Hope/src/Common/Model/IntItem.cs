/*
 * Serializable pair: a byte Id from 0 to 255, and an int V.
 */
namespace Hope.Common.Model
{
    [System.Serializable]
    public class IntItem
    {
        public byte Id;
        public int V;
    }
}
