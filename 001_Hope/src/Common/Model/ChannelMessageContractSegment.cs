namespace Hope.Common.Model
{
    /// <summary>
    /// Wire codes of ChannelMessageContract's fields, numbered from 1 in field order.
    /// </summary>
    public enum ChannelMessageContractSegment : byte
    {
        ActorId = 1,

        CharacterType = 2,

        ActorName = 3,

        Content = 4,

        LinkStr = 5,
    }
}
