/*
 * Contract for one level-up award row: the level, a crystal amount and a TotalPayItemStatus, each
 * tagged with a LevelUpAwardItemContractSegment code.
 */
using Hope.Common.Meta.Model;
using Hope.Common.Protocol;

namespace Hope.Common.Model
{
    public class LevelUpAwardItemContract
    {
        [NetworkDataMember(Code = (byte)LevelUpAwardItemContractSegment.Level)]
        public int Level { get; set; }

        [NetworkDataMember(Code = (byte)LevelUpAwardItemContractSegment.Crystal)]
        public int Crystal { get; set; }

        [NetworkDataMember(Code = (byte)LevelUpAwardItemContractSegment.Status)]
        public TotalPayItemStatus Status { get; set; }
    }
}
