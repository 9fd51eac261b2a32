/*
 * Plain contract for a channel message and its sender; every property carries a
 * ChannelMessageContractSegment code, and the class has no EntityBase base or BSON options.
 */
using Hope.Common.Code;
using Hope.Common.Protocol;
using MongoDB.Bson;

namespace Hope.Common.Model
{
    public class ChannelMessageContract
    {
        [NetworkDataMember(Code = (byte)ChannelMessageContractSegment.ActorId)]
        public ObjectId ActorId { get; set; }

        /// <summary>
        /// A byte, so character types range from 0 to 255.
        /// </summary>
        [NetworkDataMember(Code = (byte)ChannelMessageContractSegment.CharacterType)]
        public byte CharacterType { get; set; }

        [NetworkDataMember(Code = (byte)ChannelMessageContractSegment.ActorName)]
        public string ActorName { get; set; }

        [NetworkDataMember(Code = (byte)ChannelMessageContractSegment.Content)]
        public string Content { get; set; }

        [NetworkDataMember(Code = (byte)ChannelMessageContractSegment.LinkStr)]
        public string LinkStr { get; set; }
    }
}
