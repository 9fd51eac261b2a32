/*
 * Drives the equipment-upgrade screen: one entry per equipment part, the selected part's current
 * and next-level stats, and that part's gold and prop requirements for upgrading. OnStart builds
 * the part entries and commands, and OnShowStart restores the last selected part and asks the
 * server for the equipment list. The list response updates each entry's level data and re-selects
 * the current entry. Selecting an entry stores it in UiState, fills the current and next stat
 * lists through SetMeta, and requests that part's requirements. The requirements response then
 * sets the gold colour and rebuilds the prop rows.
 */
using Assets.Scripts;
using Assets.Scripts.视图;
using ExitGames.Client.Photon;
using Hope.Common.Code;
using Hope.Common.Meta;
using Hope.Common.Meta.Model;
using Hope.Common.Model;
using Lean.Gui;
using Peppermint.DataBinding;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class 视图_角色装备升级 : BaseViewModel<视图_角色装备升级>
{
	private string _modelName;
	public string ModelName
	{
		get => _modelName;
		set => SetProperty(ref this._modelName, value);
	}

	/// <summary>
	/// EquipmentItemViewModel
	/// </summary>
	public ObservableList<EquipmentItemViewModel> EquipmentList { get; set; } = new ObservableList<EquipmentItemViewModel>();

	/// <summary>
	/// One required-prop row. Its text is green when the owned amount covers the requirement and
	/// red otherwise, for example 3 owned against 5 needed is red. Clicking the row opens the
	/// static detail view for the prop.
	/// </summary>
	public class PropItemViewModel : BindableObject
	{
		private int _realAmount;
		private int _targetAmount;
		private string _sprite;
		private Color _textColor;
		private ICommand _clickPropMeta;

		public PropItemViewModel(PropObject meta, int realAmount, int targetAmount)
		{
			ClickPropMeta = new DelegateCommand(() =>
			{
				视图_道具静态详情.Show(meta);
			});
			Sprite = meta.Icon;
			RealAmount = realAmount;
			TargetAmount = targetAmount;
			if (RealAmount >= TargetAmount)
			{
				TextColor = Color.green;
			}
			else
			{
				TextColor = Color.red;
			}
		}

		public int RealAmount
		{
			get => _realAmount;
			set => SetProperty(ref this._realAmount, value, false);
		}

		public int TargetAmount
		{
			get => _targetAmount;
			set => SetProperty(ref this._targetAmount, value, false);
		}

		public string Sprite
		{
			get => _sprite;
			set => SetProperty(ref this._sprite, value, false);
		}

		public Color TextColor
		{
			get => _textColor;
			set => SetProperty(ref this._textColor, value, false);
		}

		public ICommand ClickPropMeta
		{
			get => _clickPropMeta;
			set => SetProperty(ref this._clickPropMeta, value, false);
		}
	}


	/// <summary>
	/// GainItemViewModel
	/// </summary>
	public ObservableList<GainItemViewModel> BaseGain { get; set; } = new ObservableList<GainItemViewModel>();
	/// <summary>
	/// GainItemViewModel
	/// </summary>
	public ObservableList<GainItemViewModel> NextBaseGain { get; set; } = new ObservableList<GainItemViewModel>();
	public ObservableList<PropItemViewModel> PropList { get; set; } = new ObservableList<PropItemViewModel>();


	/// <summary>
	/// Set only by OnClickEquipment. The upgrade methods read the part to send from this entry.
	/// </summary>
	private EquipmentItemViewModel _selectedEquipment;
	/// <summary>
	/// Current-level meta set by SetMeta. ClickCurrent opens nothing while it is null.
	/// </summary>
	private EquipmentObject _meta;   // 当前基础属性
	/// <summary>
	/// Meta for the same part at level + 1. It is null at the top level, and then ClickNext does
	/// nothing.
	/// </summary>
	private EquipmentObject _nextMeta;  // 下一个阶段的基础属性
	private int _id;
	private int _targetGold;
	private Color _goldColor;
	private bool _selected;
	private bool _hasNextLevel;
	private int _level;
	private int _nextLevel;
	private string _name;
	private string _nextName;
	private string _sprite;
	private string _nextSprite;
	private ICommand _clickCommand;
	private ICommand _clickEquipmentMeta;
	private ICommand _clickNextEquipmentMeta;

	/// <summary>
	/// Listeners are attached only while the component is enabled, so responses that arrive while
	/// it is disabled are not handled here.
	/// </summary>
	private void OnEnable()
	{
		NetworkFactory.AddSubEventListener(SubEventCode.角色_装备_列表, 角色_装备_列表);
		NetworkFactory.AddSubEventListener(SubEventCode.角色_装备_升级需求, 角色_装备_升级需求);
	}

	private void OnDisable()
	{
		NetworkFactory.RemoveSubEventListener(SubEventCode.角色_装备_列表, 角色_装备_列表);
		NetworkFactory.RemoveSubEventListener(SubEventCode.角色_装备_升级需求, 角色_装备_升级需求);
	}

	/// <summary>
	/// Response keys are 1 = owned gold, 2 = required gold, 3 = list of prop requirements. Gold
	/// turns green when owned &gt;= required, for example 100 against 150 is red.
	/// </summary>
	private void 角色_装备_升级需求(EventData response)
	{
		GameUtils.TryReadDic(response.Parameters, 1, out int real);
		GameUtils.TryReadDic(response.Parameters, 2, out int target);
		GameUtils.TryReadDic(response.Parameters, 3, out IList rItems);

		Debug.LogFormat("real={0},target={1},props={2}", real, target, rItems.Count);

		TargetGold = target;
		if (real >= TargetGold)
		{
			GoldColor = Color.green;
		}
		else
		{
			GoldColor = Color.red;
		}

		// The prop list is rebuilt from scratch on every response. Requirements whose prop id has
		// no PropObject meta are dropped silently.
		PropList.Clear();
		foreach (PropRequirementItem item in rItems)
		{
			var meta = MetaTable<PropObject>.ItemList.FirstOrDefault(p => p.Id == item.PropTypeId);
			if (meta is not null)
			{
				var vm = new PropItemViewModel(meta, item.RealAmount, item.RequirementAmount);
				PropList.Add(vm);
			}
		}
	}

	/// <summary>
	/// Each list entry is a dictionary keyed 1 = part and 2 = level. An entry is matched to a part
	/// row by part, and parts with no row are ignored. Each matched row gets the meta for that part
	/// and level.
	/// </summary>
	private void 角色_装备_列表(EventData response)
	{
		GameUtils.TryReadDic(response.Parameters, 1, out IList rItems);
		foreach (Dictionary<byte, object> item in rItems)
		{
			GameUtils.TryReadDic(item, 1, out EquipmentPartTypeCode part);
			GameUtils.TryReadDic(item, 2, out byte level);
			GameUtils.TryReadDic(item, 3, out short real);
			GameUtils.TryReadDic(item, 4, out short target);

			var vm = EquipmentList.FirstOrDefault(p => p.Part == part);

			if (vm != null)
			{
				var meta = MetaTable<EquipmentObject>.ItemList.FirstOrDefault(p => p.Part == vm.Part && p.Level == level);
				vm.SetBaseMeta(meta);
			}
		}
		// Re-selecting the highlighted row refreshes the current and next stat panels with the new
		// levels and requests fresh requirements.
		var item1 = EquipmentList.FirstOrDefault(p => p.Selected);
		if (item1 is not null)
		{
			OnClickEquipment(item1);
		}
	}

	/// <summary>
	/// Builds one row per EquipmentPartTypeCode value except 宠物. Each click command captures its
	/// own vm, because vm is declared inside the loop.
	/// </summary>
	protected override void OnStart()
	{
		EquipmentList.Clear();

		foreach (EquipmentPartTypeCode item in Enum.GetValues(typeof(EquipmentPartTypeCode)))
		{
			if (item != EquipmentPartTypeCode.宠物)
			{
				var vm = new EquipmentItemViewModel(item);
				vm.ClickCommand = new DelegateCommand(() =>
				{
					OnClickEquipment(vm);
				});

				EquipmentList.Add(vm);
			}
		}

		ClickEquipmentMeta = new DelegateCommand(ClickCurrent);
		ClickNextEquipmentMeta = new DelegateCommand(ClickNext);
	}


	/// <summary>
	/// Restores the part chosen on the previous visit from UiState. If no row matches that part,
	/// the first row is used. Nothing is selected until the list response arrives if UiState holds
	/// no part.
	/// </summary>
	protected override void OnShowStart()
	{
		var meta = UiState.SelectedPlayerEquipment;
		ModelName = HeroManager.CharacterMeta.ModelMeta.Name;

		if (meta is not null)
		{
			var item = EquipmentList.FirstOrDefault(p => p.Meta.Part == meta.Part) ?? EquipmentList.FirstOrDefault();
			OnClickEquipment(item);
		}

		NetworkFactory.SendOperationEvent(OperationEventCode.角色_装备_列表, 123);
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

	/// <summary>
	/// All rows are cleared before the new row is marked, so only one row stays selected. The
	/// choice goes into UiState so the next OnShowStart can restore it. The part is sent as a byte
	/// to request its upgrade requirements.
	/// </summary>
	protected void OnClickEquipment(EquipmentItemViewModel vm)
	{
		foreach (var item in EquipmentList)
		{
			item.Selected = false;
		}

		vm.Selected = true;
		_selectedEquipment = vm;

		UiState.SelectedPlayerEquipment = vm.Meta;
		SetMeta(vm.Meta);

		NetworkFactory.SendOperationEvent(OperationEventCode.角色_装备_升级需求, (byte)_selectedEquipment.Part);
	}

	/// <summary>
	/// from UnityEvent
	/// </summary>
	public void 升级装备()
	{
		NetworkFactory.SendOperationEvent(OperationEventCode.角色_装备_升级, (byte)_selectedEquipment.Meta.Part);
	}

	/// <summary>
	/// from UnityEvent
	/// </summary>
	public void 升十级()
	{
		NetworkFactory.SendOperationEvent(OperationEventCode.角色_装备_升十级, (byte)_selectedEquipment.Meta.Part);
	}

	#region 修饰符们

	/// <summary>
	/// Opens the equipment library titled with the hero name and part in orange rich text, passing
	/// an empty ObjectId.
	/// </summary>
	private void ClickCurrent()
	{
		if (_meta != null)
		{
			视图_装备库.Show($"<color=orange>{HeroManager.HeroName}</color>的<color=orange>{_meta.Part}</color>",
				_meta, MongoDB.Bson.ObjectId.Empty);
		}
	}

	private void ClickNext()
	{
		if (_nextMeta != null)
		{
			视图_道具静态详情.ShowPlayerEquipment(_nextMeta);
		}
	}

	/// <summary>
	/// Copies the meta's id, level, name and icon into bound properties and rebuilds BaseGain. It
	/// then looks up the next level by part and level + 1, for example part level 4 looks for level
	/// 5 of the same part. If no next level exists, only HasNextLevel changes, and the Next*
	/// properties and NextBaseGain keep their earlier values. meta must be non-null because its
	/// fields are read directly.
	/// </summary>
	public void SetMeta(EquipmentObject meta)
	{
		_meta = meta;
		Id = _meta.Id;
		Level = _meta.Level;
		Name = _meta.Name;
		Sprite = _meta.Icon;
		// 显示到界面上
		BaseGain.Clear();
		foreach (var item in meta.PlayerBaseGain)
		{
			// Gains with no matching GainObject meta are skipped, so a stat list can be shorter
			// than PlayerBaseGain.
			var baseItem = MetaTable<GainObject>.ItemList.FirstOrDefault(p => p.Id == item.Id);
			if (baseItem != null)
			{
				var baseViewModel = new GainItemViewModel(baseItem, item.V);
				BaseGain.Add(baseViewModel);
			}
		}
		// 下一级
		_nextMeta = MetaTable<EquipmentObject>.ItemList.FirstOrDefault(p => p.Level == meta.Level + 1 && p.Part == meta.Part);
		if (_nextMeta != null)
		{
			HasNextLevel = true;
			NextName = _nextMeta.Name;
			NextLevel = _nextMeta.Level;
			NextSprite = _nextMeta.Icon;
			// 显示到界面上
			NextBaseGain.Clear();
			foreach (var item in _nextMeta.PlayerBaseGain)
			{
				var baseItem = MetaTable<GainObject>.ItemList.FirstOrDefault(p => p.Id == item.Id);
				if (baseItem != null)
				{
					var baseViewModel = new GainItemViewModel(baseItem, item.V);
					NextBaseGain.Add(baseViewModel);
				}
			}
		}
		else
		{
			HasNextLevel = false;
		}
	}
	#endregion

	/// <summary>
	/// Each setter goes through SetProperty, so data-bound UI follows changes made by the handlers
	/// above.
	/// </summary>
	public int Id { get => _id; set => SetProperty(ref this._id, value); }
	public int TargetGold { get => _targetGold; set => SetProperty(ref this._targetGold, value); }
	public Color GoldColor { get => _goldColor; set => SetProperty(ref this._goldColor, value); }
	public bool Selected { get => _selected; set => SetProperty(ref this._selected, value); }
	public bool HasNextLevel { get => _hasNextLevel; set => SetProperty(ref this._hasNextLevel, value); }
	public int Level { get => _level; set => SetProperty(ref this._level, value); }
	public int NextLevel { get => _nextLevel; set => SetProperty(ref this._nextLevel, value); }
	public string Name { get => _name; set => SetProperty(ref this._name, value); }
	public string NextName { get => _nextName; set => SetProperty(ref this._nextName, value); }
	public string Sprite { get => _sprite; set => SetProperty(ref this._sprite, value); }
	public string NextSprite { get => _nextSprite; set => SetProperty(ref this._nextSprite, value); }
	public ICommand ClickCommand { get => _clickCommand; set => SetProperty(ref this._clickCommand, value); }
	public ICommand ClickEquipmentMeta { get => _clickEquipmentMeta; set => SetProperty(ref this._clickEquipmentMeta, value); }
	public ICommand ClickNextEquipmentMeta { get => _clickNextEquipmentMeta; set => SetProperty(ref this._clickNextEquipmentMeta, value); }
}
