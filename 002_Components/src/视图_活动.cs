/*
 * Shows a list of activities and five reward tiers driven by a score. Each time the view starts
 * showing it sends operation event 2700. 活动_列表, subscribed under sub event 2700 only between
 * OnEnable and OnDisable, clears and rebuilds ItemList from a response and sets the score,
 * progress, active-day count and the five reward statuses. Each ItemViewModel holds one activity's
 * data and two commands that route back to this view: one sends event 2703 with the activity type,
 * the other opens 视图_活动详情 from the local meta table. Reward buttons send event 2702 with their
 * tier number.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ExitGames.Client.Photon;
using Hope.Common;
using Hope.Common.Code;
using Hope.Common.Meta;
using Hope.Common.Meta.Model;
using Peppermint.DataBinding;
using UnityEngine;
using UnityEngine.UI;

public class 视图_活动 : BaseViewModel<视图_活动>
{
	/// <summary>
	/// Per-tier state: 未满足 when the score is below the tier's threshold, 可领取 when it is reached and
	/// the tier's flag is false, 已领取 when the flag is true; UpdateAwardStatus chooses among these.
	/// </summary>
	public enum AwardCode : byte
	{
		未满足,
		可领取,
		已领取
	}

	/// <summary>
	/// Bindable row for one activity, filled by Setup from a byte-keyed dictionary and also handed
	/// to GuideManager as a guide target.
	/// </summary>
	public class ItemViewModel : BindableObject, GuideManager.IGuideTarget
	{
		private string _sprite;

		public byte ActivityType;

		public string _name;

		public string _tag1;

		public string _tag2;

		private RectTransform _rect;

		private RectTransform _buttonRect;

		private ICommand _clickCommand;

		private ICommand _showDetailCommand;

		private bool _available;

		private bool _supportCrossServer;

		private string _unAvailableAlert;

		private string _shortDesc;

		/// <summary>
		/// Reads keys 1–8 of one list entry: 1 activity type, 2 and 3 tags, 4 availability, 5 alert
		/// text, 6 name, 7 sprite, 8 short description. Tags, availability and alert are assigned
		/// only when their read succeeds, so a missing key keeps the earlier value; name, sprite
		/// and short description are assigned whatever the read produced.
		/// </summary>
		public void Setup(Dictionary<byte, object> data)
		{
			GameUtils.TryReadDic<byte>(data, 1, out ActivityType);
			string tag1;
			if (GameUtils.TryReadDic<string>(data, 2, out tag1))
			{
				Tag1 = tag1;
			}
			string tag2;
			if (GameUtils.TryReadDic<string>(data, 3, out tag2))
			{
				Tag2 = tag2;
			}
			bool available;
			if (GameUtils.TryReadDic<bool>(data, 4, out available))
			{
				Available = available;
			}
			string unAvailableAlert;
			if (GameUtils.TryReadDic<string>(data, 5, out unAvailableAlert))
			{
				UnAvailableAlert = unAvailableAlert;
			}
			GameUtils.TryReadDic<string>(data, 6, out var name);
			GameUtils.TryReadDic<string>(data, 7, out var sprite);
			GameUtils.TryReadDic<string>(data, 8, out var shortDesc);
			Sprite = sprite;
			Name = name;
			ShortDesc = shortDesc;
		}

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

		public ICommand ClickCommand
		{
			get
			{
				return _clickCommand;
			}
			set
			{
				SetProperty(ref _clickCommand, value, "ClickCommand");
			}
		}

		public ICommand ShowDetailCommand
		{
			get
			{
				return _showDetailCommand;
			}
			set
			{
				SetProperty(ref _showDetailCommand, value, "ShowDetailCommand");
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
				SetProperty(ref _name, value, "Name");
			}
		}

		public string Tag1
		{
			get
			{
				return _tag1;
			}
			set
			{
				SetProperty(ref _tag1, value, "Tag1");
			}
		}

		public string Tag2
		{
			get
			{
				return _tag2;
			}
			set
			{
				SetProperty(ref _tag2, value, "Tag2");
			}
		}

		public bool Available
		{
			get
			{
				return _available;
			}
			set
			{
				SetProperty(ref _available, value, "Available");
			}
		}

		public bool SupportCrossServer
		{
			get
			{
				return _supportCrossServer;
			}
			set
			{
				SetProperty(ref _supportCrossServer, value, "SupportCrossServer");
			}
		}

		public string UnAvailableAlert
		{
			get
			{
				return _unAvailableAlert;
			}
			set
			{
				SetProperty(ref _unAvailableAlert, value, "UnAvailableAlert");
			}
		}

		public string ShortDesc
		{
			get
			{
				return _shortDesc;
			}
			set
			{
				SetProperty(ref _shortDesc, value, "ShortDesc");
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
				SetProperty(ref _sprite, value, "Sprite");
			}
		}
	}

	private int _activityScore;

	/// <summary>
	/// Score as a fraction of 150, the highest tier threshold; a score of 75 gives 0.5.
	/// </summary>
	private float _activityProgress;

	private const byte Award1Limit = 30;

	private const byte Award2Limit = 60;

	private const byte Award3Limit = 90;

	private const byte Award4Limit = 120;

	private const byte Award5Limit = 150;

	private AwardCode _reward1Status;

	private AwardCode _reward2Status;

	private short _activeDayAmount;

	private AwardCode _reward3Status;

	private AwardCode _reward4Status;

	private AwardCode _reward5Status;

	private ICommand _reward1Click;

	private ICommand _reward2Click;

	private ICommand _reward3Click;

	private ICommand _reward4Click;

	private ICommand _reward5Click;

	public ScrollRect scrollRect;

	public int ActivityScore
	{
		get
		{
			return _activityScore;
		}
		set
		{
			SetProperty(ref _activityScore, value, "ActivityScore");
		}
	}

	public float ActivityProgress
	{
		get
		{
			return _activityProgress;
		}
		set
		{
			SetProperty(ref _activityProgress, value, "ActivityProgress");
		}
	}

	public AwardCode Reward1Status
	{
		get
		{
			return _reward1Status;
		}
		set
		{
			SetProperty(ref _reward1Status, value, "Reward1Status");
		}
	}

	public AwardCode Reward2Status
	{
		get
		{
			return _reward2Status;
		}
		set
		{
			SetProperty(ref _reward2Status, value, "Reward2Status");
		}
	}

	public short ActiveDayAmount
	{
		get
		{
			return _activeDayAmount;
		}
		set
		{
			SetProperty(ref _activeDayAmount, value, "ActiveDayAmount");
		}
	}

	public AwardCode Reward3Status
	{
		get
		{
			return _reward3Status;
		}
		set
		{
			SetProperty(ref _reward3Status, value, "Reward3Status");
		}
	}

	public AwardCode Reward4Status
	{
		get
		{
			return _reward4Status;
		}
		set
		{
			SetProperty(ref _reward4Status, value, "Reward4Status");
		}
	}

	public AwardCode Reward5Status
	{
		get
		{
			return _reward5Status;
		}
		set
		{
			SetProperty(ref _reward5Status, value, "Reward5Status");
		}
	}

	public ICommand Reward1Click
	{
		get
		{
			return _reward1Click;
		}
		set
		{
			SetProperty(ref _reward1Click, value, "Reward1Click");
		}
	}

	public ICommand Reward2Click
	{
		get
		{
			return _reward2Click;
		}
		set
		{
			SetProperty(ref _reward2Click, value, "Reward2Click");
		}
	}

	public ICommand Reward3Click
	{
		get
		{
			return _reward3Click;
		}
		set
		{
			SetProperty(ref _reward3Click, value, "Reward3Click");
		}
	}

	public ICommand Reward4Click
	{
		get
		{
			return _reward4Click;
		}
		set
		{
			SetProperty(ref _reward4Click, value, "Reward4Click");
		}
	}

	public ICommand Reward5Click
	{
		get
		{
			return _reward5Click;
		}
		set
		{
			SetProperty(ref _reward5Click, value, "Reward5Click");
		}
	}

	public ObservableList<ItemViewModel> ItemList { get; } = new ObservableList<ItemViewModel>();

	/// <summary>
	/// Sends event 2702 with the 1-based tier number (1–5) bound by the Reward*Click commands in
	/// OnStart; no status is changed locally here.
	/// </summary>
	private void OnClickReward(byte index)
	{
		NetworkFactory.SendOperationEvent((OperationEventCode)2702, new object[1] { index });
	}

	/// <summary>
	/// Creates the five reward commands and puts the tiers in their empty state (all 未满足, score 0,
	/// progress 0) until the first list response is handled.
	/// </summary>
	protected override void OnStart()
	{
		Reward1Click = new DelegateCommand(delegate
		{
			OnClickReward(1);
		});
		Reward2Click = new DelegateCommand(delegate
		{
			OnClickReward(2);
		});
		Reward3Click = new DelegateCommand(delegate
		{
			OnClickReward(3);
		});
		Reward4Click = new DelegateCommand(delegate
		{
			OnClickReward(4);
		});
		Reward5Click = new DelegateCommand(delegate
		{
			OnClickReward(5);
		});
		Reward1Status = AwardCode.未满足;
		Reward2Status = AwardCode.未满足;
		Reward3Status = AwardCode.未满足;
		Reward4Status = AwardCode.未满足;
		Reward5Status = AwardCode.未满足;
		ActivityScore = 0;
		ActivityProgress = (float)ActivityScore / 150f;
	}

	/// <summary>
	/// Requests the list each time the view starts showing; nothing is updated here, only in 活动_列表
	/// when sub event 2700 arrives.
	/// </summary>
	protected override void OnShowStart()
	{
		NetworkFactory.SendOperationEvent((OperationEventCode)2700);
	}

	private void OnClick(ItemViewModel vm)
	{
		NetworkFactory.SendOperationEvent((OperationEventCode)2703, new object[1] { vm.ActivityType });
	}

	/// <summary>
	/// Looks the row up in the local ActivityObject meta table by Id equal to its activity type;
	/// when no entry matches, a bubble message is shown instead of the detail view.
	/// </summary>
	private void ShowDetail(ItemViewModel vm)
	{
		ActivityObject activityObject = MetaTable<ActivityObject>.ItemList.FirstOrDefault((ActivityObject p) => p.Id == vm.ActivityType);
		if (activityObject != null)
		{
			Debug.LogFormat("你点击了活动 " + activityObject.Name);
			视图_活动详情.Show(activityObject);
		}
		else
		{
			视图_冒泡消息.ShowMessage("客户端版本过低,无法查看");
		}
	}

	/// <summary>
	/// The subscription lasts only while the component is enabled; OnDisable removes the same
	/// handler, so a list arriving while disabled is not applied.
	/// </summary>
	private void OnEnable()
	{
		NetworkFactory.AddSubEventListener((SubEventCode)2700, 活动_列表);
	}

	private void OnDisable()
	{
		NetworkFactory.RemoveSubEventListener((SubEventCode)2700, 活动_列表);
	}

	/// <summary>
	/// Rebuilds the whole view from one response: key 1 the list of activity dictionaries, key 2
	/// the score as a byte, keys 81–85 the flags of tiers 1–5, key 86 the active-day count. The
	/// list is cleared first, so rows never accumulate across responses.
	/// </summary>
	private void 活动_列表(EventData response)
	{
		ItemList.Clear();
		Dictionary<byte, object> parameters = response.Parameters;
		GameUtils.TryReadDic<IList>(parameters, 1, out var list);
		GameUtils.TryReadDic<byte>(parameters, 2, out var score);
		GameUtils.TryReadDic<bool>(parameters, 81, out var award1);
		GameUtils.TryReadDic<bool>(parameters, 82, out var award2);
		GameUtils.TryReadDic<bool>(parameters, 83, out var award3);
		GameUtils.TryReadDic<bool>(parameters, 84, out var award4);
		GameUtils.TryReadDic<bool>(parameters, 85, out var award5);
		GameUtils.TryReadDic<short>(parameters, 86, out var activeDayAmount);
		ActiveDayAmount = activeDayAmount;
		// Reset before UpdateAwardStatus, which only touches tiers whose threshold the score
		// meets; without it a tier set by an earlier response would keep its old state.
		Reward1Status = AwardCode.未满足;
		Reward2Status = AwardCode.未满足;
		Reward3Status = AwardCode.未满足;
		Reward4Status = AwardCode.未满足;
		Reward5Status = AwardCode.未满足;
		ActivityScore = score;
		ActivityProgress = (float)ActivityScore / 150f;
		foreach (Dictionary<byte, object> item in list)
		{
			// Commands are created before Setup and capture vm itself, so a click reads the row's
			// values at click time.
			ItemViewModel vm = new ItemViewModel();
			vm.ClickCommand = new DelegateCommand(delegate
			{
				OnClick(vm);
			});
			vm.ShowDetailCommand = new DelegateCommand(delegate
			{
				ShowDetail(vm);
			});
			vm.Setup(item);
			ItemList.Add(vm);
		}
		UpdateAwardStatus(score, award1, award2, award3, award4, award5);
		// Must follow the rebuild: the guide callback receives the first row whose Name equals
		// GuideManager.RelatedInfo, and is skipped when no row matches.
		ItemViewModel itemViewModel = ItemList.FirstOrDefault((ItemViewModel p) => p.Name == GuideManager.RelatedInfo);
		if (itemViewModel != null)
		{
			GuideManager.Instance.On新手指引_Callback(scrollRect, itemViewModel);
		}
	}

	/// <summary>
	/// Each tier is checked on its own: a score at or above its threshold (30, 60, 90, 120, 150)
	/// gives 已领取 if its flag is set, else 可领取; below it the status stays as the caller left it.
	/// Score 95 with a1 true and a2, a3 false gives tiers 1–3 as 已领取, 可领取, 可领取 and leaves tiers 4
	/// and 5 unchanged.
	/// </summary>
	private void UpdateAwardStatus(byte score, bool a1, bool a2, bool a3, bool a4, bool a5)
	{
		if (score >= 30)
		{
			if (a1)
			{
				Reward1Status = AwardCode.已领取;
			}
			else
			{
				Reward1Status = AwardCode.可领取;
			}
		}
		if (score >= 60)
		{
			if (a2)
			{
				Reward2Status = AwardCode.已领取;
			}
			else
			{
				Reward2Status = AwardCode.可领取;
			}
		}
		if (score >= 90)
		{
			if (a3)
			{
				Reward3Status = AwardCode.已领取;
			}
			else
			{
				Reward3Status = AwardCode.可领取;
			}
		}
		if (score >= 120)
		{
			if (a4)
			{
				Reward4Status = AwardCode.已领取;
			}
			else
			{
				Reward4Status = AwardCode.可领取;
			}
		}
		if (score >= 150)
		{
			if (a5)
			{
				Reward5Status = AwardCode.已领取;
			}
			else
			{
				Reward5Status = AwardCode.可领取;
			}
		}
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
