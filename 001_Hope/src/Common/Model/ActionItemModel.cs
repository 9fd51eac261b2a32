/*
 * Holds an action item's byte code and its display name.
 */
namespace Hope.Common.Model
{
    public class ActionItemModel
    {
        public byte Code { get; set; }
        public string Name { get; set; }
    }
}
