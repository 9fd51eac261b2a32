/*
 * Tracks an ad-view reward through the static HasPendingAward flag. OnVideoComplete sets the flag;
 * OnAdClosed starts a one-second CountDown loop on the singleton that calls SendPendingReward
 * until the flag is cleared. While the flag is set, 浏览广告 shows a wait message instead of sending
 * event 3122. Price, finished and maximum counts come from the 福利_观看广告进度 sub event, and event 3119
 * is sent when the view starts showing.
 */
using System.Collections;
using ExitGames.Client.Photon;
using Hope.Common;
using Hope.Common.Code;
using Peppermint.DataBinding;
using UnityEngine;

public class 视图_浏览广告 : BaseViewModel<视图_浏览广告>
{
	public static bool HasPendingAward;

	private int _price;

	private int _finishAmount;

	private int _maxAmount;

	private void OnEnable()
	{
		NetworkFactory.AddSubEventListener(SubEventCode.福利_观看广告进度, On福利_观看广告进度);
	}

	private void OnDisable()
	{
		NetworkFactory.RemoveSubEventListener(SubEventCode.福利_观看广告进度, On福利_观看广告进度);
	}

	private void On福利_弹出优量汇广告(EventData response)
	{
	}

	private void On福利_弹出穿山甲广告(EventData response)
	{
	}

	public void 浏览广告()
	{
		if (HasPendingAward)
		{
			视图_冒泡消息.ShowMessage("结果验证中，大约需要1-3秒,请稍后,奖励马上发放。");
		}
		else
		{
			NetworkFactory.SendOperationEvent((OperationEventCode)3122);
		}
	}

	/// <summary>
	/// Repeats once per second for as long as SendPendingReward leaves the flag set, which happens
	/// while the status code is not 1024.
	/// </summary>
	private IEnumerator CountDown()
	{
		Debug.LogFormat("---------- 浏览广告计算中");
		yield return new WaitForSeconds(1f);
		SendPendingReward();
		if (HasPendingAward)
		{
			StartCoroutine(CountDown());
		}
	}

	/// <summary>
	/// Acts only when StatusCode is 1024; otherwise the flag stays set and CountDown retries. When
	/// it acts, a pending award sends event 3118 and a message, then the flag is cleared and event
	/// 3119 is sent in either case.
	/// </summary>
	public static void SendPendingReward()
	{
		if ((int)NetworkFactory.StatusCode == 1024)
		{
			if (HasPendingAward)
			{
				Debug.LogFormat("************* 浏览广告 : SendPendingReward {0}", HasPendingAward);
				NetworkFactory.SendOperationEvent((OperationEventCode)3118);
				视图_冒泡消息.ShowMessage("奖励已发放(谢谢您的支持~)");
			}
			HasPendingAward = false;
			NetworkFactory.SendOperationEvent((OperationEventCode)3119);
		}
	}

	public static void OnAdShown()
	{
	}

	public static void OnAdClosed()
	{
		Instance.StartCoroutine(Instance.CountDown());
	}

	public static void OnVideoComplete()
	{
		HasPendingAward = true;
		Debug.LogFormat("*************** 浏览广告 : OnVideoComplete {0}", HasPendingAward);
	}

	private void On福利_观看广告进度(EventData response)
	{
		GameUtils.TryReadDic<int>(response.Parameters, 1, out var price);
		GameUtils.TryReadDic<int>(response.Parameters, 2, out var finishAmount);
		GameUtils.TryReadDic<int>(response.Parameters, 3, out var maxAmount);
		Price = price;
		FinishAmount = finishAmount;
		MaxAmount = maxAmount;
	}

	public static void OnLevelReady()
	{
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

	public int FinishAmount
	{
		get
		{
			return _finishAmount;
		}
		set
		{
			SetProperty(ref _finishAmount, value, "FinishAmount");
		}
	}

	public int MaxAmount
	{
		get
		{
			return _maxAmount;
		}
		set
		{
			SetProperty(ref _maxAmount, value, "MaxAmount");
		}
	}

	protected override void OnStart()
	{
	}

	protected override void OnShowStart()
	{
		NetworkFactory.SendOperationEvent((OperationEventCode)3119);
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
