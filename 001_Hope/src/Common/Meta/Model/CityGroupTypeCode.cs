/*
 * Byte city group codes 0 to 4; 王城 is 0, the default value.
 */
namespace Hope.Common.Meta.Model
{
    public enum CityGroupTypeCode : byte
    {
        王城 = 0,
        扬州 = 1,
        益州 = 2,
        冀州 = 3,
        凉州 = 4,
    }

}
