/*
 * Contract for one entry of a high ladder battle log, tagged with HighLadderBattleLogSegment
 * codes: battle id, time, server and player names, section, result, level and stage.
 */
using Hope.Common.Protocol;
using MongoDB.Bson;
using System;

namespace Hope.Common.Model
{
    public class HighLadderBattleLogContract
    {
        [NetworkDataMember(Code = (byte)HighLadderBattleLogSegment.BattleId)]
        public ObjectId BattleId { get; set; }

        /// <summary>
        /// A plain DateTime with no BsonDateTimeOptions, like the other contracts, none of which
        /// carry BSON attributes.
        /// </summary>
        [NetworkDataMember(Code = (byte)HighLadderBattleLogSegment.CreatedAt)]
        public DateTime CreatedAt { get; set; }

        [NetworkDataMember(Code = (byte)HighLadderBattleLogSegment.ServerName)]
        public string ServerName { get; set; }

        [NetworkDataMember(Code = (byte)HighLadderBattleLogSegment.PlayerName)]
        public string PlayerName { get; set; }

        [NetworkDataMember(Code = (byte)HighLadderBattleLogSegment.Section)]
        public SectionEnum Section { get; set; }

        /// <summary>
        /// IsWin defaults to false, so an entry that is never set reads as a loss.
        /// </summary>
        [NetworkDataMember(Code = (byte)HighLadderBattleLogSegment.IsWin)]
        public bool IsWin { get; set; }

        [NetworkDataMember(Code = (byte)HighLadderBattleLogSegment.Level)]
        public int Level { get; set; }

        [NetworkDataMember(Code = (byte)HighLadderBattleLogSegment.Stage)]
        public int Stage { get; set; }
    }
}
