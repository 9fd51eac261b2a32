using Hope.Common.Header;
using Hope.Common.Protocol;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using Newtonsoft.Json;
using System.ComponentModel.DataAnnotations;

namespace Hope.Common.Model
{
    /// <summary>
    /// 系统道具实体
    /// </summary>
    public class SystemPropEntity : PropEntity
    { }

    /// <summary>
    /// 道具实体
    /// </summary>
    public class PropEntity : EntityBase
    {
        /// <summary>
        /// 拥有者
        /// </summary>
        public ObjectId OwnerId { get; set; }
        /// <summary>
        /// 道具Id
        /// </summary>
        public short PropTypeId { get; set; }
        /// <summary>
        /// 数量
        /// </summary>
        public int Amount { get; set; }
        /// <summary>
        /// 市场支持
        /// </summary>
        public bool MarketSupport { get; set; }
        /// <summary>
        /// 交易支持
        /// </summary>
        public bool TradeSupport { get; set; }
        /// <summary>
        /// 绑定
        /// </summary>
        public bool Bind { get; set; }
        /// <summary>
        /// 锁定
        /// </summary>
        public bool Lock { get; set; }
        
        /// <summary>
	    /// HashCode值在传输过程中以抽取验证位进行验证是为了确保道具在传输过程中不会被人修改
	    /// </summary>
	    /// <returns></returns>
	    public int GetHash()
        {
            // The seed 250 and the two XOR steps must match on every side that computes this
            // value, or the same prop will no longer verify. XOR is order-independent, so swapping
            // the next two lines gives the same result.
            int defva = 250;
            // The id is hashed from its ObjectId fields, so every process gets the same value.
            defva = defva ^ Id.GetHashCode();
            // An int's hash code is the int itself, so any change to Amount changes the result.
            // For example, going from 5 to 4 flips the low three bits.
            defva = defva ^ Amount.GetHashCode();
            // The result covers only Id and Amount. Flags such as Bind, Lock or MarketSupport can
            // change without changing it.
            return defva;
        }
        /// <summary>
	    /// 是否虚拟对象
	    /// </summary>
	    public bool IsVirtual { get; set; }
    }
}
