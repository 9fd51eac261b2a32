/*
 * Extends the formation header with owner and target names, their faction short names, the owner's
 * map position and a total soldier count.
 */
using Hope.Common.Protocol;

namespace Hope.Common.Model
{
    /// <summary>
    /// The added members use codes 20 to 25, which do not overlap the codes 1 to 7 used by
    /// FormationHeaderInfo.
    /// </summary>
    public class FormationFullInfo : FormationHeaderInfo
    {
        [NetworkDataMember(Code = 20)]
        public string OwnerName { get; set; }

        [NetworkDataMember(Code = 21)]
        public string OwnerFactionShortName { get; set; }

        [NetworkDataMember(Code = 22)]
        public string TargetName { get; set; }

        [NetworkDataMember(Code = 23)]
        public string TargetFactionShortName { get; set; }

        [NetworkDataMember(Code = 24)]
        public LandVector OwnerVector { get; set; }

        [NetworkDataMember(Code = 25)]
        public int TotalSoldierAmount { get; set; }
    }
}
