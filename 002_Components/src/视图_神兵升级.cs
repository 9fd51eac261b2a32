/*
 * Drives a two-step upgrade screen for SBObject items. Showing the view requests the upgradable
 * list. Its reply fills EquipmentList and selects an item, and that selection requests the upgrade
 * requirements. Their reply fills the price, the BT counts and CandidateList. The user fills slots
 * 1 and 2 from the lower panel. Submit sends the selected item, the slot-1 candidate and the luck
 * flags. _selectedVm, _currentSlotId, _candidateVm1/2 and UiState.SelectedPropId are the state
 * shared between these steps.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts;
using ExitGames.Client.Photon;
using Hope.Common.Code;
using Hope.Common.Meta;
using Hope.Common.Meta.Model;
using Hope.Common.Model;
using Peppermint.DataBinding;

public class 视图_神兵升级 : BaseViewModel<视图_神兵升级>
{
	/// <summary>
	/// Row for one owned item in EquipmentList; Id is the instance id from the server, and Meta is
	/// the matching SBObject row whose fields are copied into the label, name and sprite.
	/// </summary>
	public class ItemViewModel : BindableObject
	{
		public SBObject Meta;

		private MongoDB.Bson.ObjectId _id;

		private string _name;

		private string _sprite;

		private string _label;

		private ICommand _clickCommand;

		private ICommand _selectCommand;

		private bool _selected;

		public MongoDB.Bson.ObjectId Id
		{
			get
			{
				return _id;
			}
			set
			{
				SetProperty(ref _id, value, "Id", false);
			}
		}

		public string Name
		{
			get
			{
				return _name;
			}
			set
			{
				SetProperty(ref _name, value, "Name", false);
			}
		}

		public string Sprite
		{
			get
			{
				return _sprite;
			}
			set
			{
				SetProperty(ref _sprite, value, "Sprite", false);
			}
		}

		public string Label
		{
			get
			{
				return _label;
			}
			set
			{
				SetProperty(ref _label, value, "Label", false);
			}
		}

		public ICommand ClickCommand
		{
			get
			{
				return _clickCommand;
			}
			set
			{
				SetProperty(ref _clickCommand, value, "ClickCommand", false);
			}
		}

		public ICommand SelectCommand
		{
			get
			{
				return _selectCommand;
			}
			set
			{
				SetProperty(ref _selectCommand, value, "SelectCommand", false);
			}
		}

		public bool Selected
		{
			get
			{
				return _selected;
			}
			set
			{
				SetProperty(ref _selected, value, "Selected", false);
			}
		}

		public ItemViewModel(MongoDB.Bson.ObjectId id, SBObject meta)
		{
			Id = id;
			Meta = meta;
			Label = meta.DisplayName;
			Name = meta.Name;
			Sprite = meta.Icon;
		}
	}

	/// <summary>
	/// Row in CandidateList that can be placed into slot 1 or 2; the selection and click commands
	/// are attached by On神兵_获取升级需求 after construction.
	/// </summary>
	public class CandidateItemViewModel : BindableObject
	{
		public SBObject Meta;

		private MongoDB.Bson.ObjectId _id;

		private string _name;

		private string _sprite;

		private string _label;

		private ICommand _clickCommand;

		private ICommand _selectCommand;

		private bool _selected;

		/// <summary>
		/// Slot this candidate currently fills (1 or 2); OnSelectCandidate resets it to 0 when the
		/// candidate is freed.
		/// </summary>
		public byte TargetSlotId;

		public MongoDB.Bson.ObjectId Id
		{
			get
			{
				return _id;
			}
			set
			{
				SetProperty(ref _id, value, "Id", false);
			}
		}

		public string Name
		{
			get
			{
				return _name;
			}
			set
			{
				SetProperty(ref _name, value, "Name", false);
			}
		}

		public string Sprite
		{
			get
			{
				return _sprite;
			}
			set
			{
				SetProperty(ref _sprite, value, "Sprite", false);
			}
		}

		public string Label
		{
			get
			{
				return _label;
			}
			set
			{
				SetProperty(ref _label, value, "Label", false);
			}
		}

		public ICommand ClickCommand
		{
			get
			{
				return _clickCommand;
			}
			set
			{
				SetProperty(ref _clickCommand, value, "ClickCommand", false);
			}
		}

		public ICommand SelectCommand
		{
			get
			{
				return _selectCommand;
			}
			set
			{
				SetProperty(ref _selectCommand, value, "SelectCommand", false);
			}
		}

		public bool Selected
		{
			get
			{
				return _selected;
			}
			set
			{
				SetProperty(ref _selected, value, "Selected", false);
			}
		}

		public CandidateItemViewModel(MongoDB.Bson.ObjectId id, SBObject meta)
		{
			Id = id;
			Meta = meta;
			Label = meta.DisplayName;
			Name = meta.Name;
			Sprite = meta.Icon;
		}
	}

	public ObservableList<ItemViewModel> EquipmentList { get; set; } = new ObservableList<ItemViewModel>();

	public ObservableList<CandidateItemViewModel> CandidateList { get; set; } = new ObservableList<CandidateItemViewModel>();

	/// <summary>
	/// Item currently being upgraded; it is set only by OnClickSelectItem, and OnSubmitCommand
	/// sends its Id.
	/// </summary>
	private ItemViewModel _selectedVm;

	/// <summary>
	/// Items with Meta.Level at or above this value count as fully upgraded; with 5, a level-5 item
	/// sets FullLevel and gets no requirement request.
	/// </summary>
	public int MaxLevel = 5;

	/// <summary>
	/// Slot that the next candidate selection fills; OnClickCommand1 and OnClickCommand2 set it,
	/// and it starts at 1.
	/// </summary>
	private byte _currentSlotId = 1;

	/// <summary>
	/// Candidate in slot 1; OnSubmitCommand refuses to submit while it is null.
	/// </summary>
	private CandidateItemViewModel _candidateVm1;

	private CandidateItemViewModel _candidateVm2;

	/// <summary>
	/// Prop row of the next-level item; ClickTargetCommand opens it.
	/// </summary>
	private PropObject _targetProp;

	private byte _luckAmount;

	/// <summary>
	/// UseLuckProp and UseSuperLuckProp are kept mutually exclusive by their click handlers, and
	/// both are sent on submit.
	/// </summary>
	private bool _useLuckProp;

	private bool _useSuperLuckProp;

	private bool _fullLevel;

	private string _spriteTarget;

	private string _sprite0;

	private string _sprite1;

	private string _sprite2;

	private string _label0;

	private string _label1;

	private string _label2;

	private string _labelTarget;

	private ICommand _clickCommand0;

	private ICommand _clickCommand1;

	private ICommand _clickCommand2;

	private ICommand _clickTargetCommand;

	private ICommand _clickBTCommand;

	private ICommand _clickPriceCommand;

	private ICommand _closeBelowCommand;

	private ICommand _submitCommand;

	private bool _slotReady1;

	private bool _slotReady2;

	/// <summary>
	/// Whether the lower candidate panel is open; choosing a slot opens it, and choosing a
	/// candidate or a new list closes it.
	/// </summary>
	private bool _showBelowEquip;

	private ICommand _clickEquipmentMeta;

	private ICommand _clickNextEquipmentMeta;

	private int _price;

	private int _btNeedAmount;

	private int _btHasAmount;

	private string _btStr;

	public byte LuckAmount
	{
		get
		{
			return _luckAmount;
		}
		set
		{
			SetProperty(ref _luckAmount, value, "LuckAmount");
		}
	}

	public bool UseLuckProp
	{
		get
		{
			return _useLuckProp;
		}
		set
		{
			SetProperty(ref _useLuckProp, value, "UseLuckProp");
		}
	}

	public bool UseSuperLuckProp
	{
		get
		{
			return _useSuperLuckProp;
		}
		set
		{
			SetProperty(ref _useSuperLuckProp, value, "UseSuperLuckProp");
		}
	}

	public bool FullLevel
	{
		get
		{
			return _fullLevel;
		}
		set
		{
			SetProperty(ref _fullLevel, value, "FullLevel");
		}
	}

	public string SpriteTarget
	{
		get
		{
			return _spriteTarget;
		}
		set
		{
			SetProperty(ref _spriteTarget, value, "SpriteTarget");
		}
	}

	public string Sprite0
	{
		get
		{
			return _sprite0;
		}
		set
		{
			SetProperty(ref _sprite0, value, "Sprite0");
		}
	}

	public string Sprite1
	{
		get
		{
			return _sprite1;
		}
		set
		{
			SetProperty(ref _sprite1, value, "Sprite1");
		}
	}

	public string Sprite2
	{
		get
		{
			return _sprite2;
		}
		set
		{
			SetProperty(ref _sprite2, value, "Sprite2");
		}
	}

	public string Label0
	{
		get
		{
			return _label0;
		}
		set
		{
			SetProperty(ref _label0, value, "Label0");
		}
	}

	public string Label1
	{
		get
		{
			return _label1;
		}
		set
		{
			SetProperty(ref _label1, value, "Label1");
		}
	}

	public string Label2
	{
		get
		{
			return _label2;
		}
		set
		{
			SetProperty(ref _label2, value, "Label2");
		}
	}

	public string LabelTarget
	{
		get
		{
			return _labelTarget;
		}
		set
		{
			SetProperty(ref _labelTarget, value, "LabelTarget");
		}
	}

	public ICommand ClickCommand0
	{
		get
		{
			return _clickCommand0;
		}
		set
		{
			SetProperty(ref _clickCommand0, value, "ClickCommand0");
		}
	}

	public ICommand ClickCommand1
	{
		get
		{
			return _clickCommand1;
		}
		set
		{
			SetProperty(ref _clickCommand1, value, "ClickCommand1");
		}
	}

	public ICommand ClickCommand2
	{
		get
		{
			return _clickCommand2;
		}
		set
		{
			SetProperty(ref _clickCommand2, value, "ClickCommand2");
		}
	}

	public ICommand ClickTargetCommand
	{
		get
		{
			return _clickTargetCommand;
		}
		set
		{
			SetProperty(ref _clickTargetCommand, value, "ClickTargetCommand");
		}
	}

	public ICommand ClickBTCommand
	{
		get
		{
			return _clickBTCommand;
		}
		set
		{
			SetProperty(ref _clickBTCommand, value, "ClickBTCommand");
		}
	}

	public ICommand ClickPriceCommand
	{
		get
		{
			return _clickPriceCommand;
		}
		set
		{
			SetProperty(ref _clickPriceCommand, value, "ClickPriceCommand");
		}
	}

	public ICommand CloseBelowCommand
	{
		get
		{
			return _closeBelowCommand;
		}
		set
		{
			SetProperty(ref _closeBelowCommand, value, "CloseBelowCommand");
		}
	}

	public ICommand SubmitCommand
	{
		get
		{
			return _submitCommand;
		}
		set
		{
			SetProperty(ref _submitCommand, value, "SubmitCommand");
		}
	}

	public bool SlotReady1
	{
		get
		{
			return _slotReady1;
		}
		set
		{
			SetProperty(ref _slotReady1, value, "SlotReady1");
		}
	}

	public bool SlotReady2
	{
		get
		{
			return _slotReady2;
		}
		set
		{
			SetProperty(ref _slotReady2, value, "SlotReady2");
		}
	}

	public bool ShowBelowEquip
	{
		get
		{
			return _showBelowEquip;
		}
		set
		{
			SetProperty(ref _showBelowEquip, value, "ShowBelowEquip");
		}
	}

	public ICommand ClickEquipmentMeta
	{
		get
		{
			return _clickEquipmentMeta;
		}
		set
		{
			SetProperty(ref _clickEquipmentMeta, value, "ClickEquipmentMeta");
		}
	}

	public ICommand ClickNextEquipmentMeta
	{
		get
		{
			return _clickNextEquipmentMeta;
		}
		set
		{
			SetProperty(ref _clickNextEquipmentMeta, value, "ClickNextEquipmentMeta");
		}
	}

	public int Price
	{
		get
		{
			return _price;
		}
		set
		{
			SetProperty(ref _price, value, "Price");
		}
	}

	public int BTNeedAmount
	{
		get
		{
			return _btNeedAmount;
		}
		set
		{
			SetProperty(ref _btNeedAmount, value, "BTNeedAmount");
		}
	}

	public int BTHasAmount
	{
		get
		{
			return _btHasAmount;
		}
		set
		{
			SetProperty(ref _btHasAmount, value, "BTHasAmount");
		}
	}

	public string BTStr
	{
		get
		{
			return _btStr;
		}
		set
		{
			SetProperty(ref _btStr, value, "BTStr");
		}
	}

	/// <summary>
	/// Listens for the list reply and the requirement reply only while the component is enabled;
	/// OnDisable removes the same handler pairs.
	/// </summary>
	private void OnEnable()
	{
		NetworkFactory.AddSubEventListener(SubEventCode.Activity_获取神兵, On道具_获取可升级神兵列表);
		NetworkFactory.AddSubEventListener(SubEventCode.Activity_神兵升级, On神兵_获取升级需求);
	}

	private void OnDisable()
	{
		NetworkFactory.RemoveSubEventListener(SubEventCode.Activity_获取神兵, On道具_获取可升级神兵列表);
		NetworkFactory.RemoveSubEventListener(SubEventCode.Activity_神兵升级, On神兵_获取升级需求);
	}

	/// <summary>
	/// Handles the reply to the list request. Key 1 holds the item list, key 2 a server-chosen
	/// selection and key 3 the luck amount. Each entry holds an instance id at key 1 and a prop
	/// type id at key 2.
	/// </summary>
	private void On道具_获取可升级神兵列表(EventData response)
	{
		System.Collections.IList propList;
		GameUtils.TryReadDic<System.Collections.IList>((Dictionary<byte, object>)response.Parameters, 1, out propList);
		MongoDB.Bson.ObjectId selectedId;
		GameUtils.TryReadDic<MongoDB.Bson.ObjectId>((Dictionary<byte, object>)response.Parameters, 2, out selectedId);
		byte luckAmount;
		GameUtils.TryReadDic<byte>((Dictionary<byte, object>)response.Parameters, 3, out luckAmount);
		LuckAmount = luckAmount;
		EquipmentList.Clear();
		foreach (Dictionary<byte, object> item in propList)
		{
			MongoDB.Bson.ObjectId id;
			GameUtils.TryReadDic<MongoDB.Bson.ObjectId>(item, 1, out id);
			short propTypeId;
			GameUtils.TryReadDic<short>(item, 2, out propTypeId);
			// Entries whose prop type has no SBObject row are skipped, so EquipmentList can be
			// shorter than the server list.
			SBObject meta = MetaTable<SBObject>.ItemList.FirstOrDefault((SBObject p) => p.PropTypeId == propTypeId);
			if (meta != null)
			{
				ItemViewModel itemVm = new ItemViewModel(id, meta);
				// Each closure captures its own itemVm and meta, so each row's commands act on
				// that row.
				itemVm.SelectCommand = new DelegateCommand(delegate
				{
					OnClickSelectItem(itemVm);
				});
				itemVm.ClickCommand = new DelegateCommand(delegate
				{
					视图_道具实例详情.Show(itemVm.Id, MetaTable<PropObject>.ItemList.FirstOrDefault((PropObject p) => p.Id == meta.PropTypeId), MongoDB.Bson.ObjectId.Empty, true);
				});
				EquipmentList.Add(itemVm);
			}
		}
		// A non-empty server selection replaces the remembered one; an empty id keeps whatever
		// UiState already held.
		if (selectedId != MongoDB.Bson.ObjectId.Empty)
		{
			UiState.SelectedPropId = selectedId;
		}
		if (UiState.SelectedPropId != MongoDB.Bson.ObjectId.Empty)
		{
			ItemViewModel itemViewModel = EquipmentList.FirstOrDefault((ItemViewModel p) => p.Id == UiState.SelectedPropId);
			// If the remembered item is no longer listed, the first row is used instead; with an
			// empty list, nothing is selected.
			if (itemViewModel == null)
			{
				itemViewModel = EquipmentList.FirstOrDefault();
			}
			if (itemViewModel != null)
			{
				OnClickSelectItem(itemViewModel);
			}
		}
		ShowBelowEquip = false;
		// Sorting runs after selection and orders rows by level, highest first (levels 2, 5, 3
		// become 5, 3, 2); the Selected flags move with their rows.
		EquipmentList.Sort((ItemViewModel x, ItemViewModel y) => y.Meta.Level.CompareTo(x.Meta.Level));
	}

	/// <summary>
	/// Handles the reply to the Activity_神兵升级 request that OnClickSelectItem sends. Keys 1 to 3 are
	/// the price and the BT needed and held counts, and key 101 is the candidate list, in the same
	/// entry shape as the item list.
	/// </summary>
	private void On神兵_获取升级需求(EventData response)
	{
		CandidateList.Clear();
		int price;
		GameUtils.TryReadDic<int>((Dictionary<byte, object>)response.Parameters, 1, out price);
		int btNeedAmount;
		GameUtils.TryReadDic<int>((Dictionary<byte, object>)response.Parameters, 2, out btNeedAmount);
		int btHasAmount;
		GameUtils.TryReadDic<int>((Dictionary<byte, object>)response.Parameters, 3, out btHasAmount);
		System.Collections.IList candidates;
		GameUtils.TryReadDic<System.Collections.IList>((Dictionary<byte, object>)response.Parameters, 101, out candidates);
		Price = price;
		BTNeedAmount = btNeedAmount;
		BTHasAmount = btHasAmount;
		// Built from the held and needed counts; 3 held and 5 needed shows "3/5".
		BTStr = BTHasAmount + "/" + BTNeedAmount;
		foreach (Dictionary<byte, object> item in candidates)
		{
			MongoDB.Bson.ObjectId id;
			GameUtils.TryReadDic<MongoDB.Bson.ObjectId>(item, 1, out id);
			short propTypeId;
			GameUtils.TryReadDic<short>(item, 2, out propTypeId);
			SBObject meta = MetaTable<SBObject>.ItemList.FirstOrDefault((SBObject p) => p.PropTypeId == propTypeId);
			if (meta != null)
			{
				CandidateItemViewModel candidateVm = new CandidateItemViewModel(id, meta);
				candidateVm.ClickCommand = new DelegateCommand(delegate
				{
					OnClickEquipment(candidateVm.Id, propTypeId);
				});
				candidateVm.SelectCommand = new DelegateCommand(delegate
				{
					OnSelectCandidate(candidateVm);
				});
				CandidateList.Add(candidateVm);
			}
		}
	}

	/// <summary>
	/// An already selected candidate is ignored, even if it sits in the other slot. Otherwise any
	/// candidate in the current slot is freed, and then the new one takes that slot. For example,
	/// with A in slot 1, picking B for slot 2 keeps A. Picking C for slot 1 later frees A.
	/// </summary>
	private void OnSelectCandidate(CandidateItemViewModel vm)
	{
		if (vm.Selected)
		{
			return;
		}
		foreach (CandidateItemViewModel candidate in CandidateList)
		{
			if (candidate.TargetSlotId == _currentSlotId || !candidate.Selected)
			{
				candidate.TargetSlotId = 0;
				candidate.Selected = false;
			}
		}
		vm.Selected = true;
		vm.TargetSlotId = _currentSlotId;
		ShowBelowEquip = false;
		// Only slots 1 and 2 have display fields; any other slot id updates only the candidate
		// itself.
		if (_currentSlotId == 1)
		{
			Sprite1 = vm.Meta.Icon;
			Label1 = vm.Meta.DisplayName;
			SlotReady1 = true;
			_candidateVm1 = vm;
		}
		else if (_currentSlotId == 2)
		{
			Sprite2 = vm.Meta.Icon;
			Label2 = vm.Meta.DisplayName;
			SlotReady2 = true;
			_candidateVm2 = vm;
		}
	}

	/// <summary>
	/// Marks vm as the only selected row and remembers its id in UiState for the next list reply.
	/// Unless the item is at full level, it fills slot 0, clears both slot flags and requests the
	/// requirements. It also looks up the next-level SBObject.
	/// </summary>
	private void OnClickSelectItem(ItemViewModel vm)
	{
		foreach (ItemViewModel equipment in EquipmentList)
		{
			equipment.Selected = false;
		}
		vm.Selected = true;
		_selectedVm = vm;
		UiState.SelectedPropId = _selectedVm.Id;
		// Returning here leaves slot 0, the target and the candidate fields from the previous
		// item, and sends no requirement request.
		if (vm.Meta.Level >= MaxLevel)
		{
			FullLevel = true;
			return;
		}
		FullLevel = false;
		Sprite0 = vm.Meta.Icon;
		Label0 = vm.Meta.DisplayName;
		ClickCommand0 = new DelegateCommand(delegate
		{
			OnClickEquipment(vm.Id, vm.Meta.PropTypeId);
		});
		SlotReady1 = false;
		SlotReady2 = false;
		NetworkFactory.SendOperationEvent(OperationEventCode.Activity_神兵升级, vm.Id);
		if (_selectedVm != null)
		{
			// The next level is the row with the same Style and Name and Level + 1 (level 3 looks
			// for level 4); if no such row exists, the target and candidate fields stay as they
			// were.
			SBObject sBObject = MetaTable<SBObject>.ItemList.FirstOrDefault((SBObject p) => p.Style == _selectedVm.Meta.Style && p.Name == _selectedVm.Meta.Name && p.Level == _selectedVm.Meta.Level + 1);
			if (sBObject != null)
			{
				_targetProp = MetaTable<PropObject>.ItemList.FirstOrDefault((PropObject p) => p.Id == sBObject.PropTypeId);
				SpriteTarget = sBObject.Icon;
				LabelTarget = sBObject.DisplayName;
				_candidateVm1 = null;
				_candidateVm2 = null;
			}
		}
	}

	/// <summary>
	/// Opens the instance detail view only when a PropObject with that id exists; otherwise the
	/// click does nothing.
	/// </summary>
	private void OnClickEquipment(MongoDB.Bson.ObjectId id, short propId)
	{
		PropObject prop = MetaTable<PropObject>.ItemList.FirstOrDefault((PropObject p) => p.Id == propId);
		if (prop != null)
		{
			视图_道具实例详情.Show(id, prop, MongoDB.Bson.ObjectId.Empty, true);
		}
	}

	/// <summary>
	/// Creates the fixed commands once; ClickCommand0 is instead rebuilt on each selection, because
	/// it needs the selected item.
	/// </summary>
	protected override void OnStart()
	{
		ClickCommand1 = new DelegateCommand(OnClickCommand1);
		ClickCommand2 = new DelegateCommand(OnClickCommand2);
		CloseBelowCommand = new DelegateCommand(OnClickCloseBelowCommand);
		ClickTargetCommand = new DelegateCommand(delegate
		{
			视图_道具静态详情.Show(_targetProp);
		});
		ClickBTCommand = new DelegateCommand(delegate
		{
			视图_道具静态详情.ShowByPropType(PropType.补天);
		});
		ClickPriceCommand = new DelegateCommand(delegate
		{
			视图_道具静态详情.ShowByPropType(PropType.金币);
		});
		SubmitCommand = new DelegateCommand(OnSubmitCommand);
	}

	/// <summary>
	/// Checks in order that slot 1 is filled and that enough BT is held, showing a bubble message
	/// and stopping at the first failure. It then sends the selected item id, the slot-1 candidate
	/// id and both luck flags as Activity_跳转神兵.
	/// </summary>
	private void OnSubmitCommand()
	{
		if (_candidateVm1 == null)
		{
			视图_冒泡消息.ShowMessage("还不具备升级条件");
			return;
		}
		// With 3 held and 5 needed, the message is shown and nothing is sent.
		if (BTHasAmount < BTNeedAmount)
		{
			视图_冒泡消息.ShowMessage("补天数量不足");
			return;
		}
		if (_selectedVm != null)
		{
			NetworkFactory.SendOperationEvent(OperationEventCode.Activity_跳转神兵, _selectedVm.Id, _candidateVm1.Id, UseLuckProp, UseSuperLuckProp);
		}
	}

	private void OnClickCommand1()
	{
		_currentSlotId = 1;
		ShowBelowEquip = true;
	}

	private void OnClickCommand2()
	{
		_currentSlotId = 2;
		ShowBelowEquip = true;
	}

	/// <summary>
	/// Toggling one luck option always clears the other; clicking luck, then super luck, ends with
	/// only UseSuperLuckProp true.
	/// </summary>
	public void OnClickLuckCommand()
	{
		UseSuperLuckProp = false;
		UseLuckProp = !UseLuckProp;
	}

	public void OnClickSuperLuckCommand()
	{
		UseLuckProp = false;
		UseSuperLuckProp = !UseSuperLuckProp;
	}

	private void OnClickCloseBelowCommand()
	{
		ShowBelowEquip = false;
	}

	/// <summary>
	/// Requests a fresh item list each time the view starts showing; the reply reaches
	/// On道具_获取可升级神兵列表 through the listener registered in OnEnable.
	/// </summary>
	protected override void OnShowStart()
	{
		NetworkFactory.SendOperationEvent(OperationEventCode.Activity_获取神兵);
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
}
