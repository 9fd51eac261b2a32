/*
 * Byte title codes in two blocks, 1 to 15 and 100 to 104; no member is 0, so a default value names
 * no title.
 */
namespace Hope.Common.Code
{
    public enum TitleTypeCode : byte
    {
        江湖小虾 = 1,
        崭露头角 = 2,
        润物无声 = 3,
        德才兼备 = 4,
        桃李天下 = 5,
        一代名师 = 6,
        主公 = 7,
        大将军 = 8,
        骠骑将军 = 9,
        车骑将军 = 10,
        校尉 = 11,
        夫妻 = 12,
        帮派 = 13,
        成为师傅 = 14,
        成为徒弟 = 15,
        官职 = 100,
        文职 = 101,
        排位赛 = 102,
        巅峰赛 = 103,
        天梯赛 = 104,
    }
}
