/*
 * Serializable pair of public int fields, Id and V.
 */
namespace Hope.Common.Model
{
    [System.Serializable]
    public class IntIntItem
    {
        public int Id;
        public int V;
    }
}
