namespace Hope.Common.Protocol
{
    /// <summary>
    /// Keys of one stall entry in BazaarResponseDTParam.TABLE. GOOD_STATUS_KEY holds a
    /// BazaarStatusTypeCode.
    /// </summary>
    public enum SellStatusSubDTParam : byte
    {
        GOOD_SN_KEY = 1,
        GOOD_TYPE_ID_KEY = 2,
        INT_MD_KEY = 3,
        FLOAT_MD_KEY = 4,
        GOOD_TYPE_KEY = 5,
        GOOD_STATUS_KEY = 6
    }
}
