/*
 * Stores one battle video record: both players' ids and names, the video type, the winning camp,
 * the round count, the video as a byte array and its creation time.
 */
using Hope.Common.Header;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using System;

namespace Hope.Common.Model
{
    public class BattleVideoEntity : EntityBase
    {
        public int RedPlayerId;
        public int BluePlayerId;
        public string RedPlayerName;
        public string BluePlayerName;
        public BattleVideoType VideoType;
        public BattleCamp WinCamp;
        public short Round;
        public byte[] Videos;
        [BsonDateTimeOptions(Kind = DateTimeKind.Local)]
        public DateTime CreatedAt;
    }
}
