/*
 * Converts typed game data lists into lists of byte-keyed dictionaries.
 */
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;

namespace Hope.Client.Common
{
    public static class GameDataExtention
    {
        /// <summary>
        /// Each element must implement IGameDataContract or the cast throws InvalidCastException.
        /// An empty input gives an empty list, and element order is kept.
        /// </summary>
        public static List<Dictionary<byte, object>> ToDicList<T>(this List<T> gameDataContracts)
        {
            var list = new List<Dictionary<byte, object>>();
            foreach (T gameDataContract in gameDataContracts)
            {
                IGameDataContract dataContract = (IGameDataContract)gameDataContract;
                list.Add(dataContract.ToDictionary());
            }
            return list;
        }

    }
}
