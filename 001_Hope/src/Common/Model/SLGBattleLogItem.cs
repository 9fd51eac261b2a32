/*
 * Stored battle log record for one participant, keeping its position as LandVectorClass. Info()
 * turns it into the network-side SLGBattleLogItemInfo.
 */
using MongoDB.Bson;

namespace Hope.Common.Model
{
    public class SLGBattleLogItem
    {
        public ObjectId OwnerId { get; set; }

        public string OwnerName { get; set; }

        /// <summary>
        /// Must be non-null before Info() runs, since Info() calls a method on it.
        /// </summary>
        public LandVectorClass LandVector { get; set; }

        public ObjectId FactionId { get; set; }

        public string FactionShortName { get; set; }

        public short PlayerAmount { get; set; }

        public short AnimalAmount { get; set; }

        public int LosePowerAmount { get; set; }

        public int SoldierTotalAmount { get; set; }

        public int SoldierEliminateAmount { get; set; }

        public int SoldierLoseAmount { get; set; }

        public int SoldierHurtAmount { get; set; }

        public int SoldierAliveAmount { get; set; }

        public int GetGrain { get; set; }

        public int GetWood { get; set; }

        /// <summary>
        /// Builds a new object on each call; fourteen values are copied unchanged and only the
        /// position is converted.
        /// </summary>
        public SLGBattleLogItemInfo Info()
        {
            var item = new SLGBattleLogItemInfo();
            item.OwnerId = OwnerId;
            item.OwnerName = OwnerName;
            // Converting to the LandVector struct recomputes Region from X and Y and sets InUse to
            // false.
            item.LandVector = this.LandVector.LandVector();
            item.FactionId = FactionId;
            item.FactionShortName = FactionShortName;
            item.PlayerAmount = PlayerAmount;
            item.AnimalAmount = AnimalAmount;
            item.LosePowerAmount = LosePowerAmount;
            item.SoldierTotalAmount = SoldierTotalAmount;
            item.SoldierEliminateAmount = SoldierEliminateAmount;
            item.SoldierLoseAmount = SoldierLoseAmount;
            item.SoldierHurtAmount = SoldierHurtAmount;
            item.SoldierAliveAmount = SoldierAliveAmount;
            item.GetGrain = GetGrain;
            item.GetWood = GetWood;
            return item;
        }
    }
}
