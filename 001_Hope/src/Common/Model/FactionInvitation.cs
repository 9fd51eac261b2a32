using Hope.Common.Protocol;
using MongoDB.Bson;

namespace Hope.Common.Model
{
    /// <summary>
    /// Borrows the candidate wire codes and sends CreatedAt as a string rather than a DateTime.
    /// </summary>
    public class FactionInvitation : Header.EntityBase
    {
        [NetworkDataMember(Code = (byte)FactionCandidateSegment.OwnerId)]
        public ObjectId OwnerId { get; set; }

        [NetworkDataMember(Code = (byte)FactionCandidateSegment.FactionId)]
        public ObjectId FactionId { get; set; }

        [NetworkDataMember(Code = (byte)FactionCandidateSegment.CreatedAt)]
        public string CreatedAt { get; set; }
    }
}
