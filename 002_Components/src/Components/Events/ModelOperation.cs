/*
 * Reads two strings, a PlayerEntity and a list of PlayerEntity from fields 1 to 4, and logs them
 * when invoked.
 */
using Hope.Common.Model;
using System.Collections.Generic;
using Hope.Common.Protocol;

namespace Components.Events
{
    public class ModelOperation : EventComponent
    {
        #region KeepDeserialization
        [NetworkDataMemberAttribute(Code = 1)]
        public string MyAtt1 { get; set; }

        [NetworkDataMemberAttribute(Code = 2)]
        public string MyAtt2 { get; set; }

        [NetworkDataMemberAttribute(Code = 3)]
        public PlayerEntity MyAtt3 { get; set; }

        [NetworkDataMemberAttribute(Code = 4)]
        public List<PlayerEntity> MyAtt4 { get; set; }

        #endregion
        public override void Invoke()
        {
            GameLog.Info($"my event invoked,att1={MyAtt1},att2={MyAtt2}, myatt3={MyAtt3.Name}");
            // When EventFactory builds this event, MyAtt4 is at least an empty list, because the
            // factory creates one for a null list property before calling ConvertList.
            foreach (var pes in MyAtt4)
            {
                GameLog.Info(pes.Name);
            }
        }
    }
}
