/*
 * Per-owner currency balances held in one entity, each balance a property tagged with a
 * PlayerCurrencySegment byte code. Most balances are int, topping out at 2,147,483,647, and Silver
 * alone is a long. Every numeric property starts at 0 on a new instance, and nothing here stops a
 * balance from going negative.
 */
using Hope.Common.Protocol;
using MongoDB.Bson;

namespace Hope.Common.Model
{
    public class CurrencyEntity : Header.EntityBase
    {
        [NetworkDataMember(Code = (byte)PlayerCurrencySegment.OwnerId)]
        public ObjectId OwnerId { get; set; }

        /// <summary>
        /// A (byte) cast of an enum constant is checked at compile time, so each segment value must
        /// fit in 0 to 255 or the build fails.
        /// </summary>
        [NetworkDataMember(Code = (byte)PlayerCurrencySegment.Crystal)]
        public int Crystal { get; set; }

        [NetworkDataMember(Code = (byte)PlayerCurrencySegment.Jade)]
        public int Jade { get; set; }

        [NetworkDataMember(Code = (byte)PlayerCurrencySegment.Power)]
        public int Power { get; set; }

        [NetworkDataMember(Code = (byte)PlayerCurrencySegment.Contribution)]
        public int Contribution { get; set; }

        /// <summary>
        /// Silver is long, so it can exceed int's 2,147,483,647 limit; copying it into an int needs
        /// an explicit cast, which drops the high bits in an unchecked context.
        /// </summary>
        [NetworkDataMember(Code = (byte)PlayerCurrencySegment.Silver)]
        public long Silver { get; set; }

        [NetworkDataMember(Code = (byte)PlayerCurrencySegment.FactionBattleScore)]
        public int FactionBattleScore { get; set; }


        [NetworkDataMember(Code = (byte)PlayerCurrencySegment.Wood)]
        public int Wood { get; set; }

        [NetworkDataMember(Code = (byte)PlayerCurrencySegment.Iron)]
        public int Iron { get; set; }

        [NetworkDataMember(Code = (byte)PlayerCurrencySegment.Mine)]
        public int Mine { get; set; }

        [NetworkDataMember(Code = (byte)PlayerCurrencySegment.Grain)]
        public int Grain { get; set; }

        [NetworkDataMember(Code = (byte)PlayerCurrencySegment.Soldier)]
        public int Soldier { get; set; }

        [NetworkDataMember(Code = (byte)PlayerCurrencySegment.BindCrystal)]
        public int BindCrystal { get; set; }

        [NetworkDataMember(Code = (byte)PlayerCurrencySegment.WishCrystal)]
        public int WishCrystal { get; set; }

        [NetworkDataMember(Code = (byte)PlayerCurrencySegment.Balance)]
        public int Balance { get; set; }

        [NetworkDataMember(Code = (byte)PlayerCurrencySegment.xljj)]
        public int xljj { get; set; }

        [NetworkDataMember(Code = (byte)PlayerCurrencySegment.ryxz)]
        public int ryxz { get; set; }

        /// <summary>
        /// RealCrystal is a separate int from Crystal, BindCrystal and WishCrystal.
        /// </summary>
        [NetworkDataMember(Code = (byte)PlayerCurrencySegment.RealCrystal)]
        public int RealCrystal { get; set; }
    }
}
