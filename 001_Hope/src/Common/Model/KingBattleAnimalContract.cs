/*
 * Contract for one animal in a king battle, tagged with KingBattleAnimalSegment codes and carrying
 * its own ObjectId, type, name, star, power, quality and KingBattleStatus.
 */
using Hope.Common.Protocol;
using MongoDB.Bson;

namespace Hope.Common.Model
{
    public class KingBattleAnimalContract
    {
        [NetworkDataMember(Code = (byte)KingBattleAnimalSegment.Id)]
        public ObjectId Id { get; set; }

        [NetworkDataMember(Code = (byte)KingBattleAnimalSegment.AnimalType)]
        public short AnimalType { get; set; }

        [NetworkDataMember(Code = (byte)KingBattleAnimalSegment.Name)]
        public string Name { get; set; }

        /// <summary>
        /// Star and Quality are bytes from 0 to 255, while AnimalType is a short.
        /// </summary>
        [NetworkDataMember(Code = (byte)KingBattleAnimalSegment.Star)]
        public byte Star { get; set; }

        /// <summary>
        /// Power is an int, as is KingBattleMarchContract.TotalPower.
        /// </summary>
        [NetworkDataMember(Code = (byte)KingBattleAnimalSegment.Power)]
        public int Power { get; set; }

        [NetworkDataMember(Code = (byte)KingBattleAnimalSegment.Quality)]
        public byte Quality { get; set; }

        [NetworkDataMember(Code = (byte)KingBattleAnimalSegment.Status)]
        public KingBattleStatus Status { get; set; }
    }
}
