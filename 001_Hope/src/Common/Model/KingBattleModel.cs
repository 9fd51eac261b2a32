/*
 * Declares KingBattleModel, a class with no members at all.
 */
using Hope.Common.Code;
using Hope.Common.Protocol;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;

namespace Hope.Common.Model
{
    public class KingBattleModel
    {
    }
}
