/*
 * Drives the equipment-refining screen. OnStart builds one selectable slot per
 * EquipmentPartTypeCode except 坐骑. OnShowStart selects the slot that matches
 * UiState.SelectedPlayerEquipment, then asks the server for the equipment list. The two server
 * handlers, registered only while the component is enabled, do the rest: the list response
 * refreshes each slot's base meta and reselects the current slot, and the 炼化需求 response fills the
 * saved and unsaved gain lists, the material amounts and their colours. 炼化装备 and 保存属性 both send
 * _selectedEquipment's part, so a slot must have been selected first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts;
using Assets.Scripts.视图;
using ExitGames.Client.Photon;
using Hope.Common;
using Hope.Common.Code;
using Hope.Common.Meta;
using Hope.Common.Meta.Model;
using Hope.Common.Model;
using PathologicalGames;
using Peppermint.DataBinding;
using UnityEngine;
using Array = System.Array;

public class 视图_角色装备炼化 : BaseViewModel<视图_角色装备炼化>
{
	private string _modelName;

	/// <summary>
	/// Bound display name, set in OnShowStart from HeroManager.CharacterMeta.ModelMeta.Name.
	/// </summary>
	public string ModelName
	{
		get
		{
			return _modelName;
		}
		set
		{
			SetProperty<string>(ref _modelName, value, "ModelName");
		}
	}

	/// <summary>
	/// Registration here and removal in OnDisable keep both handlers attached only while the view
	/// is active, so a hidden view ignores these server events.
	/// </summary>
	private void OnEnable()
	{
		NetworkFactory.AddSubEventListener(SubEventCode.角色_装备_列表, 角色_装备_列表);
		NetworkFactory.AddSubEventListener(SubEventCode.角色_装备_炼化需求, 角色_装备_炼化需求);
	}

	private void OnDisable()
	{
		NetworkFactory.RemoveSubEventListener(SubEventCode.角色_装备_列表, 角色_装备_列表);
		NetworkFactory.RemoveSubEventListener(SubEventCode.角色_装备_炼化需求, 角色_装备_炼化需求);
	}

	/// <summary>
	/// Reads key 1 as CanRefine, keys 2 and 3 as the two material amounts, key 6 as SuperPrice, key
	/// 4 as the saved gain list and key 5 as the unsaved gain list.
	/// </summary>
	private void 角色_装备_炼化需求(EventData response)
	{
		bool result;
		GameUtils.TryReadDic(response.Parameters, 1, out result);
		int result2;
		GameUtils.TryReadDic(response.Parameters, 2, out result2);
		int result3;
		GameUtils.TryReadDic(response.Parameters, 3, out result3);
		int result4;
		GameUtils.TryReadDic(response.Parameters, 6, out result4);
		CanRefine = result;
		SuperPrice = result4;
		// Both lists are emptied and HasUnsaved is cleared before refilling, so a response that
		// lacks key 4 or key 5 shows an empty list rather than the previous equipment's gains.
		HasUnsaved = false;
		RefineGain.Clear();
		UnsavedGain.Clear();
		IList result5;
		if (GameUtils.TryReadDic(response.Parameters, 4, out result5) && result5 != null && result5.Count > 0)
		{
			foreach (IntItem item in result5)
			{
				// A gain Id missing from MetaTable<GainObject> is logged and skipped, so the list
				// can hold fewer rows than the payload.
				GainObject gainObject = MetaTable<GainObject>.ItemList.FirstOrDefault((GainObject p) => p.Id == item.Id);
				if (gainObject == null)
				{
					Debug.LogErrorFormat("炼化属性不存在 " + item.Id);
				}
				else
				{
					RefineGain.Add(new GainItemViewModel(gainObject.Name, gainObject.ToPanelString(item.V)));
				}
			}
		}
		IList result6;
		if (GameUtils.TryReadDic(response.Parameters, 5, out result6) && result6 != null && result6.Count > 0)
		{
			// Set as soon as key 5 has any entry, even if every entry is later skipped by the
			// lookup below.
			HasUnsaved = true;
			foreach (IntItem item2 in result6)
			{
				GainObject gainObject2 = MetaTable<GainObject>.ItemList.FirstOrDefault((GainObject p) => p.Id == item2.Id);
				if (gainObject2 == null)
				{
					Debug.LogErrorFormat("炼化属性不存在 " + item2.Id);
				}
				else
				{
					UnsavedGain.Add(new GainItemViewModel(gainObject2.Name, gainObject2.ToPanelString(item2.V)));
				}
			}
		}
		RealAmount1 = result2;
		RealAmount2 = result3;
		// The colour compares the amount against the cost field. With 高级炼化消耗 at 10, an amount of
		// 10 turns green and 9 turns red. RealAmount2 is checked against 超级炼化消耗 the same way.
		if (RealAmount1 >= 高级炼化消耗)
		{
			TextColor1 = Color.green;
		}
		else
		{
			TextColor1 = Color.red;
		}
		if (RealAmount2 >= 超级炼化消耗)
		{
			TextColor2 = Color.green;
		}
		else
		{
			TextColor2 = Color.red;
		}
	}

	/// <summary>
	/// Key 1 holds one dictionary per equipped item, with key 1 as the part and key 2 as the level.
	/// Each entry updates the slot of the same part with the EquipmentObject that matches that part
	/// and level. Entries whose part has no slot, such as 坐骑 (omitted in OnStart), are ignored.
	/// </summary>
	private void 角色_装备_列表(EventData response)
	{
		IList result;
		GameUtils.TryReadDic(response.Parameters, 1, out result);
		foreach (Dictionary<byte, object> item in result)
		{
			EquipmentPartTypeCode part;
			GameUtils.TryReadDic(item, 1, out part);
			byte level;
			GameUtils.TryReadDic(item, 2, out level);
			short value;
			GameUtils.TryReadDic(item, 3, out value);
			short value2;
			GameUtils.TryReadDic(item, 4, out value2);
			EquipmentItemViewModel equipmentItemViewModel = EquipmentList.FirstOrDefault((EquipmentItemViewModel p) => p.Part == part);
			if (equipmentItemViewModel != null)
			{
				EquipmentObject meta = MetaTable<EquipmentObject>.ItemList.FirstOrDefault((EquipmentObject p) => p.Part == equipmentItemViewModel.Part && p.Level == level);
				equipmentItemViewModel.SetBaseMeta(meta);
			}
		}
		// Reselecting the current slot pushes its meta back through OnClickEquipment, so the
		// shared UiState and the displayed fields match the refreshed list.
		EquipmentItemViewModel equipmentItemViewModel2 = EquipmentList.FirstOrDefault((EquipmentItemViewModel p) => p.Selected);
		if (equipmentItemViewModel2 != null)
		{
			OnClickEquipment(equipmentItemViewModel2);
		}
	}

	/// <summary>
	/// Builds the slot list once. The lambda captures a variable declared inside the loop, so each
	/// slot's command selects that slot and not the last one created.
	/// </summary>
	protected override void OnStart()
	{
		EquipmentList.Clear();
		Array values = Enum.GetValues(typeof(EquipmentPartTypeCode));
		foreach (EquipmentPartTypeCode equipmentPartTypeCode in values)
		{
			if (equipmentPartTypeCode != EquipmentPartTypeCode.坐骑)
			{
				EquipmentItemViewModel equipmentItemViewModel = new EquipmentItemViewModel(equipmentPartTypeCode);
				equipmentItemViewModel.ClickCommand = new DelegateCommand(delegate
				{
					OnClickEquipment(equipmentItemViewModel);
				});
				EquipmentList.Add(equipmentItemViewModel);
			}
		}
		ClickEquipmentMeta = new DelegateCommand(ClickCurrent);
		// Each of these two commands opens the static detail view for the PropObject found by a
		// fixed name.
		ClickPropMeta1 = new DelegateCommand(delegate
		{
			视图_道具静态详情.Show(MetaTable<PropObject>.ItemList.FirstOrDefault((PropObject p) => p.Name == "九彩云龙珠"));
		});
		ClickPropMeta2 = new DelegateCommand(delegate
		{
			视图_道具静态详情.Show(MetaTable<PropObject>.ItemList.FirstOrDefault((PropObject p) => p.Name == "高级九彩云龙珠"));
		});
	}

	/// <summary>
	/// Selection happens before the list request. When the response arrives, the handler reselects
	/// the same slot with updated data.
	/// </summary>
	protected override void OnShowStart()
	{
		EquipmentObject selectedPlayerEquipment = UiState.SelectedPlayerEquipment;
		ModelName = HeroManager.CharacterMeta.ModelMeta.Name;
		if (selectedPlayerEquipment != null)
		{
			// Falls back to the first slot when no slot's Meta has the remembered part.
			EquipmentItemViewModel equipmentItemViewModel = EquipmentList.FirstOrDefault((EquipmentItemViewModel p) => p.Meta.Part == selectedPlayerEquipment.Part) ?? EquipmentList.FirstOrDefault();
			OnClickEquipment(equipmentItemViewModel);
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
	/// Sends only the selected part as a byte; it throws if no slot has been selected yet.
	/// </summary>
	public void 保存属性()
	{
		NetworkFactory.SendOperationEvent(OperationEventCode.角色_装备_保存炼化属性, (byte)_selectedEquipment.Part);
	}

	/// <summary>
	/// Clears every slot's Selected flag so that exactly one slot stays selected. It also writes
	/// the meta to UiState.SelectedPlayerEquipment, which 视图_角色装备详情 reads.
	/// </summary>
	protected void OnClickEquipment(EquipmentItemViewModel vm)
	{
		foreach (EquipmentItemViewModel equipment in EquipmentList)
		{
			equipment.Selected = false;
		}
		vm.Selected = true;
		_selectedEquipment = vm;
		UiState.SelectedPlayerEquipment = vm.Meta;
		SetMeta(vm.Meta);
	}

	/// <summary>
	/// Sends the part followed by both refine flags; 设置高级炼化 keeps SuperRefine true only when
	/// EnhanceRefine is also true.
	/// </summary>
	public void 炼化装备()
	{
		NetworkFactory.SendOperationEvent(OperationEventCode.角色_装备_炼化, (byte)_selectedEquipment.Part, EnhanceRefine, SuperRefine);
	}

	/// <summary>
	/// Turning EnhanceRefine off also turns SuperRefine off, so the pair never reads false/true.
	/// </summary>
	public void 设置高级炼化(bool result)
	{
		EnhanceRefine = result;
		if (!EnhanceRefine)
		{
			SuperRefine = false;
		}
	}

	/// <summary>
	/// Toggles SuperRefine only while EnhanceRefine is on; otherwise the call does nothing.
	/// </summary>
	public void 设置超级炼化()
	{
		if (EnhanceRefine)
		{
			SuperRefine = !SuperRefine;
		}
	}

	/// <summary>
	/// Null until OnClickEquipment runs; 保存属性 and 炼化装备 dereference it.
	/// </summary>
	private EquipmentItemViewModel _selectedEquipment;

	private EquipmentObject _meta;

	private EquipmentObject _nextMeta;

	private bool _superRefine;

	private ICommand _clickPropMeta1;

	private ICommand _clickPropMeta2;

	private Color _textColor1;

	private Color _textColor2;

	private bool _enhanceRefine;

	private int _realAmount1;

	private int _realAmount2;

	/// <summary>
	/// Thresholds used only to choose TextColor1 and TextColor2 in the 炼化需求 handler.
	/// </summary>
	public int 高级炼化消耗 = 10;

	public int 超级炼化消耗 = 20;

	/// <summary>
	/// Filled in OnStart with one entry per part except 坐骑; handlers look entries up by Part.
	/// </summary>
	public ObservableList<EquipmentItemViewModel> EquipmentList { get; set; } = new ObservableList<EquipmentItemViewModel>();

	public ObservableList<GainItemViewModel> RefineGain { get; set; } = new ObservableList<GainItemViewModel>();

	public ObservableList<GainItemViewModel> UnsavedGain { get; set; } = new ObservableList<GainItemViewModel>();

	public bool SuperRefine
	{
		get
		{
			return _superRefine;
		}
		set
		{
			SetProperty<bool>(ref _superRefine, value, "SuperRefine");
		}
	}

	public bool EnhanceRefine
	{
		get
		{
			return _enhanceRefine;
		}
		set
		{
			SetProperty<bool>(ref _enhanceRefine, value, "EnhanceRefine");
		}
	}

	public ICommand ClickPropMeta1
	{
		get
		{
			return _clickPropMeta1;
		}
		set
		{
			SetProperty<ICommand>(ref _clickPropMeta1, value, "ClickPropMeta1");
		}
	}

	public ICommand ClickPropMeta2
	{
		get
		{
			return _clickPropMeta2;
		}
		set
		{
			SetProperty<ICommand>(ref _clickPropMeta2, value, "ClickPropMeta2");
		}
	}

	public Color TextColor1
	{
		get
		{
			return _textColor1;
		}
		set
		{
			SetProperty<Color>(ref _textColor1, value, "TextColor1");
		}
	}

	public Color TextColor2
	{
		get
		{
			return _textColor2;
		}
		set
		{
			SetProperty<Color>(ref _textColor2, value, "TextColor2");
		}
	}

	public int RealAmount1
	{
		get
		{
			return _realAmount1;
		}
		set
		{
			SetProperty<int>(ref _realAmount1, value, "RealAmount1");
		}
	}

	public int RealAmount2
	{
		get
		{
			return _realAmount2;
		}
		set
		{
			SetProperty<int>(ref _realAmount2, value, "RealAmount2");
		}
	}

	/// <summary>
	/// Uses the meta last passed to SetMeta, so it depends on a slot having been selected.
	/// </summary>
	private void ClickCurrent()
	{
		视图_装备库.Show("<color=orange>" + HeroManager.HeroName + "</color>的<color=orange>" + _meta.Part.ToString() + "</color>", _meta, MongoDB.Bson.ObjectId.Empty);
	}

	/// <summary>
	/// Copies the meta's Id, Level, Name and Icon into bound properties. It clears HasUnsaved until
	/// the next 炼化需求 response sets it again.
	/// </summary>
	public void SetMeta(EquipmentObject meta)
	{
		_meta = meta;
		Id = _meta.Id;
		Level = _meta.Level;
		Name = _meta.Name;
		Sprite = _meta.Icon;
		HasUnsaved = false;
	}

	private int _id;

	private int _targetGold;

	private Color _goldColor;

	private bool _selected;

	private int _superPrice;

	private bool _canRefine;

	private bool _hasUnsaved;

	private int _level;

	private int _nextLevel;

	private string _name;

	private string _sprite;

	private ICommand _clickCommand;

	private ICommand _clickEquipmentMeta;

	public int Id
	{
		get
		{
			return _id;
		}
		set
		{
			SetProperty<int>(ref _id, value, "Id");
		}
	}

	public int TargetGold
	{
		get
		{
			return _targetGold;
		}
		set
		{
			SetProperty<int>(ref _targetGold, value, "TargetGold");
		}
	}

	public Color GoldColor
	{
		get
		{
			return _goldColor;
		}
		set
		{
			SetProperty<Color>(ref _goldColor, value, "GoldColor");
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
			SetProperty<bool>(ref _selected, value, "Selected");
		}
	}

	public int SuperPrice
	{
		get
		{
			return _superPrice;
		}
		set
		{
			SetProperty<int>(ref _superPrice, value, "SuperPrice");
		}
	}

	public bool CanRefine
	{
		get
		{
			return _canRefine;
		}
		set
		{
			SetProperty<bool>(ref _canRefine, value, "CanRefine");
		}
	}

	public bool HasUnsaved
	{
		get
		{
			return _hasUnsaved;
		}
		set
		{
			SetProperty<bool>(ref _hasUnsaved, value, "HasUnsaved");
		}
	}

	public int Level
	{
		get
		{
			return _level;
		}
		set
		{
			SetProperty<int>(ref _level, value, "Level");
		}
	}

	public int NextLevel
	{
		get
		{
			return _nextLevel;
		}
		set
		{
			SetProperty<int>(ref _nextLevel, value, "NextLevel");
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
			SetProperty<string>(ref _name, value, "Name");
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
			SetProperty<string>(ref _sprite, value, "Sprite");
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
			SetProperty<ICommand>(ref _clickCommand, value, "ClickCommand");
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
			SetProperty<ICommand>(ref _clickEquipmentMeta, value, "ClickEquipmentMeta");
		}
	}

	/// <summary>
	/// One row of the gain lists: the gain's name plus the value text produced by
	/// GainObject.ToPanelString.
	/// </summary>
	public class GainItemViewModel : BindableObject
	{
		private string _name;

		private string _gainValue;

		public GainItemViewModel(string name, string v)
		{
			Name = name;
			GainValue = v;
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

		public string GainValue
		{
			get
			{
				return _gainValue;
			}
			set
			{
				SetProperty(ref _gainValue, value, "GainValue", false);
			}
		}
	}
}
