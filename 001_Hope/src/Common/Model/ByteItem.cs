/*
 * Serializable pair of byte fields, Id and V, each 0 to 255.
 */
namespace Hope.Common.Model
{
    [System.Serializable]
    public class ByteItem
    {
        public byte Id;
        public byte V;
    }
}
