/*
 * Shows one piece of equipment in a detail panel, along with the two side items attached to it and
 * their refine gains. Show stores the equipment meta and owner id, clears all side sections, fills
 * the base equipment fields and then shows the view. OnShowStart sends a request keyed by the
 * equipment part, and the response handler fills the gemstone fields and the four side gain lists.
 * The commands hide the view and then either send an unload request or open another view or node.
 * Every path reads _zbMeta.Part, so Show must have run first.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts;
using Assets.Scripts.视图;
using ExitGames.Client.Photon;
using Hope.Common;
using Hope.Common.Code;
using Hope.Common.Meta.Model;
using Hope.Common.Meta;
using Hope.Common.Model;
using Hope.Common.Protocol;
using MongoDB.Bson;
using Peppermint.DataBinding;

public class 视图_装备库 : BaseViewModel<视图_装备库>
{
	private ICommand _zbUpCommand;

	private ICommand _zbRefineCommand;

	private ICommand _sbUpCommand;

	private ICommand _sbDownCommand;

	private ICommand _xqUpCommand;

	private ICommand _xqDownCommand;

	private string _zbSprite;

	private string _zbName;

	private byte _zbLevel;

	private string _sbSprite;

	private string _sbName;

	private string _sbLevel;

	private GemstoneTypeCode _gemstoneType;

	private int _gemstoneLevel;

	private string _xqSprite;

	private string _xqName;

	private string _xqLevel;

	private bool _hasSB = false;

	private bool _hasXQ = false;

	private bool _hasSBLH = false;

	private bool _hasXQLH = false;

	private string _title;

	private PropObject _meta;

	/// <summary>
	/// ObjectId.Empty selects the player-side opcodes, base gains and view text; any other value
	/// selects the animal-side ones. The value is only ever compared with Empty.
	/// </summary>
	private ObjectId _animalId;

	/// <summary>
	/// Set only by Show. Its Part is sent as the byte payload of every request and keys the
	/// gemstone type and refine range lookups, so it must be non-null before any handler or command
	/// runs.
	/// </summary>
	private EquipmentObject _zbMeta;

	/// <summary>
	/// Bound lists: each fill method clears its list before refilling, so entries from a previous
	/// equipment never mix with new ones.
	/// </summary>
	public ObservableList<GainItemViewModel> ZBGain { get; set; } = new ObservableList<GainItemViewModel>();


	public ObservableList<GainItemViewModel> SBGain { get; set; } = new ObservableList<GainItemViewModel>();


	public ObservableList<GainItemViewModel> XQGain { get; set; } = new ObservableList<GainItemViewModel>();


	public ObservableList<GainItemViewModel> SBRefineGains { get; set; } = new ObservableList<GainItemViewModel>();


	public ObservableList<GainItemViewModel> XQRefineGains { get; set; } = new ObservableList<GainItemViewModel>();


	private void OnEnable()
	{
		// Both response codes go to one handler, so it cannot tell which request was answered;
		// OnDisable removes exactly these two registrations so that re-enabling does not register
		// the handler twice.
		NetworkFactory.AddSubEventListener(SubEventCode.EVENT_RESPONSE_EQUIPMENT, On武将_装备库);
		NetworkFactory.AddSubEventListener(SubEventCode.EVENT_RESPONSE_PLAYEREQUIPMENT, On武将_装备库);
	}

	private void OnDisable()
	{
		NetworkFactory.RemoveSubEventListener(SubEventCode.EVENT_RESPONSE_EQUIPMENT, On武将_装备库);
		NetworkFactory.RemoveSubEventListener(SubEventCode.EVENT_RESPONSE_PLAYEREQUIPMENT, On武将_装备库);
	}

	private void On武将_装备库(EventData response)
	{
		// Parameter keys 1–7 carry side item prop ids, gain lists, refine lists and gemstone
		// level; a list that comes back null makes its helper leave that section hidden and empty.
		response.Parameters.TryReadDic<short>(1, out var sbPropId);
		response.Parameters.TryReadDic<short>(2, out var xqPropId);
		response.Parameters.TryReadDic<IList>(3, out var sbGains);
		response.Parameters.TryReadDic<IList>(4, out var xqGains);
		response.Parameters.TryReadDic<IList>(5, out var sbRefineGains);
		response.Parameters.TryReadDic<IList>(6, out var xqRefineGains);
		response.Parameters.TryReadDic<int>(7, out var gemstoneLevel);
		GemstoneLevel = gemstoneLevel;
		// The gemstone type is derived from the stored equipment part, not read from the response.
		GemstoneType = CommonTools.GetGemstoneByPart(_zbMeta.Part);
		处理神兵(sbPropId, sbGains);
		处理仙器(xqPropId, xqGains);
		处理神兵炼化(sbRefineGains);
		处理仙器炼化(xqRefineGains);
	}

	private void 处理神兵(short propId, IList gains)
	{
		// Reset first, so an unknown prop id or an empty gain list returns with the section hidden
		// and cleared rather than showing stale data.
		HasSB = false;
		SBGain.Clear();
		SBObject sbMeta = MetaTable<SBObject>.ItemList.FirstOrDefault((SBObject p) => p.PropTypeId == propId);
		if (sbMeta == null)
		{
			return;
		}
		if (gains == null || gains.Count == 0)
		{
			return;
		}
		HasSB = true;
		SBName = sbMeta.Name;
		SBLevel = sbMeta.DisplayName;
		SBSprite = sbMeta.Icon;
		// Each element is cast to IntItem; an element of another type throws InvalidCastException
		// and stops the loop.
		foreach (IntItem gain in gains)
		{
			byte id = gain.Id;
			int v = gain.V;
			GainObject gainMeta = MetaTable<GainObject>.ItemList.FirstOrDefault((GainObject p) => p.Id == id);
			// Gains with no matching GainObject, or whose DisplayName is "未知", are dropped.
			if (!(gainMeta == null) && !(gainMeta.DisplayName == "未知"))
			{
				GainItemViewModel gainItemViewModel = new GainItemViewModel(gainMeta, v);
				// Only gains that have a range in this item's GainRanges are shown. ProgressBar is
				// v / Max; for example v 40 and Max 50 give 0.8, which reaches the 0.8 threshold
				// and sets Perfect.
				GainRange gainRange = sbMeta.GainRanges.FirstOrDefault((GainRange p) => p.Gain == gainMeta);
				if (gainRange != null)
				{
					gainItemViewModel.ProgressBar = (float)v / (float)gainRange.Max;
					if (gainItemViewModel.ProgressBar >= 0.8f)
					{
						gainItemViewModel.Perfect = true;
					}
					else
					{
						gainItemViewModel.Perfect = false;
					}
					SBGain.Add(gainItemViewModel);
				}
			}
		}
	}

	/// <summary>
	/// Follows the same filtering as 处理神兵, but ProgressBar is fixed at 1, so every entry kept is
	/// marked Perfect; the range lookup only decides whether an entry is kept.
	/// </summary>
	private void 处理仙器(short propId, IList gains)
	{
		HasXQ = false;
		XQGain.Clear();
		XQObject xqMeta = MetaTable<XQObject>.ItemList.FirstOrDefault((XQObject p) => p.PropTypeId == propId);
		if (xqMeta == null)
		{
			return;
		}
		if (gains == null || gains.Count == 0)
		{
			return;
		}
		HasXQ = true;
		XQName = xqMeta.Name;
		XQLevel = xqMeta.DisplayName;
		XQSprite = xqMeta.Icon;
		foreach (IntItem gain in gains)
		{
			byte id = gain.Id;
			int v = gain.V;
			GainObject gainMeta = MetaTable<GainObject>.ItemList.FirstOrDefault((GainObject p) => p.Id == id);
			if (!(gainMeta == null) && !(gainMeta.DisplayName == "未知"))
			{
				GainItemViewModel gainItemViewModel = new GainItemViewModel(gainMeta, v);
				if (xqMeta.GainRanges.FirstOrDefault((GainRange p) => p.Gain == gainMeta) != null)
				{
					gainItemViewModel.ProgressBar = 1f;
					if (gainItemViewModel.ProgressBar >= 0.8f)
					{
						gainItemViewModel.Perfect = true;
					}
					else
					{
						gainItemViewModel.Perfect = false;
					}
					XQGain.Add(gainItemViewModel);
				}
			}
		}
	}

	/// <summary>
	/// HasSBLH turns true as soon as the list is non-empty, even if every entry is later filtered
	/// out. Nothing here sets Perfect.
	/// </summary>
	private void 处理神兵炼化(IList gains)
	{
		HasSBLH = false;
		SBRefineGains.Clear();
		if (gains == null || gains.Count == 0)
		{
			return;
		}
		HasSBLH = true;
		foreach (IntItem gain in gains)
		{
			byte id = gain.Id;
			int v = gain.V;
			GainObject gainMeta = MetaTable<GainObject>.ItemList.FirstOrDefault((GainObject p) => p.Id == id);
			if (!(gainMeta == null) && !(gainMeta.DisplayName == "未知"))
			{
				GainItemViewModel gainItemViewModel = new GainItemViewModel(gainMeta, v);
				// The refine table row is picked by the current equipment part and then by gain
				// id; if either is missing, refineRange is null and the entry is skipped.
				RefineRange refineRange = MetaTable<RefineAttributeObject>.ItemList.FirstOrDefault((RefineAttributeObject p) => p.Part == _zbMeta.Part)?.RefineRanges.FirstOrDefault((RefineRange p) => p.Gain.Id == gainMeta.Id);
				if (refineRange != null)
				{
					// For example v 30 and HighMax 60 give a ProgressBar of 0.5.
					gainItemViewModel.ProgressBar = (float)v / (float)refineRange.HighMax;
					SBRefineGains.Add(gainItemViewModel);
				}
			}
		}
	}

	/// <summary>
	/// Mirrors 处理神兵炼化 for the second refine list, using the same part-based RefineAttributeObject
	/// lookup.
	/// </summary>
	private void 处理仙器炼化(IList gains)
	{
		HasXQLH = false;
		XQRefineGains.Clear();
		if (gains == null || gains.Count == 0)
		{
			return;
		}
		HasXQLH = true;
		foreach (IntItem gain in gains)
		{
			byte id = gain.Id;
			int v = gain.V;
			GainObject gainMeta = MetaTable<GainObject>.ItemList.FirstOrDefault((GainObject p) => p.Id == id);
			if (!(gainMeta == null) && !(gainMeta.DisplayName == "未知"))
			{
				GainItemViewModel gainItemViewModel = new GainItemViewModel(gainMeta, v);
				RefineRange refineRange = MetaTable<RefineAttributeObject>.ItemList.FirstOrDefault((RefineAttributeObject p) => p.Part == _zbMeta.Part)?.RefineRanges.FirstOrDefault((RefineRange p) => p.Gain.Id == gainMeta.Id);
				if (refineRange != null)
				{
					gainItemViewModel.ProgressBar = (float)v / (float)refineRange.HighMax;
					XQRefineGains.Add(gainItemViewModel);
				}
			}
		}
	}

	protected override void OnStart()
	{
		// Creates the bound commands once at start; each one then dispatches on _animalId when it
		// is invoked.
		ZBUpCommand = new DelegateCommand(装备升级);
		ZBRefineCommand = new DelegateCommand(装备炼化);
		SBUpCommand = new DelegateCommand(神兵装备);
		SBDownCommand = new DelegateCommand(神兵卸下);
		XQUpCommand = new DelegateCommand(仙器装备);
		XQDownCommand = new DelegateCommand(仙器卸下);
	}

	/// <summary>
	/// Sends the gemstone request for the current part; this class registers no listener for its
	/// reply.
	/// </summary>
	public void 点击宝石()
	{
		if (_animalId != ObjectId.Empty)
		{
			NetworkFactory.SendOperationEvent(OperationEventCode.OPERATION_REQUEST_ANIMALGEMSTONE, (byte)_zbMeta.Part);
		}
		else
		{
			NetworkFactory.SendOperationEvent(OperationEventCode.OPERATION_REQUEST_PLAYERGEMSTONE, (byte)_zbMeta.Part);
		}
	}

	private void 仙器卸下()
	{
		// The view is hidden before the unload request is sent; no local state is cleared here, so
		// the next Show refreshes everything.
		View.Hide(true);
		if (_animalId != ObjectId.Empty)
		{
			NetworkFactory.SendOperationEvent(OperationEventCode.OPERATION_REQUEST_UNLOADANIMALXQ, (byte)_zbMeta.Part);
		}
		else
		{
			NetworkFactory.SendOperationEvent(OperationEventCode.OPERATION_REQUEST_UNLOADXQ, (byte)_zbMeta.Part);
		}
	}

	private void 仙器装备()
	{
		View.Hide(true);
		if (_animalId != ObjectId.Empty)
		{
			// The animal branch takes the name and id from UiState.SelectedAnimal, not from
			// _animalId. The title strings embed rich-text color tags, and the type and part are
			// passed on so the backpack view can filter.
			视图_武将背包.Show("武将<color=orange>" + UiState.SelectedAnimal.AnimalName + "</color>可用的", "<color=orange>" + EquipmentTypeCode.XQ.ToString() + "</color> <color=orange>" + _zbMeta.Part.ToString() + "</color>", EquipmentTypeCode.XQ, _zbMeta.Part, UiState.SelectedAnimal.Id);
		}
		else
		{
			视图_武将背包.Show("角色<color=orange>" + HeroManager.HeroName + "</color>可用的", "<color=orange>" + EquipmentTypeCode.XQ.ToString() + "</color> <color=orange>" + _zbMeta.Part.ToString() + "</color>", EquipmentTypeCode.XQ, _zbMeta.Part, ObjectId.Empty);
		}
	}

	private void 神兵卸下()
	{
		View.Hide(true);
		if (_animalId != ObjectId.Empty)
		{
			NetworkFactory.SendOperationEvent(OperationEventCode.OPERATION_REQUEST_UNLOADANIMALSB, (byte)_zbMeta.Part);
		}
		else
		{
			NetworkFactory.SendOperationEvent(OperationEventCode.OPERATION_REQUEST_UNLOADSB, (byte)_zbMeta.Part);
		}
	}

	private void 神兵装备()
	{
		View.Hide(true);
		if (_animalId != ObjectId.Empty)
		{
			// Same as 仙器装备 except it passes EquipmentTypeCode.SB.
			视图_武将背包.Show("武将<color=orange>" + UiState.SelectedAnimal.AnimalName + "</color>可用的", "<color=orange>" + EquipmentTypeCode.SB.ToString() + "</color> <color=orange>" + _zbMeta.Part.ToString() + "</color>", EquipmentTypeCode.SB, _zbMeta.Part, UiState.SelectedAnimal.Id);
		}
		else
		{
			视图_武将背包.Show("角色<color=orange>" + HeroManager.HeroName + "</color>可用的", "<color=orange>" + EquipmentTypeCode.SB.ToString() + "</color> <color=orange>" + _zbMeta.Part.ToString() + "</color>", EquipmentTypeCode.SB, _zbMeta.Part, ObjectId.Empty);
		}
	}

	private void 装备炼化()
	{
		View.Hide(true);
		if (_animalId != ObjectId.Empty)
		{
			// Opens the refine node under the owner-specific graph; the node names differ only by
			// owner prefix.
			GraphNodeLoader.LoadNode("武将", "武将装备炼化");
		}
		else
		{
			GraphNodeLoader.LoadNode("角色", "角色装备炼化");
		}
	}

	private void 装备升级()
	{
		View.Hide(true);
		if (_animalId != ObjectId.Empty)
		{
			GraphNodeLoader.LoadNode("武将", "武将装备升级");
		}
		else
		{
			GraphNodeLoader.LoadNode("角色", "角色装备升级");
		}
	}

	protected override void OnShowStart()
	{
		if (_animalId != ObjectId.Empty)
		{
			// This request is what triggers On武将_装备库, which relies on the listeners added in
			// OnEnable being active by the time the reply arrives.
			NetworkFactory.SendOperationEvent(OperationEventCode.OPERATION_REQUEST_EQUIPMENT, (byte)_zbMeta.Part);
		}
		else
		{
			NetworkFactory.SendOperationEvent(OperationEventCode.OPERATION_REQUEST_PLAYEREQUIPMENT, (byte)_zbMeta.Part);
		}
	}

	protected override void OnShowFinished()
	{
		GuideManager.ShowGuide(3);
	}

	protected override void OnHideStart()
	{
	}

	protected override void OnHideFinished()
	{
	}

	public ICommand ZBUpCommand
	{
		get
		{
			return _zbUpCommand;
		}
		set
		{
			// SetProperty receives the property name as a string, which must match the bound name
			// exactly for change notification to reach the view.
			SetProperty(ref _zbUpCommand, value, "ZBUpCommand");
		}
	}

	public ICommand ZBRefineCommand
	{
		get
		{
			return _zbRefineCommand;
		}
		set
		{
			SetProperty(ref _zbRefineCommand, value, "ZBRefineCommand");
		}
	}

	public ICommand SBUpCommand
	{
		get
		{
			return _sbUpCommand;
		}
		set
		{
			SetProperty(ref _sbUpCommand, value, "SBUpCommand");
		}
	}

	public ICommand SBDownCommand
	{
		get
		{
			return _sbDownCommand;
		}
		set
		{
			SetProperty(ref _sbDownCommand, value, "SBDownCommand");
		}
	}

	public ICommand XQUpCommand
	{
		get
		{
			return _xqUpCommand;
		}
		set
		{
			SetProperty(ref _xqUpCommand, value, "XQUpCommand");
		}
	}

	public ICommand XQDownCommand
	{
		get
		{
			return _xqDownCommand;
		}
		set
		{
			SetProperty(ref _xqDownCommand, value, "XQDownCommand");
		}
	}

	public string ZBSprite
	{
		get
		{
			return _zbSprite;
		}
		set
		{
			SetProperty(ref _zbSprite, value, "ZBSprite");
		}
	}

	public string ZBName
	{
		get
		{
			return _zbName;
		}
		set
		{
			SetProperty(ref _zbName, value, "ZBName");
		}
	}

	public byte ZBLevel
	{
		get
		{
			return _zbLevel;
		}
		set
		{
			SetProperty(ref _zbLevel, value, "ZBLevel");
		}
	}

	public string SBSprite
	{
		get
		{
			return _sbSprite;
		}
		set
		{
			SetProperty(ref _sbSprite, value, "SBSprite");
		}
	}

	public string SBName
	{
		get
		{
			return _sbName;
		}
		set
		{
			SetProperty(ref _sbName, value, "SBName");
		}
	}

	public string SBLevel
	{
		get
		{
			return _sbLevel;
		}
		set
		{
			SetProperty(ref _sbLevel, value, "SBLevel");
		}
	}

	public GemstoneTypeCode GemstoneType
	{
		get
		{
			return _gemstoneType;
		}
		set
		{
			SetProperty(ref _gemstoneType, value, "GemstoneType");
		}
	}

	public int GemstoneLevel
	{
		get
		{
			return _gemstoneLevel;
		}
		set
		{
			SetProperty(ref _gemstoneLevel, value, "GemstoneLevel");
		}
	}

	public string XQSprite
	{
		get
		{
			return _xqSprite;
		}
		set
		{
			SetProperty(ref _xqSprite, value, "XQSprite");
		}
	}

	public string XQName
	{
		get
		{
			return _xqName;
		}
		set
		{
			SetProperty(ref _xqName, value, "XQName");
		}
	}

	public string XQLevel
	{
		get
		{
			return _xqLevel;
		}
		set
		{
			SetProperty(ref _xqLevel, value, "XQLevel");
		}
	}

	public bool HasSB
	{
		get
		{
			return _hasSB;
		}
		set
		{
			SetProperty(ref _hasSB, value, "HasSB");
		}
	}

	public bool HasXQ
	{
		get
		{
			return _hasXQ;
		}
		set
		{
			SetProperty(ref _hasXQ, value, "HasXQ");
		}
	}

	public bool HasSBLH
	{
		get
		{
			return _hasSBLH;
		}
		set
		{
			SetProperty(ref _hasSBLH, value, "HasSBLH");
		}
	}

	public bool HasXQLH
	{
		get
		{
			return _hasXQLH;
		}
		set
		{
			SetProperty(ref _hasXQLH, value, "HasXQLH");
		}
	}

	public string Title
	{
		get
		{
			return _title;
		}
		set
		{
			SetProperty(ref _title, value, "Title");
		}
	}

	/// <summary>
	/// The equipment meta and owner id are stored before anything else because 处理基础装备 and the show
	/// callbacks read them. The side sections are cleared so the previous equipment's data is not
	/// shown while the new response is pending.
	/// </summary>
	public static void Show(string title, EquipmentObject zbMeta, ObjectId animalId)
	{
		视图_装备库.Instance._zbMeta = zbMeta;
		视图_装备库.Instance._animalId = animalId;
		视图_装备库.Instance.Title = title;
		视图_装备库.Instance.HasSB = false;
		视图_装备库.Instance.SBGain.Clear();
		视图_装备库.Instance.HasXQ = false;
		视图_装备库.Instance.XQGain.Clear();
		视图_装备库.Instance.HasSBLH = false;
		视图_装备库.Instance.HasXQLH = false;
		视图_装备库.Instance.SBRefineGains.Clear();
		视图_装备库.Instance.XQRefineGains.Clear();
		视图_装备库.Instance.处理基础装备();
		// The view is shown last, once all fields reflect the new equipment.
		视图_装备库.Instance.View.Show(true);
	}

	/// <summary>
	/// Fills the base equipment fields synchronously from meta, with no network round trip.
	/// </summary>
	private void 处理基础装备()
	{
		ZBSprite = _zbMeta.Icon;
		ZBName = _zbMeta.Name;
		// Level is cast to byte, so a level above 255 wraps around.
		ZBLevel = (byte)_zbMeta.Level;
		ZBGain.Clear();
		List<IntItem> list = new List<IntItem>();
		if (_animalId != ObjectId.Empty)
		{
			list.AddRange(_zbMeta.AnimalBaseGain);
		}
		else
		{
			list.AddRange(_zbMeta.PlayerBaseGain);
		}
		foreach (IntItem item in list)
		{
			// Unlike the side item helpers, every entry is added; FirstOrDefault gives a null
			// GainObject when no id matches, and "未知" entries are not filtered out.
			GainItemViewModel gainItemViewModel = new GainItemViewModel(MetaTable<GainObject>.ItemList.FirstOrDefault((GainObject p) => p.Id == item.Id), item.V);
			ZBGain.Add(gainItemViewModel);
		}
	}
}
