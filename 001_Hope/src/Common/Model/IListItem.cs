/*
 * Single-method contract that lets a list item compare itself with any object.
 */
namespace Hope.Common.Model
{
    public interface IListItem
    {
        bool IsSame(object item);
    }
}
