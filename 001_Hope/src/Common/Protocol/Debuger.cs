/*
 * Global switch that makes FastSerializer key properties by position instead of attribute codes.
 */
namespace Hope.Common.Protocol
{
    public static class Debuger
    {
        public static bool debugMode = true;
    }
}
