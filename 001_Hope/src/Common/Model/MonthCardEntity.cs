/*
 * Entity with plain properties and no NetworkDataMember codes, whose three DateTime values all
 * default to the moment of construction.
 */
using Hope.Common.Protocol;
using Hope.Common.Header;
using MongoDB.Bson;
using System;


namespace Hope.Common.Model
{
    public class MonthCardEntity : EntityBase
    {
        public int PlayerId { get; set; }
        public string PlayerName { get; set; }
        public byte Stage { get; set; }   
        public int Score { get; set; }
        public DateTime ExpireAt { get; set; } = DateTime.Now;
        /// <summary>
        /// NewVersionAmount is a public field, not a property, so reflection over properties alone
        /// skips it.
        /// </summary>
        public int NewVersionAmount;

        public ObjectId RefId { get; set; }
        public int RefPlayerId { get; set; }
        public string RefPlayerName { get; set; }


        public DateTime CreatedAt { get; set; } = DateTime.Now;
        public DateTime UpdatedAt { get; set; } = DateTime.Now;
    }
}
