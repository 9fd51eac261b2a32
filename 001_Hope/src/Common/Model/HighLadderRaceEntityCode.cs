/*
 * Byte-backed enum naming twelve ladder-race fields with consecutive values 0x00 to 0x0B. Member
 * casing is mixed, so names must be matched exactly.
 */
namespace Hope.Common.Model
{
    public enum HighLadderRaceEntityCode : byte
    {
        rank = 0x00,

        actorId = 0x01,

        actorName = 0x02,

        sectionName = 0x03,

        sectionId = 0x04,

        serverName = 0x05,

        serverId = 0x06,

        score = 0x07,

        region = 0x08,

        createTime = 0x09,

        updateTime = 0x0A,

        Animals = 0x0B,
    }
}
