/*
 * Empty class with no fields or methods in this code.
 */
namespace Hope.Client.Common
{
    public class VideoPlayer
    {
    }
}
