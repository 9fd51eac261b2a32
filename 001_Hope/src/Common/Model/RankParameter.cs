/*
 * Byte-backed enum naming eleven rank columns with consecutive values 0 through 10, with Rank at
 * zero.
 */
namespace Hope.Common.Model
{
    public enum RankParameter : byte
    {
        Rank = 0,

        Level = 1,

        FactionName = 2,

        Country = 3,

        PlayerName = 4,

        TotalCost = 5,

        Power = 6,

        AnimalName = 7,

        CharacterType = 8,

        TotalAmount = 9,

        Lord = 10,
    }
}
