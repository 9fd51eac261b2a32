/*
 * Holds a battle's live status: its id, whether it is alive, the current round, a byte timer and
 * the round stage.
 */
using Hope.Common.Code;
using Hope.Common.Header;
using Hope.Common.Protocol;
using MongoDB.Bson;

namespace Hope.Common.Model
{
    public class BattleState
    {
        public string Id { get; set; }

        public bool IsAlive { get; set; }

        public short Round { get; set; }

        public byte Timer { get; set; }

        public RoundStageTypeCode RoundStage { get; set; }
    }
}
