/*
 * Drives the display of one equipment slot, switching between the base equipment row and two
 * optional upgrade rows. The constructor fixes the slot part and marks it not ready. SetMeta
 * stores the base EquipmentObject, looks up the SB and XQ rows by prop type id, and shows the base
 * form. 显示装备 later swaps Level, Name and Sprite to the base, 神兵 or 仙器 row and sets Ready to say
 * whether that form exists. SetBaseMeta fills only the base values and leaves the upgrade rows and
 * Ready untouched.
 */
using System.Linq;
using Hope.Common;
using Hope.Common.Code;
using Hope.Common.Meta;
using Hope.Common.Meta.Model;
using Hope.Common.Model;
using Peppermint.DataBinding;

namespace Assets.Scripts.视图
{
    /// <summary>
    /// 装备项视图模型
    /// </summary>
    public class EquipmentItemViewModel : BindableObject
    {
        /// <summary>
        /// 装备部位
        /// </summary>
        public EquipmentPartTypeCode Part;
        /// <summary>
        /// 更新后的装备信息
        /// </summary>
        public EquipmentObject Meta;
        /// <summary>
        /// Null when SetMeta found no SBObject for the given prop type id; read by 显示装备 in the 神兵
        /// case.
        /// </summary>
        public SBObject sbMeta;
        /// <summary>
        /// Same as sbMeta, but for XQObject rows and the 仙器 case.
        /// </summary>
        public XQObject xqMeta;

        #region 属性定义
        private bool _ready;
        /// <summary>
        /// Basemeta是否准备好
        /// <para>当为false的时候,没有办法.Equ什么的</para>
        /// </summary>
        public bool Ready
        {
            get { return _ready; }
            set { SetProperty(ref _ready, value); }
        }

        private int _id;
        public int Id
        {
            get { return _id; }
            set { SetProperty(ref _id, value); }
        }

        private int _level;
        public int Level
        {
            get { return _level; }
            set { SetProperty(ref _level, value); }
        }

        private byte _sblevel;
        public byte SBLevel
        {
            get { return _sblevel; }
            set { SetProperty(ref _sblevel, value); }
        }

        private byte _xqlevel;
        public byte XQLevel
        {
            get { return _xqlevel; }
            set { SetProperty(ref _xqlevel, value); }
        }

        private bool _hasSB;
        public bool HasSB
        {
            get { return _hasSB; }
            set { SetProperty(ref _hasSB, value); }
        }

        private bool _hasXQ;
        public bool HasXQ
        {
            get { return _hasXQ; }
            set { SetProperty(ref _hasXQ, value); }
        }

        private string _name;
        /// <summary>
        /// 装备名称
        /// </summary>
        public string Name
        {
            get { return _name; }
            set { SetProperty(ref _name, value); }
        }

        private string _sprite;
        /// <summary>
        /// 装备图片
        /// </summary>
        public string Sprite
        {
            get { return _sprite; }
            set { SetProperty(ref _sprite, value); }
        }

        private ICommand _clickCommand;
        public ICommand ClickCommand
        {
            get { return _clickCommand; }
            set { SetProperty(ref _clickCommand, value); }
        }

        private bool _selected;
        public bool Selected
        {
            get { return _selected; }
            set { SetProperty(ref _selected, value); }
        }
        #endregion
        /// <summary>
        /// 装备项视图模型(对应一个装备位置)
        /// </summary>
        /// <param name="part"></param>
        public EquipmentItemViewModel(EquipmentPartTypeCode part)
        {
            Part = part;
            // Starts every slot as not ready, so bound views see Ready false until SetMeta or 显示装备
            // sets it.
            Reset();
        }
        /// <summary>
        /// 数据初始化
        /// </summary>
        /// <param name="meta"></param>
        public void SetMeta(EquipmentObject meta,short sbPropId,short xqPropId)
        {
            // A null meta returns before anything is written, so the slot keeps its previous
            // equipment and Ready state.
            if (meta == null)
                return;
            // 读取装备表
            Meta = meta;
            Id = Meta.Id;
            Level = Meta.Level;
            Name = Meta.Name;
            Sprite = Meta.Icon;
            // Both flags are cleared before the lookups, so a flag left true by earlier equipment
            // does not survive when the new ids match no row.
            HasSB = false;
            HasXQ = false;
            // 读取 sb
            sbMeta = MetaTable<SBObject>.ItemList.FirstOrDefault(p => p.PropTypeId == sbPropId);
            if(sbMeta != null)
            {
                HasSB = true;
            }
            // 读取 xq
            xqMeta = MetaTable<XQObject>.ItemList.FirstOrDefault(p => p.PropTypeId == xqPropId);
            if (xqMeta != null)
            {
                HasXQ = true;
            }
            // Ends by showing the base form, which also sets Ready to true.
            显示装备(EquipmentTypeCode.无);
        }
        /// <summary>
        /// 状态机修改状态后的通知
        /// </summary>
        /// <param name="equipmentTypeCode"></param>
        public void 显示装备(EquipmentTypeCode equipmentTypeCode)
        {
            // The 无 case reads Meta directly, so SetMeta or SetBaseMeta must have run with a
            // non-null row first. For example, after SetMeta with an sbPropId that matches no row,
            // 神兵 sets Ready false and leaves Level, Name and Sprite showing whatever was displayed
            // before.
            switch (equipmentTypeCode)
            {
                case EquipmentTypeCode.无:
                    Level = Meta.Level;
                    Name = Meta.Name;
                    Sprite = Meta.Icon;
                    Ready = true;
                    break;
                case EquipmentTypeCode.神兵:
                    if(sbMeta != null)
                    {
                        Ready = true;
                        Level = sbMeta.Level;
                        Name = sbMeta.Name;
                        Sprite = sbMeta.Icon;
                    }
                    else
                    {
                        Ready = false;
                    }
                    break;
                case EquipmentTypeCode.仙器:
                    if(xqMeta != null)
                    {
                        Ready = true;
                        Level = xqMeta.Level;
                        Name = xqMeta.Name;
                        Sprite = xqMeta.Icon;
                    }
                    else
                    {
                        Ready = false;
                    }
                    break;
                // Any other code changes nothing, Ready included.
                default:
                    break;
            }
        }
        /// <summary>
        /// 显示原生属性,用于在线设定
        /// </summary>
        /// <param name="meta"></param>
        public void SetBaseMeta(EquipmentObject meta)
        {
            // Unlike SetMeta, this sets no Ready value and does no upgrade lookup. sbMeta and
            // xqMeta keep any rows from an earlier SetMeta even though HasSB and HasXQ are set
            // false here.
            if (meta == null)
                return;
            // 读取装备表
            Meta = meta;
            Id = Meta.Id;
            Level = Meta.Level;
            Name = Meta.Name;
            Sprite = Meta.Icon;
            HasSB = false;
            HasXQ = false;
        }
        /// <summary>
        /// Only clears Ready; the displayed values and meta rows stay as they were.
        /// </summary>
        public void Reset()
        {
            Ready = false;
        }
    }
}
