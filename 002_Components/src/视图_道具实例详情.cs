/*
 * Backs a detail panel for one item instance by filling bindable fields, first from local metadata
 * and then from server replies. Show stores the instance and animal ids and calls 显示静态道具, which
 * fills the static text, Category and Part and the base gains. Show then sends a detail request.
 * While the component is enabled, three response handlers fill the dynamic text, the menu list and
 * the gain lists. Part and _meta are set by 显示静态道具 and read later by the gain handlers, so the
 * static step must come before the replies. A menu click either invokes 卸下Action or sends a menu
 * operation keyed by _id.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.视图;
using ExitGames.Client.Photon;
using Hope.Common.Code;
using Hope.Common.Meta;
using Hope.Common.Meta.Model;
using Hope.Common.Model;
using MongoDB.Bson;
using Peppermint.DataBinding;
using UnityEngine;
using UnityEngine.UI;

public class 视图_道具实例详情 : BaseViewModel<视图_道具实例详情>
{
	private bool _showBaseGain;
	public ObservableList<GainItemViewModel> BaseGain { get; set; } = new ObservableList<GainItemViewModel>();

	private bool _showSBGain;
	public ObservableList<GainItemViewModel> SBGain { get; set; } = new ObservableList<GainItemViewModel>();
	
	private bool _showXQGain;
	public ObservableList<GainItemViewModel> XQGain { get; set; } = new ObservableList<GainItemViewModel>();

	private bool _showRefineGain;
	public ObservableList<GainItemViewModel> RefineGain { get; set; } = new ObservableList<GainItemViewModel>();

	private bool _showMenu;
	public ObservableList<PropMenuItem> MenuItems { get; set; } = new ObservableList<PropMenuItem>();

	private bool _showDrop;
	private bool _showEquipment;

	private string _category = "物品";
	private string _equipmentName;
	private string _staticContent;
	private string _dynamicContent;
	private string _sprite;
	private EquipmentPartTypeCode _part;
	public ScrollRect ScrollRect;

	/// <summary>
	/// Instance id sent by DeleteProp and OnClickMenu. Only Show sets it, so after a call to 显示静态道具
	/// alone it keeps the previous value.
	/// </summary>
	private ObjectId _id;
	private PropObject _meta;
	/// <summary>
	/// ObjectId.Empty means there is no animal. It picks AnimalBaseGain over PlayerBaseGain and
	/// adds key 3 to menu operations.
	/// </summary>
	private ObjectId _animalId;
	
	/// <summary>
	/// Set from the showMenu argument. The menu becomes visible only if this is true and the server
	/// returned at least one menu code.
	/// </summary>
	public bool _willShowMenu;
	
	/// <summary>
	/// Registers the three response handlers. OnDisable removes the same three, so replies that
	/// arrive while the component is disabled are not handled.
	/// </summary>
	private void OnEnable()
	{
		NetworkFactory.AddSubEventListener(SubEventCode.道具_请求赋予神兵属性_Response, On神兵_实例增益);
		NetworkFactory.AddSubEventListener(SubEventCode.道具_请求赋予仙器属性_Response, On仙器_实例增益);
		NetworkFactory.AddSubEventListener(SubEventCode.道具_实例_详情_Response, On道具_实例_详情);
	}
    
    
	private void OnDisable()
	{
		NetworkFactory.RemoveSubEventListener(SubEventCode.道具_请求赋予神兵属性_Response, On神兵_实例增益);
		NetworkFactory.RemoveSubEventListener(SubEventCode.道具_请求赋予仙器属性_Response, On仙器_实例增益);
		NetworkFactory.RemoveSubEventListener(SubEventCode.道具_实例_详情_Response, On道具_实例_详情);
	}


	/// <summary>
	/// Parameter 1 is the dynamic text and parameter 2 is a list of menu code strings. The menu is
	/// cleared and hidden first, then rebuilt from the list.
	/// </summary>
	private void On道具_实例_详情(EventData response)
	{
		GameUtils.TryReadDic(response.Parameters, 1, out string dynamicContent);
		GameUtils.TryReadDic(response.Parameters, 2, out IList menuList);
		
		DynamicContent = dynamicContent;
		Instance.MenuItems.Clear();

		Instance.ShowMenu = false;
			
		foreach (string menu in menuList)
		{
			// vm is declared before it is assigned so the lambda captures the variable that ends
			// up holding this item, and each button passes its own item to OnClickMenu.
			PropMenuItem vm = null; vm = new PropMenuItem(menu) {ClickCommand = new DelegateCommand(() => Instance.OnClickMenu(vm))};
			Instance.MenuItems.Add(vm);
		}
			
		if (Instance.MenuItems.Count > 0 && _willShowMenu)
		{
			Instance.ShowMenu = true;
		}
	}
	
	/// <summary>
	/// Parameter 1 holds the IntItem gains and parameter 2 the refine gains. A gain whose Id has no
	/// GainObject, or whose DisplayName is "未知", is skipped. Every kept gain gets a full bar and
	/// Perfect whatever its value.
	/// </summary>
	private void On仙器_实例增益(EventData response)
	{
		XQGain.Clear();
		ShowXQGain = false;

		GameUtils.TryReadDic(response.Parameters, 1, out IList gain);
		GameUtils.TryReadDic(response.Parameters, 2, out IList refine);
		
		foreach (IntItem item in gain)
		{
			byte key = item.Id;
			int value = item.V;
			var gainMeta = MetaTable<GainObject>.ItemList.FirstOrDefault(p => p.Id == key);
			if (gainMeta == null) continue;
			if (gainMeta.DisplayName == "未知")
			{
				continue;
			}
				
			GainItemViewModel vm = new GainItemViewModel(gainMeta, value);
			vm.ProgressBar = 1;
			vm.Perfect = true;
			XQGain.Add(vm);
		}

		if (XQGain.Count > 0)
		{
			ShowXQGain = true;
		}
		
		RefineGain.Clear();
			
		foreach (IntItem item in refine)
		{
			byte key = item.Id;
			int value = item.V;
			var gainMeta = MetaTable<GainObject>.ItemList.FirstOrDefault(p => p.Id == key);
			if (gainMeta is null) continue;
			if (gainMeta.DisplayName == "未知")
			{
				continue;
			}
			GainItemViewModel vm = new GainItemViewModel(gainMeta, value);
		
			// Finds the refine ranges for the Part set in 显示静态道具. When no RefineAttributeObject or
			// range matches, the entry is left out instead of shown without a bar.
			var refineMeta = MetaTable<RefineAttributeObject>.ItemList.FirstOrDefault(p => p.Part == Part);
			var refineItemMeta = refineMeta?.RefineRanges.FirstOrDefault(p => p.Gain.Id == gainMeta.Id);
			
			if (refineItemMeta != null)
			{
				// Ratio of value to HighMax. Value 40 with HighMax 50 gives 0.8 and is Perfect,
				// while 39 gives 0.78 and is not.
				vm.ProgressBar = (float)value / refineItemMeta.HighMax;
				
				if (vm.ProgressBar >= 0.8)
				{
					vm.Perfect = true;
				}
				else
				{
					vm.Perfect = false;
				}

				RefineGain.Add(vm);
			}
		}
		if (RefineGain.Count > 0)
		{
			ShowRefineGain = true;
		}
		
		// Finds the menu item whose code matches GuideManager.RelatedInfo and hands it to the
		// guide along with the scroll view. It only finds one if the detail reply has already
		// filled MenuItems.
		var guideTarget = Instance.MenuItems.FirstOrDefault(p => p.MenuCode.ToString() == GuideManager.RelatedInfo);
		if (guideTarget != null)
			GuideManager.Instance.On新手指引_Callback(Instance.ScrollRect, guideTarget);
	}

	/// <summary>
	/// Works like the 仙器 handler, except that gains are scaled against the SBObject for this item
	/// and ShowRefineGain is cleared up front. A gain is shown only if an SBObject and a matching
	/// range exist.
	/// </summary>
	private void On神兵_实例增益(EventData response)
	{
		SBGain.Clear();
		ShowSBGain = false;
		ShowRefineGain = false;

		GameUtils.TryReadDic(response.Parameters, 1, out IList gain);
		GameUtils.TryReadDic(response.Parameters, 2, out IList refine);
		
		foreach (IntItem item in gain)
		{
			byte key = item.Id;
			int value = item.V;
			var gainMeta = MetaTable<GainObject>.ItemList.FirstOrDefault(p => p.Id == key);
			if (gainMeta is null) continue;
			if (gainMeta.DisplayName == "未知")
			{
				continue;
			}
			GainItemViewModel vm = new GainItemViewModel(gainMeta, value);
		
			// _meta comes from the last 显示静态道具 call, so the ranges belong to the item last shown.
			var sbMeta = MetaTable<SBObject>.ItemList.FirstOrDefault(p => p.PropTypeId == _meta.Id);
			if (sbMeta != null)
			{
				var innerMeta =
					sbMeta.GainRanges.FirstOrDefault(p => p.Gain == gainMeta);
				if (innerMeta != null)
				{
					// Value 12 with Max 15 gives 0.8, which counts as Perfect.
					vm.ProgressBar = (float) value / innerMeta.Max;
					Debug.LogFormat("---------神兵属性:{0},v={1},Min={2},Max={3},vm.ProgressBar={4}", sbMeta.Name, value, innerMeta.Min, innerMeta.Max, vm.ProgressBar);
					if (vm.ProgressBar >= 0.8)
					{
						vm.Perfect = true;
					}
					else
					{
						vm.Perfect = false;
					}

					SBGain.Add(vm);
				}
			}
		}
		
		RefineGain.Clear();
			
		foreach (IntItem item in refine)
		{
			byte key = item.Id;
			int value = item.V;
			var gainMeta = MetaTable<GainObject>.ItemList.FirstOrDefault(p => p.Id == key);
			if (gainMeta is null) continue;
			if (gainMeta.DisplayName == "未知")
			{
				continue;
			}
			GainItemViewModel vm = new GainItemViewModel(gainMeta, value);
		
			var refineMeta = MetaTable<RefineAttributeObject>.ItemList.FirstOrDefault(p => p.Part == Part);
			var refineItemMeta = refineMeta?.RefineRanges.FirstOrDefault(p => p.Gain.Id == gainMeta.Id);
			
			if (refineItemMeta != null)
			{
				vm.ProgressBar = (float)value / refineItemMeta.HighMax;
				
				if (vm.ProgressBar >= 0.8)
				{
					vm.Perfect = true;
				}
				else
				{
					vm.Perfect = false;
				}

				RefineGain.Add(vm);
			}
		}
		if (RefineGain.Count > 0)
		{
			ShowRefineGain = true;
		}
		if (SBGain.Count > 0)
		{
			ShowSBGain = true;
		}
		
		var guideTarget = Instance.MenuItems.FirstOrDefault(p => p.MenuCode.ToString() == GuideManager.RelatedInfo);
		if (guideTarget != null)
			GuideManager.Instance.On新手指引_Callback(Instance.ScrollRect, guideTarget);
	}

	protected override void OnStart()
	{
	}

	protected override void OnShowStart()
	{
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

	public bool ShowBaseGain
	{
		get { return _showBaseGain; }
		set { SetProperty(ref _showBaseGain, value); }
	}

	public bool ShowSBGain
	{
		get { return _showSBGain; }
		set { SetProperty(ref _showSBGain, value); }
	}

	public bool ShowXQGain
	{
		get { return _showXQGain; }
		set { SetProperty(ref _showXQGain, value); }
	}

	public bool ShowRefineGain
	{
		get { return _showRefineGain; }
		set { SetProperty(ref _showRefineGain, value); }
	}

	public bool ShowMenu
	{
		get { return _showMenu; }
		set { SetProperty(ref _showMenu, value); }
	}

	public bool ShowDrop
	{
		get { return _showDrop; }
		set { SetProperty(ref _showDrop, value); }
	}

	public bool ShowEquipment
	{
		get { return _showEquipment; }
		set { SetProperty(ref _showEquipment, value); }
	}

	public string Category
	{
		get { return _category; }
		set { SetProperty(ref _category, value); }
	}

	public string EquipmentName
	{
		get { return _equipmentName; }
		set { SetProperty(ref _equipmentName, value); }
	}

	public string StaticContent
	{
		get { return _staticContent; }
		set { SetProperty(ref _staticContent, value); }
	}

	public string DynamicContent
	{
		get { return _dynamicContent; }
		set { SetProperty(ref _dynamicContent, value); }
	}

	public string Sprite
	{
		get { return _sprite; }
		set { SetProperty(ref _sprite, value); }
	}
	
	public EquipmentPartTypeCode Part
	{
		get { return _part; }
		set { SetProperty(ref _part, value); }
	}

	/// <summary>
	/// Sends a delete for the stored _id and hides the view.
	/// </summary>
	public void DeleteProp()
	{
		NetworkFactory.SendOperationEvent(OperationEventCode.道具_删除, _id);
		View.Hide();
	}
	
	/// <summary>
	/// The ids are stored before 显示静态道具 runs so that 处理基础属性 sees the new _animalId. The detail
	/// request is sent only after the static fields are reset, so the reply overwrites fresh state.
	/// </summary>
	public static void Show(ObjectId id, PropObject meta, ObjectId animalId = default, bool showMenu = true)
	{
		Instance._id = id;
		Instance._animalId = animalId;
		显示静态道具(meta, showMenu);
		NetworkFactory.SendOperationEvent(OperationEventCode.道具_实例_详情, _instance._id);
	}

	/// <summary>
	/// Resets every field from the metadata alone and sends nothing, so it also works for items
	/// with no instance. Part falls back to None unless an SBObject or XQObject match supplies one.
	/// </summary>
	public static void 显示静态道具(PropObject meta, bool showMenu = true)
	{
		Instance._willShowMenu = showMenu;
		Instance._meta = meta;
		Instance.View.Show();

		Instance.EquipmentName = meta.DisplayName;
		Instance.StaticContent = meta.Desc;
		Instance.DynamicContent = "";
		Instance.Sprite = meta.Icon;
		Instance.Part = EquipmentPartTypeCode.None;
		Instance.SBGain.Clear();
		Instance.XQGain.Clear();
		Instance.RefineGain.Clear();
		Instance.ShowSBGain = false;
		Instance.ShowXQGain = false;
		Instance.ShowRefineGain = false;
		Instance.处理基础属性();
		
		Instance.ShowMenu = false;
		
		if (meta.FunctionTypeName == "神兵")
		{
			var m = MetaTable<SBObject>.ItemList.FirstOrDefault(p => p.PropTypeId == meta.Id);
			if (m != null)
			{
				Instance.Part = m.Part;
				// Levels 1 to 6 map to a label. Any other level, or no matching metadata, leaves
				// Category as it was from the previous show.
				switch (m?.Level)
				{
					case 1:
						Instance.Category = "一级神兵";
						break;
					case 2:
						Instance.Category = "二级神兵";
						break;
					case 3:
						Instance.Category = "三级神兵";
						break;
					case 4:
						Instance.Category = "四级神兵";
						break;
					case 5:
						Instance.Category = "五级神兵";
						break;
					case 6:
						Instance.Category = "六级神兵";
						break;
				}
			}
		}
		else if (meta.FunctionTypeName == "仙器")
		{
			var m = MetaTable<XQObject>.ItemList.FirstOrDefault(p => p.PropTypeId == meta.Id);
			if (m != null)
			{
				Instance.Part = m.Part;
				switch (m?.Level)
				{
					case 1:
						Instance.Category = "一阶仙器";
						break;
					case 2:
						Instance.Category = "二阶仙器";
						break;
					case 3:
						Instance.Category = "三阶仙器";
						break;
					case 4:
						Instance.Category = "四阶仙器";
						break;
					case 5:
						Instance.Category = "五阶仙器";
						break;
					case 6:
						Instance.Category = "六阶仙器";
						break;
				}
			}
		}
		else if (meta.FunctionTypeName == "普通武器")
		{
			Instance.Category = "普通武器";
		}
		else if (!string.IsNullOrEmpty(meta.Category1))
			Instance.Category = meta.Category1;
			

		else
		{
			Instance.Category = "物品";
		}

		// Only the "物品" category hides the equipment section, including when Category1 itself
		// equals "物品".
		if (Instance.Category == "物品")
		{
			Instance.ShowEquipment = false;
		}
		else
		{
			Instance.ShowEquipment = true;
		}
		
	}

	/// <summary>
	/// Rebuilds BaseGain from EquipmentObject metadata with the same Id as _meta. This applies only
	/// when the function type is "普通装备", and the list stays empty and hidden otherwise.
	/// </summary>
	private void 处理基础属性()
	{
		BaseGain.Clear();
		ShowBaseGain = false;

		if (_meta.FunctionTypeName != "普通装备")
		{
			return;
		}
		
		var equipmentObject = MetaTable<EquipmentObject>.ItemList.FirstOrDefault(p => p.Id == _meta.Id);
		if (equipmentObject == null)
		{
			return;
		}
		
		List<IntItem> baseGainDatas = new List<IntItem>();
		
		// Animal gear shows AnimalBaseGain and player gear shows PlayerBaseGain, chosen by whether
		// Show received an animal id.
		if (_animalId != ObjectId.Empty)
		{
			baseGainDatas.AddRange(equipmentObject.AnimalBaseGain);
		}
		else
		{
			baseGainDatas.AddRange(equipmentObject.PlayerBaseGain);
		}
	
		foreach (var item in baseGainDatas)
		{
			var gainVm = new GainItemViewModel(MetaTable<GainObject>.ItemList.FirstOrDefault(p => p.Id == item.Id), item.V);
			BaseGain.Add(gainVm);
		}
		
		if (BaseGain.Count > 0)
		{
			ShowBaseGain = true;
		}
	}
	
	/// <summary>
	/// Menu entry bound to one button. It implements the guide target interface so the gain
	/// handlers can pass it to the guide. Rect and ButtonRect are set without change notification.
	/// </summary>
	public class PropMenuItem : BindableObject, GuideManager.IGuideTarget
	{
		private ICommand _clickCommand;
		public ICommand ClickCommand
		{
			get { return _clickCommand; }
			set { SetProperty(ref _clickCommand, value); }
		}

		private string _menuCode;
		public string MenuCode
		{
			get { return _menuCode; }
			set { SetProperty(ref _menuCode, value); }
		}

		private RectTransform _rect;
		public RectTransform Rect
		{
			get
			{
				return _rect;
			}
			set
			{
				_rect = value;
			}
		}

		private RectTransform _buttonRect;
		public RectTransform ButtonRect
		{
			get
			{
				return _buttonRect;
			}
			set
			{
				_buttonRect = value;
			}
		}
		
		public PropMenuItem(string menuCode)
		{
			MenuCode = menuCode;
		}
	}
	
	/// <summary>
	/// The 视图_武将背包 view is hidden on every click, before the menu code is checked.
	/// </summary>
	private void OnClickMenu(PropMenuItem vm)
	{
		BaseViewModel<视图_武将背包>.Instance.View.Hide();
		
		// "卸下" is handled on the client. It passes the current Part to 卸下Action and sends no
		// operation.
		if (vm.MenuCode == "卸下")
		{
			卸下Action?.Invoke(Part);
			View.Hide();
			return;
		}

		// The operation keys are 1 for the instance id and 2 for the menu code. Key 3 for the
		// animal id is added only when Show received one.
		Dictionary<byte, object> dic = new Dictionary<byte, object>();
		dic.Add(1, _id);
		dic.Add(2, vm.MenuCode);

		if (_animalId != ObjectId.Empty)
		{
			dic.Add(3, _animalId);
			Debug.LogFormat("_animalId is " + _animalId.ToString());
		}
		
		NetworkFactory.SendOperationEventByDic(OperationEventCode.道具_操作菜单, dic);
		View.Hide();
	}

	/// <summary>
	/// Assigned from outside. If it is null, choosing "卸下" only hides the view.
	/// </summary>
	public System.Action<EquipmentPartTypeCode> 卸下Action;
	
}
