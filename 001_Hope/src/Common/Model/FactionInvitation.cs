/*
 * Entity linking an owner id to a faction id, tagged with FactionCandidateCode codes; its
 * CreatedAt is a string, whereas FactionCandidate holds a DateTime under the same code.
 */
using Hope.Common.Protocol;
using MongoDB.Bson;

namespace Hope.Common.Model
{
    public class FactionInvitation : Header.EntityBase
    {
        [NetworkDataMember(Code = (byte)FactionCandidateCode.OwnerId)]
        public ObjectId OwnerId { get; set; }

        [NetworkDataMember(Code = (byte)FactionCandidateCode.FactionId)]
        public ObjectId FactionId { get; set; }

        [NetworkDataMember(Code = (byte)FactionCandidateCode.CreatedAt)]
        public string CreatedAt { get; set; }
    }
}
