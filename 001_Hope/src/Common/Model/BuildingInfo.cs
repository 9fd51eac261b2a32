/*
 * Network-serialised snapshot of one building: its working status, id, level and total upgrade
 * seconds, tagged with member codes 1, 2, 3 and 5.
 */
using Hope.Common.Code;
using Hope.Common.Protocol;

namespace Hope.Common.Model
{
    public class BuildingInfo
    {
        [NetworkDataMember(Code = 1)]
        public SLGWorkingStatus WorkingStatus { get; set; }


        [NetworkDataMember(Code = 2)]
        public byte BuildingId { get; set; }

        [NetworkDataMember(Code = 3)]
        public byte Level { get; set; }

        [NetworkDataMember(Code = 5)]
        public int UpgradeTotalSecond { get; set; }
    }
}
