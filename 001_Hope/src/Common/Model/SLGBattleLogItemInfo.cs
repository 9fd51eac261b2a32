/*
 * Network-serialised form of a battle log participant, filled by SLGBattleLogItem.Info(); member
 * codes 1 to 15 follow the same property order as that class.
 */
using Hope.Common.Protocol;
using MongoDB.Bson;

namespace Hope.Common.Model
{
    public class SLGBattleLogItemInfo
    {
        [NetworkDataMember(Code = 1)]
        public ObjectId OwnerId { get; set; }

        [NetworkDataMember(Code = 2)]
        public string OwnerName { get; set; }

        /// <summary>
        /// Unlike the stored record, the position here is a LandVector struct, so it also carries
        /// Region and InUse and can never be null.
        /// </summary>
        [NetworkDataMember(Code = 3)]
        public LandVector LandVector { get; set; }

        [NetworkDataMember(Code = 4)]
        public ObjectId FactionId { get; set; }

        [NetworkDataMember(Code = 5)]
        public string FactionShortName { get; set; }

        [NetworkDataMember(Code = 6)]
        public short PlayerAmount { get; set; }

        [NetworkDataMember(Code = 7)]
        public short AnimalAmount { get; set; }

        [NetworkDataMember(Code = 8)]
        public int LosePowerAmount { get; set; }

        [NetworkDataMember(Code = 9)]
        public int SoldierTotalAmount { get; set; }

        [NetworkDataMember(Code = 10)]
        public int SoldierEliminateAmount { get; set; }

        [NetworkDataMember(Code = 11)]
        public int SoldierLoseAmount { get; set; }

        [NetworkDataMember(Code = 12)]
        public int SoldierHurtAmount { get; set; }

        [NetworkDataMember(Code = 13)]
        public int SoldierAliveAmount { get; set; }

        [NetworkDataMember(Code = 14)]
        public int GetGrain { get; set; }

        [NetworkDataMember(Code = 15)]
        public int GetWood { get; set; }
    }
}
