/*
 * Contract for game data that can render itself as a byte-keyed dictionary of objects.
 */
using System.Collections.Generic;
namespace Hope.Client.Common
{
    /// <summary>
    /// 游戏契约
    /// </summary>
    public interface IGameDataContract
    {
        Dictionary<byte, object> ToDictionary();
    }
}
