namespace Hope.Common.Code
{
    /// <summary>
    /// 返回代码. OperationResponse.ReturnCode is a short, and callers compare it with these codes
    /// both directly (ReturnCode == ReturnCode.Success) and through a (short) cast, so the codes are
    /// values of a struct that converts to short rather than enum members. 0 is success, as
    /// NetworkFactory treats it; GameManager checks 105 (account banned) and 108 (client too old) by
    /// number.
    /// </summary>
    public readonly struct ReturnCode
    {
        public static readonly ReturnCode Success = new ReturnCode(0);
        public static readonly ReturnCode Ok = Success;
        /// <summary>
        /// EnterGame: the account has no character on this server yet.
        /// </summary>
        public static readonly ReturnCode NoPlayer = new ReturnCode(101);
        /// <summary>
        /// EnterGame: the player is to move to the cross server.
        /// </summary>
        public static readonly ReturnCode world_swith_to_cross = new ReturnCode(102);

        private readonly short _value;

        private ReturnCode(short value)
        {
            _value = value;
        }

        public static implicit operator short(ReturnCode code)
        {
            return code._value;
        }
    }
}
