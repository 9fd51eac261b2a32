/*
 * Contract for one march in a king battle: its id, the owner's id, name and faction name, a group
 * flag, an animal count, a Second value, a status and total power, each tagged with a
 * KingBattleMarchSegment code.
 */
using Hope.Common.Protocol;
using MongoDB.Bson;

namespace Hope.Common.Model
{
    public class KingBattleMarchContract
    {
        [NetworkDataMember(Code = (byte)KingBattleMarchSegment.Id)]
        public ObjectId Id { get; set; }

        [NetworkDataMember(Code = (byte)KingBattleMarchSegment.OwnerId)]
        public ObjectId OwnerId { get; set; }

        [NetworkDataMember(Code = (byte)KingBattleMarchSegment.OwnerName)]
        public string OwnerName { get; set; }

        [NetworkDataMember(Code = (byte)KingBattleMarchSegment.FactionName)]
        public string FactionName { get; set; }

        /// <summary>
        /// IsGroup is false on a new instance.
        /// </summary>
        [NetworkDataMember(Code = (byte)KingBattleMarchSegment.IsGroup)]
        public bool IsGroup { get; set; }

        [NetworkDataMember(Code = (byte)KingBattleMarchSegment.AnimalAmount)]
        public int AnimalAmount { get; set; }

        /// <summary>
        /// Second is a plain int, and no unit or reference point is fixed in this class.
        /// </summary>
        [NetworkDataMember(Code = (byte)KingBattleMarchSegment.Second)]
        public int Second { get; set; }

        /// <summary>
        /// Status uses the same KingBattleStatus enum as KingBattleAnimalContract.
        /// </summary>
        [NetworkDataMember(Code = (byte)KingBattleMarchSegment.Status)]
        public KingBattleStatus Status { get; set; }

        [NetworkDataMember(Code = (byte)KingBattleMarchSegment.TotalPower)]
        public int TotalPower { get; set; }
    }
}
