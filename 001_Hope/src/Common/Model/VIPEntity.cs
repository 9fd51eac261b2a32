/*
 * Stored VIP record: level, several payment and currency totals, and creation and update times.
 */
using System;
using Hope.Common.Header;
using Hope.Common.Protocol;

namespace Hope.Common.Model
{
    public class VIPEntity : EntityBase
    {
        [NetworkDataMember(Code = 1)]
        public byte Level { get; set; }

        [NetworkDataMember(Code = 2)]
        public int PayRMB { get; set; }

        [NetworkDataMember(Code = 3)]
        public int PayYB { get; set; }

        [NetworkDataMember(Code = 4)]
        public int DonateYB { get; set; }

        [NetworkDataMember(Code = 5)]
        public int ReturnYB { get; set; }

        [NetworkDataMember(Code = 6)]
        public DateTime CreatedAt { get; set; }

        /// <summary>
        /// UpdatedAt starts at the local time of construction, while CreatedAt stays
        /// DateTime.MinValue until it is assigned.
        /// </summary>
        [NetworkDataMember(Code = 7)]
        public DateTime UpdatedAt { get; set; } = DateTime.Now;

    }
}
