/*
 * Contract for one row of a faction battle ranking, tagged with FactionBattleRankContractSegment
 * codes.
 */
using Hope.Common.Protocol;

namespace Hope.Common.Model
{
    public class FactionBattleRankContract
    {
        /// <summary>
        /// Rank and MemberAmount are bytes, so values above 255 cannot be held; an unchecked cast
        /// of 256 yields 0.
        /// </summary>
        [NetworkDataMember(Code = (byte)FactionBattleRankContractSegment.Rank)]
        public byte Rank { get; set; }

        [NetworkDataMember(Code = (byte)FactionBattleRankContractSegment.FactionName)]
        public string FactionName { get; set; }

        [NetworkDataMember(Code = (byte)FactionBattleRankContractSegment.MemberAmount)]
        public byte MemberAmount { get; set; }

        [NetworkDataMember(Code = (byte)FactionBattleRankContractSegment.TotalScore)]
        public long TotalScore { get; set; }
    }
}
