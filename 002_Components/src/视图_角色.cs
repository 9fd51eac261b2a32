/*
 * Serves as the view model for the character screen. While the component is enabled it listens for
 * server sub-events and copies their parameter dictionaries into bindable properties, and its
 * button methods send operation requests to the server. OnStart builds the five equipment slot
 * view models and all tab and switch commands. OnShowStart then asks for details, equipment and
 * attributes, and the replies come back through the handlers registered in OnEnable. The equipment
 * handler can only match slots after OnStart has filled EquipmentList, and _updatedAt from each
 * details reply is sent back with the next requests.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts;
using Assets.Scripts.视图;
using ExitGames.Client.Photon;
using Hope.Common.Code;
using Hope.Common.Meta;
using Hope.Common.Meta.Model;
using Hope.Common.Model;
using MongoDB.Bson;
using Peppermint.DataBinding;

/// <summary>
/// Every bindable property goes through SetProperty from BaseViewModel, and the lifecycle hooks
/// OnStart, OnShowStart and the hide hooks are overridden further down.
/// </summary>
public class 视图_角色 : BaseViewModel<视图_角色>
{
    /// <summary>
    /// Only opens the rename dialog; no request is sent from here.
    /// </summary>
    public void 角色改名()
    {
        视图_角色_改名.Show();
    }

    /// <summary>
    /// Each registration here is paired with a removal in OnDisable, so a handler added here must
    /// also be removed there or the disabled view keeps receiving events.
    /// </summary>
    private void OnEnable()
    {
        NetworkFactory.AddSubEventListener(SubEventCode.角色_详情, 角色_详情);
        NetworkFactory.AddSubEventListener(SubEventCode.角色_装备_列表, 角色_装备_列表);
        NetworkFactory.AddSubEventListener(SubEventCode.角色_经验值, 角色_经验值);
        NetworkFactory.AddSubEventListener(SubEventCode.角色_血量更新, On角色_血量更新);
        NetworkFactory.AddSubEventListener(SubEventCode.角色_法量更新, On角色_法量更新);
        NetworkFactory.AddSubEventListener(SubEventCode.角色_统计数据, On角色_统计数据);
    }

    /// <summary>
    /// Key 1 holds the current experience and key 2 the amount needed. The ratio uses float
    /// division, so 250 over 1000 gives 0.25, and a zero maximum gives Infinity or NaN instead of
    /// an exception.
    /// </summary>
    private void 角色_经验值(EventData response)
    {
        GameUtils.TryReadDic(response.Parameters, 1, out long exp);
        GameUtils.TryReadDic(response.Parameters, 2, out long expMax);
        this.Exp = exp;
        this.ExpMax = expMax;
        this.ExpProgress = (float)this.Exp / this.ExpMax;
    }

    /// <summary>
    /// The method-group delegates here compare equal to those added in OnEnable because they have
    /// the same target and method, so the removals match.
    /// </summary>
    private void OnDisable()
    {
        NetworkFactory.RemoveSubEventListener(SubEventCode.角色_详情, 角色_详情);
        NetworkFactory.RemoveSubEventListener(SubEventCode.角色_装备_列表, 角色_装备_列表);
        NetworkFactory.RemoveSubEventListener(SubEventCode.角色_经验值, 角色_经验值);
        NetworkFactory.RemoveSubEventListener(SubEventCode.角色_血量更新, On角色_血量更新);
        NetworkFactory.RemoveSubEventListener(SubEventCode.角色_法量更新, On角色_法量更新);
        NetworkFactory.RemoveSubEventListener(SubEventCode.角色_统计数据, On角色_统计数据);
    }

    /// <summary>
    /// 是否有未保存的修改
    /// </summary>
    public bool HasUnsaved { get { return _hasUnsaved; } set { SetProperty(ref _hasUnsaved, value); } }
    /// <summary>
    /// 当前使用天赋技能编号
    /// </summary>
    public byte ActiveNumber { get { return _activeNumber; } set { SetProperty(ref _activeNumber, value); } }

    /// <summary>
    /// The three talent methods differ only in the TalentNumber byte sent with 切换天赋. ActiveNumber
    /// is not assigned anywhere in this class.
    /// </summary>
    public void 激活天赋1()
    {
        NetworkFactory.SendOperationEvent(OperationEventCode.切换天赋, new object[] { (byte)TalentNumber.天赋1 });
    }

    public void 激活天赋2()
    {
        NetworkFactory.SendOperationEvent(OperationEventCode.切换天赋, new object[] { (byte)TalentNumber.天赋2 });
    }

    public void 激活天赋3()
    {
        NetworkFactory.SendOperationEvent(OperationEventCode.切换天赋, new object[] { (byte)TalentNumber.天赋3 });
    }

    /// <summary>
    /// The clicked spell is stored in the shared UiState before the intro dialog opens, so the
    /// dialog can read which spell was picked.
    /// </summary>
    private void OnClickSpell(AnimalSpellViewModel vm)
    {
        UiState.SelectedAnimalSpell = vm;
        视图_武将技能介绍.Show();
    }

    /// <summary>
    /// Follows the experience handler's layout, with key 1 as current HP and key 2 as the maximum.
    /// Assigning HpMax also shows the attribute-change hint.
    /// </summary>
    void On角色_血量更新(EventData response)
    {
        GameUtils.TryReadDic(response.Parameters, 1, out int hp);
        GameUtils.TryReadDic(response.Parameters, 2, out int hpMax);
        this.Hp = hp;
        this.HpMax = hpMax;
        this.HpProgress = (float)this.Hp / this.HpMax;
    }

    /// <summary>
    /// Uses the same key layout as the HP handler. MpMax has a plain setter, so no hint appears for
    /// mana.
    /// </summary>
    void On角色_法量更新(EventData response)
    {
        GameUtils.TryReadDic(response.Parameters, 1, out int mp);
        GameUtils.TryReadDic(response.Parameters, 2, out int mpMax);
        this.Mp = mp;
        this.MpMax = mpMax;
        this.MpProgress = (float)this.Mp / this.MpMax;
    }

    /// <summary>
    /// All slots are reset first, so any part missing from the reply ends up empty rather than
    /// keeping stale data. Each entry is a dictionary whose keys 1 to 4 hold part, level, fixed
    /// value and volatile value.
    /// </summary>
    private void 角色_装备_列表(EventData response)
    {
        foreach (var item in this.EquipmentList)
        {
            item.Reset();
        }
        GameUtils.TryReadDic(response.Parameters, 1, out System.Collections.IList data);
        // Each element is cast to Dictionary<byte, object>, so an element of any other type throws
        // InvalidCastException.
        foreach (Dictionary<byte, object> item in data)
        {
            GameUtils.TryReadDic(item, 1, out EquipmentPartTypeCode part);
            GameUtils.TryReadDic(item, 2, out byte level);
            GameUtils.TryReadDic(item, 3, out short fixedValue);
            GameUtils.TryReadDic(item, 4, out short volatileValue);
            // A part with no matching slot among the five is ignored.
            var vm = this.EquipmentList.FirstOrDefault(p => p.Part == part);
            if (vm != null)
            {
                // The metadata row is matched on both part and level. If no row matches, meta is
                // null and is passed to SetMeta as it is.
                EquipmentObject meta = MetaTable<EquipmentObject>.ItemList.FirstOrDefault(p => p.Part == vm.Part && p.Level == level);
                vm.SetMeta(meta, fixedValue, volatileValue);
                // Redraws the slot for whichever equipment type is currently selected.
                vm.显示装备(this.EquipmentType);
            }
        }
    }

    /// <summary>
    /// This and the other refine and save methods send empty parameter arrays; only the operation
    /// code tells the server which set is meant.
    /// </summary>
    public void 开始洗练()
    {
        NetworkFactory.SendOperationEvent(OperationEventCode.技能洗练1, new object[] { });
    }

    public void 保存新技能()
    {
        NetworkFactory.SendOperationEvent(OperationEventCode.转移技能1, new object[] { });
    }

    public void 开始洗练2()
    {
        NetworkFactory.SendOperationEvent(OperationEventCode.技能洗练2, new object[] { });
    }

    public void 开始洗练3()
    {
        NetworkFactory.SendOperationEvent(OperationEventCode.技能洗练3, new object[] { });
    }

    public void 保存新技能2()
    {
        NetworkFactory.SendOperationEvent(OperationEventCode.转移技能2, new object[] { });
    }

    public void 保存新技能3()
    {
        NetworkFactory.SendOperationEvent(OperationEventCode.转移技能3, new object[] { });
    }

    private void OnPlayerUpdated(EventData eventData)
    {
    }

    /// <summary>
    /// Reads every field by numeric key from the reply. _地图i is stored as CharacterType and is also
    /// the Id used to look up CharacterObject below.
    /// </summary>
    private void 角色_详情(EventData response)
    {
        byte _地图i;

        GameUtils.TryReadDic(response.Parameters, 0, out ObjectId _id);
        GameUtils.TryReadDic(response.Parameters, 1, out int _玩家id);
        GameUtils.TryReadDic(response.Parameters, 25, out int _账号i);
        GameUtils.TryReadDic(response.Parameters, 2, out int _角色i);
        GameUtils.TryReadDic(response.Parameters, 3, out string _角色名);
        GameUtils.TryReadDic(response.Parameters, 23, out string _称谓);
        GameUtils.TryReadDic(response.Parameters, 4, out _地图i);
        GameUtils.TryReadDic(response.Parameters, 5, out int _等级);
        GameUtils.TryReadDic(response.Parameters, 31, out byte _阶段);
        GameUtils.TryReadDic(response.Parameters, 6, out long _经验);
        GameUtils.TryReadDic(response.Parameters, 7, out long _经验长度);
        GameUtils.TryReadDic(response.Parameters, 8, out byte _地图编号);
        GameUtils.TryReadDic(response.Parameters, 9, out byte _地图x);
        GameUtils.TryReadDic(response.Parameters, 10, out byte _地图y);
        // Written straight into the field, so OnShowStart echoes it in the next 角色_详情 and 角色_装备_列表
        // requests.
        GameUtils.TryReadDic(response.Parameters, 16, out _updatedAt);
        GameUtils.TryReadDic(response.Parameters, 20, out int _角色战力);
        GameUtils.TryReadDic(response.Parameters, 22, out int _战力);
        GameUtils.TryReadDic(response.Parameters, 13, out CreatureAttribute _属性);
        this.Id = _id;
        this.UserId = _玩家id;
        this.PlayerId = _角色i;
        this.PlayerName = _角色名;
        this.CharacterType = _地图i;
        this.Level = _等级;
        // Reports the level to the TapDB analytics SDK each time details arrive.
        TapTap.TapDB.TapDB.SetLevel(_等级);
        this.Stage = _阶段;
        // ShowUpStage is true only for stages 0 and 1.
        if (Stage < 2)
        {
            ShowUpStage = true;
        }
        else
        {
            ShowUpStage = false;
        }
        this.Exp = _经验;
        this.ExpMax = _经验长度;
        this.MapId = _地图编号;
        this.X = _地图x;
        this.Y = _地图y;
        // A null or empty title is replaced with placeholder text.
        if (string.IsNullOrEmpty(_称谓))
        {
            this.PlayerTitle = "未装备称谓";
        }
        else
        {
            this.PlayerTitle = _称谓;
        }
        // The Ap, Sp and HpMax setters each show an attribute-change hint comparing the old
        // backing value with the new one, so every details reply can trigger up to three hints.
        this.Ap = _属性.Ap;
        this.Sp = _属性.Sp;
        this.Hp = _属性.Hp;
        this.HpMax = _属性.HpMax;
        this.Mp = _属性.Mp;
        this.MpMax = _属性.MpMax;
        this.Df = _属性.Df;
        this.Mf = _属性.Mf;
        // The ratios are recomputed here after the bulk assignment. For example, Hp 300 and HpMax
        // 1200 give 0.25.
        this.ExpProgress = (float)this.Exp / this.ExpMax;
        this.HpProgress = (float)this.Hp / this.HpMax;
        this.MpProgress = (float)this.Mp / this.MpMax;
        // FixSpells is cleared before the lookup. If no CharacterObject matches, the list stays
        // empty while ModelName, the spell texts and Race keep their previous values.
        this.FixSpells.Clear();
        var meta = MetaTable<CharacterObject>.ItemList.FirstOrDefault(p => p.Id == _地图i);
        if (meta != null)
        {
            this.ModelName = meta.ModelMeta.Name;
            this.Spell1Name = meta.Skill1.Name;
            this.Spell2Name = meta.Skill2.Name;
            this.Spell1Desc = meta.Skill1.Level3;
            this.Spell2Desc = meta.Skill2.Level3;
            // Both fixed skills are shown at level 5 with the level hidden. The lambda captures
            // the local spell1, so a click passes exactly this instance.
            var spell1 = new AnimalSpellViewModel((byte)meta.Skill1.Id);
            spell1.Level = 5;
            spell1.ShowLevel = false;
            spell1.ClickCommand = new DelegateCommand(() => OnClickSpell(spell1), null);
            spell1.UpdateSpellDesc();
            var spell2 = new AnimalSpellViewModel((byte)meta.Skill2.Id);
            spell2.Level = 5;
            spell2.ShowLevel = false;
            spell2.ClickCommand = new DelegateCommand(() => OnClickSpell(spell2), null);
            spell2.UpdateSpellDesc();
            this.FixSpells.Add(spell1);
            this.FixSpells.Add(spell2);
            // 魔族 is displayed as 超脱, and every other race is shown unchanged.
            this.Race = meta.Race;
            if (this.Race == RaceTypeCode.魔族)
            {
                this.Race = RaceTypeCode.超脱;
            }
        }
        this.TotalPower = _战力;
        this.PlayerPower = _角色战力;
    
        // GainList is rebuilt only from key 11 when it is present. Each element must be an
        // IntItem, and entries with no GainObject or with the display name "未知" are skipped.
        this.GainList.Clear();
        if (GameUtils.TryReadDic(response.Parameters, 11, out System.Collections.IList _物攻玩家真实参数))
        {
            foreach (IntItem item in _物攻玩家真实参数)
            {
                byte id = item.Id;
                int value = item.V;
                var meta2 = MetaTable<GainObject>.ItemList.FirstOrDefault(p => p.Id == id);
                if (meta2 != null && meta2.DisplayName != "未知")
                {
                    this.GainList.Add(new GainItemViewModel(meta2, value));
                }
            }
        }
        // Key 26 lists ByteItem entries with Id as the spell and V as its level. Ids with no
        // SpellObject are skipped, and unlike the fixed skills these spells show their level.
        this.RandomSpells.Clear();
        if (GameUtils.TryReadDic(response.Parameters, 26, out System.Collections.IList _随机技能))
        {
            foreach (ByteItem item in _随机技能)
            {
                var meta2 = MetaTable<SpellObject>.ItemList.FirstOrDefault(p => p.Id == item.Id);
                if (meta2 != null)
                {
                    AnimalSpellViewModel spell = new AnimalSpellViewModel(item.Id);
                    spell.Level = item.V;
                    spell.Sprite = meta2.Icon;
                    spell.ShowLevel = true;
                    spell.UpdateSpellDesc();
                    spell.ClickCommand = new DelegateCommand(() => OnClickSpell(spell), null);
                    this.RandomSpells.Add(spell);
                }
            }
        }
    }

    /// <summary>
    /// Keys 1 to 4 are counts and key 5 is a DateTime. The "d" format gives the short date pattern
    /// of the current culture.
    /// </summary>
    private void On角色_统计数据(EventData response)
    {
        GameUtils.TryReadDic(response.Parameters, 1, out int adTargetCount);
        GameUtils.TryReadDic(response.Parameters, 2, out int battleTargetCount);
        GameUtils.TryReadDic(response.Parameters, 3, out int makeSpellTargetCount);
        GameUtils.TryReadDic(response.Parameters, 4, out int refineTargetCount);
        GameUtils.TryReadDic(response.Parameters, 5, out DateTime createdAt);

        this.AdAmount = adTargetCount;
        this.BattleAmount = battleTargetCount;
        this.MakeSpellAmount = makeSpellTargetCount;
        this.RefineAmount = refineTargetCount;
        this.CreatedAt = createdAt.ToString("d");
    }

    public void 增加经验值()
    {
        视图_角色使用道具.Show(16);
    }

    public void 称谓()
    {
        视图_称谓.Show();
    }

    /// <summary>
    /// The selected slot's Meta goes into UiState before any dialog opens. 神兵 and 仙器 slots with an
    /// item show that item's static prop detail with an unequip callback, empty slots open the hero
    /// bag filtered by type and part, and the normal type opens the upgrade graph node.
    /// </summary>
    protected void OnClickEquipment(EquipmentItemViewModel vm)
    {
        UiState.SelectedPlayerEquipment = vm.Meta;
        if (this.EquipmentType == EquipmentTypeCode.神兵)
        {
            if (vm.HasSB)
            {
                视图_道具实例详情.显示静态道具(MetaTable<PropObject>.ItemList.FirstOrDefault(p => p.Id == vm.sbMeta.PropTypeId), true);
                视图_道具实例详情.Instance.ShowDrop = false;
                // Each type gets its own callback, and they send different codes: 卸下装备 for 神兵 and
                // 卸下仙装 for 仙器.
                视图_道具实例详情.Instance.卸下Action = new Action<EquipmentPartTypeCode>(卸下神兵);
                NetworkFactory.SendOperationEvent(OperationEventCode.卸载装备, new object[] { (byte)vm.Part, (byte)this.EquipmentType });
            }
            else
            {
                // The title strings use Unity rich-text color tags to highlight the hero name,
                // type and part.
                视图_武将背包.Show("角色<color=orange>" + HeroManager.HeroName + "</color>可用的", "<color=orange>" + EquipmentTypeCode.神兵.ToString() + "</color> <color=orange>" + vm.Part.ToString() + "</color>", EquipmentTypeCode.神兵, vm.Part);
            }
        }
        else if (this.EquipmentType == EquipmentTypeCode.仙器)
        {
            if (vm.HasXQ)
            {
                视图_道具实例详情.显示静态道具(MetaTable<PropObject>.ItemList.FirstOrDefault(p => p.Id == vm.xqMeta.PropTypeId), true);
                视图_道具实例详情.Instance.ShowDrop = false;
                视图_道具实例详情.Instance.卸下Action = new Action<EquipmentPartTypeCode>(卸下仙器);
                NetworkFactory.SendOperationEvent(OperationEventCode.卸载装备, new object[] { (byte)vm.Part, (byte)this.EquipmentType });
            }
            else
            {
                视图_武将背包.Show("角色<color=orange>" + HeroManager.HeroName + "</color>可用的", "<color=orange>" + EquipmentTypeCode.仙器.ToString() + "</color> <color=orange>" + vm.Part.ToString() + "</color>", EquipmentTypeCode.仙器, vm.Part);
            }
        }
        else
        {
            GraphNodeLoader.LoadNode("角色", "角色装备升级");
        }
    }

    /// <summary>
    /// Sends only the part as a byte, with no equipment type.
    /// </summary>
    private void 卸下神兵(EquipmentPartTypeCode vmPart)
    {
        NetworkFactory.SendOperationEvent(OperationEventCode.卸下装备, new object[] { (byte)vmPart });
    }

    private void 卸下仙器(EquipmentPartTypeCode vmPart)
    {
        NetworkFactory.SendOperationEvent(OperationEventCode.卸下仙装, new object[] { (byte)vmPart });
    }

    /// <summary>
    /// The five slot properties are created in OnStart and hold the same instances as
    /// EquipmentList.
    /// </summary>
    public EquipmentItemViewModel 武器
    {
        get { return _武器; }
        set { SetProperty(ref this._武器, value); }
    }

    public EquipmentItemViewModel 项链
    {
        get { return _项链; }
        set { SetProperty(ref this._项链, value); }
    }

    public EquipmentItemViewModel 衣服
    {
        get { return _衣服; }
        set { SetProperty(ref this._衣服, value); }
    }

    public EquipmentItemViewModel 护腿
    {
        get { return _护腿; }
        set { SetProperty(ref this._护腿, value); }
    }

    public EquipmentItemViewModel 靴子
    {
        get { return _靴子; }
        set { SetProperty(ref this._靴子, value); }
    }

    /// <summary>
    /// 角色_装备_列表 matches reply entries to slots by Part through this list, so it must be filled
    /// before that reply arrives or every entry is ignored.
    /// </summary>
    public ObservableList<EquipmentItemViewModel> EquipmentList { get; set; } = new ObservableList<EquipmentItemViewModel>();

    public ICommand 切换普通装备按钮
    {
        get { return _切换普通装备按钮; }
        set { SetProperty(ref this._切换普通装备按钮, value); }
    }

    public ICommand 切换神兵按钮
    {
        get { return _切换神兵按钮; }
        set { SetProperty(ref this._切换神兵按钮, value); }
    }

    public ICommand 切换仙器按钮
    {
        get { return _切换仙器按钮; }
        set { SetProperty(ref this._切换仙器按钮, value); }
    }

    public ICommand 切换属性按钮
    {
        get { return _切换属性按钮; }
        set { SetProperty(ref this._切换属性按钮, value); }
    }

    public ICommand 切换天赋技能按钮
    {
        get { return _切换天赋技能按钮; }
        set { SetProperty(ref this._切换天赋技能按钮, value); }
    }

    public ICommand 切换洗练技能按钮
    {
        get { return _切换洗练技能按钮; }
        set { SetProperty(ref this._切换洗练技能按钮, value); }
    }

    public ICommand 点击洗练技能按钮
    {
        get { return _点击洗练技能按钮; }
        set { SetProperty(ref this._点击洗练技能按钮, value); }
    }

    /// <summary>
    /// Holds the enum's zero value until a switch command or 切换装备类型 sets it, and it decides how
    /// slots are drawn and what a slot click does.
    /// </summary>
    public EquipmentTypeCode EquipmentType
    {
        get { return _equipmentType; }
        set { SetProperty(ref this._equipmentType, value); }
    }

    /// <summary>
    /// The list is cleared before the slots are added, so a repeated call does not duplicate them.
    /// Each click lambda reads its slot property when clicked, not when the command is built.
    /// </summary>
    protected override void OnStart()
    {
        this.EquipmentList.Clear();
        this.武器 = new EquipmentItemViewModel(EquipmentPartTypeCode.武器);
        this.项链 = new EquipmentItemViewModel(EquipmentPartTypeCode.项链);
        this.衣服 = new EquipmentItemViewModel(EquipmentPartTypeCode.衣服);
        this.护腿 = new EquipmentItemViewModel(EquipmentPartTypeCode.护腿);
        this.靴子 = new EquipmentItemViewModel(EquipmentPartTypeCode.靴子);
        this.武器.ClickCommand = new DelegateCommand(() => OnClickEquipment(武器), null);
        this.项链.ClickCommand = new DelegateCommand(() => OnClickEquipment(项链), null);
        this.衣服.ClickCommand = new DelegateCommand(() => OnClickEquipment(衣服), null);
        this.护腿.ClickCommand = new DelegateCommand(() => OnClickEquipment(护腿), null);
        this.靴子.ClickCommand = new DelegateCommand(() => OnClickEquipment(靴子), null);
        this.EquipmentList.Add(this.武器);
        this.EquipmentList.Add(this.项链);
        this.EquipmentList.Add(this.衣服);
        this.EquipmentList.Add(this.护腿);
        this.EquipmentList.Add(this.靴子);
        
        this.切换普通装备按钮 = new DelegateCommand(() => 切换装备类型(EquipmentTypeCode.普通), null);
        this.切换神兵按钮 = new DelegateCommand(() => 切换装备类型(EquipmentTypeCode.神兵), null);
        this.切换仙器按钮 = new DelegateCommand(() => 切换装备类型(EquipmentTypeCode.仙器), null);
        this.切换属性按钮 = new DelegateCommand(() => ClickAnimalPageTab(视图_武将.AnimalPageTab.属性), null);
        this.切换天赋技能按钮 = new DelegateCommand(() => ClickAnimalPageTab(视图_武将.AnimalPageTab.天赋技能), null);
        this.切换洗练技能按钮 = new DelegateCommand(() => ClickAnimalPageTab(视图_武将.AnimalPageTab.洗练技能), null);
        this.点击洗练技能按钮 = new DelegateCommand(点击技能洗练按钮, null);
    }

    /// <summary>
    /// The type is set before the loop so every slot is redrawn with the new value.
    /// </summary>
    public void 切换装备类型(EquipmentTypeCode equipmentType)
    {
        this.EquipmentType = equipmentType;
        foreach (var item in this.EquipmentList)
        {
            item.显示装备(this.EquipmentType);
        }
    }

    /// <summary>
    /// Behaves the same as ClickPageTab below.
    /// </summary>
    public void ClickAnimalPageTab(视图_武将.AnimalPageTab tabName)
    {
        this.PageTab = tabName;
    }

    public void 点击技能洗练按钮()
    {
        GraphNodeLoader.LoadNode("角色", "技能洗练");
    }

    /// <summary>
    /// Sends three requests whose replies arrive through handlers that exist only while the
    /// component is enabled. Before the first details reply, _updatedAt is default(DateTime).
    /// </summary>
    protected override void OnShowStart()
    {
        NetworkFactory.SendOperationEvent(OperationEventCode.角色_详情, new object[] { this._updatedAt });
        NetworkFactory.SendOperationEvent(OperationEventCode.角色_装备_列表, new object[] { this._updatedAt });
        NetworkFactory.SendOperationEvent(OperationEventCode.查询属性, new object[] { });
    }

    protected override void OnShowFinished()
    {

    }

    protected override void OnHideStart()
    {

    }

    protected override void OnHideFinished()
    {
    }

    public ObjectId Id { get => _id; set => SetProperty(ref _id, value); }
    public int UserId { get => _userId; set => SetProperty(ref _userId, value); }
    public bool ShowUpStage { get => _showUpStage; set => SetProperty(ref _showUpStage, value); }
    public int PlayerId { get => _playerId; set => SetProperty(ref _playerId, value); }
    public string PlayerName { get => _playerName; set => SetProperty(ref _playerName, value); }
    public string PlayerTitle { get => _playerTitle; set => SetProperty(ref _playerTitle, value); }
    public string ModelName { get => _modelName; set => SetProperty(ref _modelName, value); }
    public int CharacterType { get => _characterType; set => SetProperty(ref _characterType, value); }
    public int Level { get => _level; set => SetProperty(ref _level, value); }
    public byte Stage { get => _stage; set => SetProperty(ref _stage, value); }
    public long Exp { get => _exp; set => SetProperty(ref _exp, value); }
    public long ExpMax { get => _expMax; set => SetProperty(ref _expMax, value); }
    public byte MapId { get => _mapId; set => SetProperty(ref _mapId, value); }
    public byte X { get => _x; set => SetProperty(ref _x, value); }
    public byte Y { get => _y; set => SetProperty(ref _y, value); }
    /// <summary>
    /// The hint is shown before SetProperty, so it gets the previous value. It is called on every
    /// set, even when the value does not change.
    /// </summary>
    public int Ap
    {
        get => _ap;
        set
        {
            视图_属性提升提示.ShowMessage("<color=orange>角色</color>伤害", _ap, value, false);
            SetProperty(ref _ap, value);
        }
    }
    public int Mp { get => _mp; set => SetProperty(ref _mp, value); }
    public int Hp { get => _hp; set => SetProperty(ref _hp, value); }
    /// <summary>
    /// Uses the same hint-before-store order as Ap, labelled as speed.
    /// </summary>
    public int Sp
    {
        get => _sp;
        set
        {
            视图_属性提升提示.ShowMessage("<color=orange>角色</color>速度", _sp, value, false);
            SetProperty(ref _sp, value);
        }
    }
    /// <summary>
    /// Uses the same order as Ap. Both the HP update and details handlers go through this setter.
    /// </summary>
    public int HpMax
    {
        get => _hpMax;
        set
        {
            视图_属性提升提示.ShowMessage("<color=orange>角色</color>血量", _hpMax, value, false);
            SetProperty(ref _hpMax, value);
        }
    }
    public int MpMax { get => _mpMax; set => SetProperty(ref _mpMax, value); }
    public int Df { get => _df; set => SetProperty(ref _df, value); }
    public int Mf { get => _mf; set => SetProperty(ref _mf, value); }
    public float ExpProgress { get => _expProgress; set => SetProperty(ref _expProgress, value); }
    public float HpProgress { get => _hpProgress; set => SetProperty(ref _hpProgress, value); }
    public float MpProgress { get => _mpProgress; set => SetProperty(ref _mpProgress, value); }
    public string Spell1Name { get => _spell1Name; set => SetProperty(ref _spell1Name, value); }
    public string Spell1Desc { get => _spell1Desc; set => SetProperty(ref _spell1Desc, value); }
    public RaceTypeCode Race { get => _race; set => SetProperty(ref _race, value); }
    public string Spell2Name { get => _spell2Name; set => SetProperty(ref _spell2Name, value); }
    public string Spell2Desc { get => _spell2Desc; set => SetProperty(ref _spell2Desc, value); }
    /// <summary>
    /// Both spell lists are get-only and are cleared and refilled by the details handler.
    /// </summary>
    public ObservableList<AnimalSpellViewModel> FixSpells { get; } = new ObservableList<AnimalSpellViewModel>();
    public ObservableList<AnimalSpellViewModel> RandomSpells { get; } = new ObservableList<AnimalSpellViewModel>();
    public int TotalPower { get => _totalPower; set => SetProperty(ref _totalPower, value); }
    public int AdAmount { get => _adAmount; set => SetProperty(ref _adAmount, value); }
    public int BattleAmount { get => _battleAmount; set => SetProperty(ref _battleAmount, value); }
    public int MakeSpellAmount { get => _makeSpellAmount; set => SetProperty(ref _makeSpellAmount, value); }
    public int RefineAmount { get => _refineAmount; set => SetProperty(ref _refineAmount, value); }
    public string CreatedAt { get => _createdAt; set => SetProperty(ref _createdAt, value); }
    public int PlayerPower { get => _playerPower; set => SetProperty(ref _playerPower, value); }
    public ObservableList<GainItemViewModel> GainList { get; } = new ObservableList<GainItemViewModel>();
    public 视图_武将.AnimalPageTab PageTab { get => _pageTab; set => SetProperty(ref _pageTab, value); }

    public void ClickPageTab(视图_武将.AnimalPageTab tabName)
    {
        this.PageTab = tabName;
    }

    /// <summary>
    /// Backs HasUnsaved and ActiveNumber, neither of which is assigned in this class.
    /// </summary>
    bool _hasUnsaved;
    byte _activeNumber;

    /// <summary>
    /// Set by the details handler and sent back with the next detail and equipment requests.
    /// </summary>
    DateTime _updatedAt;
    EquipmentItemViewModel _武器;
    EquipmentItemViewModel _项链;
    EquipmentItemViewModel _衣服;
    EquipmentItemViewModel _护腿;
    EquipmentItemViewModel _靴子;
    ICommand _切换普通装备按钮;
    ICommand _切换神兵按钮;
    ICommand _切换仙器按钮;
    ICommand _切换属性按钮;
    ICommand _切换天赋技能按钮;
    ICommand _切换洗练技能按钮;
    ICommand _点击洗练技能按钮;
    EquipmentTypeCode _equipmentType;
    ObjectId _id;
    int _userId;
    bool _showUpStage;
    int _playerId;
    string _playerName;
    string _playerTitle;
    string _modelName;
    int _characterType;
    int _level;
    byte _stage;
    long _exp;
    long _expMax;
    byte _mapId;
    byte _x;
    byte _y;
    int _ap;
    int _mp;
    int _hp;
    int _sp;
    int _hpMax;
    int _mpMax;
    int _df;
    int _mf;
    float _expProgress;
    float _hpProgress;
    float _mpProgress;
    string _spell1Name;
    string _spell1Desc;
    RaceTypeCode _race;
    string _spell2Name;
    string _spell2Desc;
    int _totalPower;
    int _adAmount;
    int _battleAmount;
    int _makeSpellAmount;
    int _refineAmount;
    string _createdAt;
    int _playerPower;
    视图_武将.AnimalPageTab _pageTab;
}
