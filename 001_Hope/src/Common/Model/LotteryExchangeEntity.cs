/*
 * Declares per-owner entities for lottery exchange progress and daily check-in. Their network
 * codes are 1–3 and 1–4 respectively.
 */
using Hope.Common.Header;
using Hope.Common.Protocol;
using MongoDB.Bson;
using System.Collections.Generic;

namespace Hope.Common.Model
{
    public class LotteryExchangeEntity : EntityBase
    {
        [NetworkDataMember(Code = 1)]
        public ObjectId OwnerId { get; set; }

        [NetworkDataMember(Code = 2)]
        public int ExchangeScore { get; set; }


        /// <summary>
        /// Maps an int key to an int count, and starts empty rather than null.
        /// </summary>
        [NetworkDataMember(Code = 3)]
         public Dictionary<int, int> ExchangeCount { get; set; }=new Dictionary<int,int>();
    }

    public class DailyCheckinEntity : EntityBase
    {
        [NetworkDataMember(Code = 1)]
        public ObjectId OwnerId { get; set; }

        /// <summary>
        /// Holds check-in entries as bytes and starts empty. Milestone1 and Milestone2 are separate
        /// flags alongside it.
        /// </summary>
        [NetworkDataMember(Code = 2)]
        public List<byte> CheckinList { get; set; } = new List<byte>();

        [NetworkDataMember(Code = 3)]
        public bool Milestone1 { get; set; }

        [NetworkDataMember(Code = 4)]
        public bool Milestone2 { get; set; }
    }
}
