/*
 * Stored title tied to OwnerId, with type id, title, content and an active flag, all carrying
 * member codes.
 */
using Hope.Common.Header;
using Hope.Common.Protocol;
using MongoDB.Bson;

namespace Hope.Common.Model
{
    public class TitleEntity : EntityBase
    {
        [NetworkDataMember(Code = 1)]
        public ObjectId OwnerId { get; set; }

        /// <summary>
        /// TypeId uses code 5 although it is declared second.
        /// </summary>
        [NetworkDataMember(Code = 5)]
        public int TypeId { get; set; }

        [NetworkDataMember(Code = 2)]
        public string Title { get; set; }

        [NetworkDataMember(Code = 3)]
        public string Content { get; set; }

        [NetworkDataMember(Code = 4)]
        public bool Active { get; set; }
    }
}
