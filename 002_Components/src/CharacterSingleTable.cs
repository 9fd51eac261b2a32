/*
 * Holds the logged-in player as one PlayerEntity that Update fills in place from a byte-keyed
 * dictionary. List, Add and Delete do nothing and return null or false.
 */
using Hope.Common.Code;
using Hope.Common.Model;
using Hope.Common.Protocol;
using System.Collections;
using System.Collections.Generic;
/// <summary>
///  登录用户对象
/// </summary>
public class CharacterSingleTable : DBManager.ITable
{
    /// <summary>
    /// The readonly instance is never replaced, so DBManager.Player keeps pointing at the current
    /// data.
    /// </summary>
    public readonly PlayerEntity Item = new PlayerEntity();

    public object Add(object userData)
    {
        return null;
    }

    public bool Delete(object Id)
    {
        return false;
    }

    public IList List(object userData)
    {
        return null;
    }

    public object Update(object userData)
    {
        NetworkDataContract<PlayerEntity>.Deserialize((Dictionary<byte, object>)userData, Item);
        return Item;
    }
}
