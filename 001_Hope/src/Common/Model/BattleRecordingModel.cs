/*
 * Holds a battle recording's unit list, video frames, round count and battle id in private
 * properties. They are reached only through get/set method pairs.
 */
using Hope.Common.Code;
using Hope.Common.Protocol;
using System;
using System.Collections.Generic;

namespace Hope.Common.Model
{
    public class BattleRecordingModel
    {

        /// <summary>
        /// Both lists start empty. setVideo and setBattleUnits store the caller's list reference
        /// itself, so later changes to that list show up here.
        /// </summary>
        private List<Dictionary<byte, object>> Video { get; set; } = new List<Dictionary<byte, object>>();
        private List<Dictionary<byte, object>> BattleUnits { get; set; } = new List<Dictionary<byte, object>>();

        public List<Dictionary<byte, object>> getBattleUnits() {
            return BattleUnits;
        }
        public void setBattleUnits(List<Dictionary<byte, object>> b) {
            BattleUnits = b;
        }

        public List<Dictionary<byte, object>> getVideo()
        {
            return Video;
        }
        public void setVideo(List<Dictionary<byte, object>> v)
        {
            Video = v;
        }

        private short Round { get; set; }

        public void setRound(Int16 round) {
            Round = round;
        }
        /// <summary>
        /// getRoud is the only reader of Round, which setRound writes.
        /// </summary>
        public Int16 getRoud() { return Round; }

        private string BattleId { get; set; }
        public void setBattleId(string id) {
            BattleId = id;
        }
        public string getBattleId() {
            return BattleId;
        }



    }
}
