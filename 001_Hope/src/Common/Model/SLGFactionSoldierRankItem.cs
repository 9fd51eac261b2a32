/*
 * One row of a faction soldier ranking sent over the network: rank, player name, faction name and
 * a long amount.
 */
using Hope.Common.Protocol;
using MongoDB.Bson;

namespace Hope.Common.Model
{
    public class SLGFactionSoldierRankItem
    {
        /// <summary>
        /// A plain field without a member code, unlike the four properties.
        /// </summary>
        public ObjectId Id;

        [NetworkDataMember(Code = 1)]
        public byte Rank { get; set; }

        [NetworkDataMember(Code = 2)]
        public string PlayerName { get; set; }

        [NetworkDataMember(Code = 3)]
        public string FactionName { get; set; }

        [NetworkDataMember(Code = 4)]
        public long Amount { get; set; }
    }
}
