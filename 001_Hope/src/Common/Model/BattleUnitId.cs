/*
 * Identifies one battle slot by camp, row and order, and converts it to and from a single byte
 * through CustomProtocol. Equality compares the three fields directly. Static properties give
 * twenty named slots, two camps by two rows by five orders, and each one is built anew on every
 * access.
 */
using Hope.Common.Protocol;
using System;
using System.Linq;

namespace Hope.Common.Model
{
    [Serializable]
    public struct BattleUnitId
    {
        #region Unit ID

        /// <summary>
        /// The fields are declared as Camp, Order, Row, while the constructor, ToString and the
        /// byte packing all take them as camp, row, order.
        /// </summary>
        public BattleCamp Camp;
        public BattleUnitOrder Order;
        public BattleRow Row;

        /// <summary>
        /// Uses the enum member names, so R_F_1 prints as 红方_前排_Order1.
        /// </summary>
        public override string ToString()
        {
            return string.Format("{0}_{1}_{2}", Camp, Row, Order);
        }

        /// <summary>
        /// Packs the id as Camp*100 + Row*10 + Order via CustomProtocol.SerializeBattleUnitId and
        /// returns the one byte produced.
        /// </summary>
        public byte ToByte()
        {
            return CustomProtocol.SerializeBattleUnitId(this)[0];
        }

        /// <summary>
        /// Decodes with the fixed thresholds in CustomProtocol.DeserializeBattleUnitId, so the byte
        /// must follow ToByte's packing to come back as the same id.
        /// </summary>
        public static BattleUnitId FromByte(byte d)
        {
            return (BattleUnitId)CustomProtocol.DeserializeBattleUnitId(new byte[] { d });
        }

        /// <summary>
        /// Checks only that Camp is a defined BattleCamp member; Row and Order are not examined.
        /// </summary>
        public bool IsValid()
        {
            var flag = Enum.IsDefined(typeof(BattleCamp), Camp);
            return flag;
        }

        public BattleUnitId(BattleCamp camp, BattleRow row, BattleUnitOrder order)
        {
            Camp = camp;
            Order = order;
            Row = row;
        }

        /// <summary>
        /// Compares field by field. != is written as the exact negation of ==, so the two operators
        /// always agree.
        /// </summary>
        public static bool operator ==(BattleUnitId c1, BattleUnitId c2)
        {
            return c1.Camp == c2.Camp && c1.Row == c2.Row && c1.Order == c2.Order;
        }

        public static bool operator !=(BattleUnitId c1, BattleUnitId c2)
        {
            return (c1.Camp != c2.Camp || c1.Row != c2.Row || c1.Order != c2.Order);
        }

        /// <summary>
        /// Nil casts zero into all three fields.
        /// </summary>
        public static BattleUnitId Nil => new BattleUnitId(0, 0, 0);

        /// <summary>
        /// Each named id builds a new struct from its three enum members; B_B_3, for example, is
        /// built from 蓝方, 后排 and Order3.
        /// </summary>
        public static BattleUnitId R_F_1 => new BattleUnitId(BattleCamp.红方, BattleRow.前排, BattleUnitOrder.Order1);
        public static BattleUnitId R_F_2 => new BattleUnitId(BattleCamp.红方, BattleRow.前排, BattleUnitOrder.Order2);
        public static BattleUnitId R_F_3 => new BattleUnitId(BattleCamp.红方, BattleRow.前排, BattleUnitOrder.Order3);
        public static BattleUnitId R_F_4 => new BattleUnitId(BattleCamp.红方, BattleRow.前排, BattleUnitOrder.Order4);
        public static BattleUnitId R_F_5 => new BattleUnitId(BattleCamp.红方, BattleRow.前排, BattleUnitOrder.Order5);

        public static BattleUnitId R_B_1 => new BattleUnitId(BattleCamp.红方, BattleRow.后排, BattleUnitOrder.Order1);
        public static BattleUnitId R_B_2 => new BattleUnitId(BattleCamp.红方, BattleRow.后排, BattleUnitOrder.Order2);
        public static BattleUnitId R_B_3 => new BattleUnitId(BattleCamp.红方, BattleRow.后排, BattleUnitOrder.Order3);
        public static BattleUnitId R_B_4 => new BattleUnitId(BattleCamp.红方, BattleRow.后排, BattleUnitOrder.Order4);
        public static BattleUnitId R_B_5 => new BattleUnitId(BattleCamp.红方, BattleRow.后排, BattleUnitOrder.Order5);

        public static BattleUnitId B_F_1 => new BattleUnitId(BattleCamp.蓝方, BattleRow.前排, BattleUnitOrder.Order1);
        public static BattleUnitId B_F_2 => new BattleUnitId(BattleCamp.蓝方, BattleRow.前排, BattleUnitOrder.Order2);
        public static BattleUnitId B_F_3 => new BattleUnitId(BattleCamp.蓝方, BattleRow.前排, BattleUnitOrder.Order3);
        public static BattleUnitId B_F_4 => new BattleUnitId(BattleCamp.蓝方, BattleRow.前排, BattleUnitOrder.Order4);
        public static BattleUnitId B_F_5 => new BattleUnitId(BattleCamp.蓝方, BattleRow.前排, BattleUnitOrder.Order5);

        public static BattleUnitId B_B_1 => new BattleUnitId(BattleCamp.蓝方, BattleRow.后排, BattleUnitOrder.Order1);
        public static BattleUnitId B_B_2 => new BattleUnitId(BattleCamp.蓝方, BattleRow.后排, BattleUnitOrder.Order2);
        public static BattleUnitId B_B_3 => new BattleUnitId(BattleCamp.蓝方, BattleRow.后排, BattleUnitOrder.Order3);
        public static BattleUnitId B_B_4 => new BattleUnitId(BattleCamp.蓝方, BattleRow.后排, BattleUnitOrder.Order4);
        public static BattleUnitId B_B_5 => new BattleUnitId(BattleCamp.蓝方, BattleRow.后排, BattleUnitOrder.Order5);

        #endregion
    }
}
