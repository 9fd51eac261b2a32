/*
 * Contract for one row of a faction member ranking, tagged with FactionMemberRankContractSegment
 * codes and carrying the member's FactionRoleType.
 */
using Hope.Common.Protocol;

namespace Hope.Common.Model
{
    public class FactionMemberRankContract
    {
        /// <summary>
        /// Rank is a byte, so rows past 255 cannot be numbered.
        /// </summary>
        [NetworkDataMember(Code = (byte)FactionMemberRankContractSegment.Rank)]
        public byte Rank { get; set; }

        [NetworkDataMember(Code = (byte)FactionMemberRankContractSegment.PlayerName)]
        public string PlayerName { get; set; }

        [NetworkDataMember(Code = (byte)FactionMemberRankContractSegment.Role)]
        public FactionRoleType Role { get; set; }

        [NetworkDataMember(Code = (byte)FactionMemberRankContractSegment.TotalScore)]
        public long TotalScore { get; set; }
    }
}
