/*
 * Carries one achievement's progress state to the network. Each property is tagged with a distinct
 * NetworkDataMember code from 1 to 7, which identifies that field in the protocol.
 */
using Hope.Common.Protocol;




namespace Hope.Common.Meta.Model
{
    public class AchievementItemContract
    {
        [NetworkDataMember(Code = 1)]
        public int Id { get; set; }

        [NetworkDataMember(Code = 2)]
        public byte Type { get; set; }

        [NetworkDataMember(Code = 3)]
        public string Desc { get; set; }

        [NetworkDataMember(Code = 4)]
        public int MyAmount { get; set; }

        [NetworkDataMember(Code = 5)]
        public int TargetAmount { get; set; }

        [NetworkDataMember(Code = 6)]
        public bool IsReceived { get; set; }

        [NetworkDataMember(Code = 7)]
        public bool IsReached { get; set; }


    }
}
