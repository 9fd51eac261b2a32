/*
 * NPC dialogue codes: bye, accept and receive are 1 to 3, and slotN is N plus 3, so slot10 is 13.
 */
namespace Hope.Client.Common
{
    /// <summary>
    /// Npc会话编码
    /// </summary>
   public enum NpcActionCode
    {
        bye = 1,
        accept = 2,
        receive = 3,
        slot1 = 4,
        slot2 = 5,
        slot3 = 6,
        slot4 = 7,
        slot5 = 8,
        slot6 = 9,
        slot7 = 10,
        slot8 = 11,
        slot9 = 12,
        slot10 = 13,
    }
}
