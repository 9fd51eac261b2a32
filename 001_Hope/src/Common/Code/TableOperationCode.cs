/*
 * Byte codes for the four table operations, List through Update.
 */
namespace Hope.Common.Code

{
    public enum TableOperationCode : byte
    {
        List = 0,
        Add = 1,
        Delete = 2,
        Update = 3,
    }
}
