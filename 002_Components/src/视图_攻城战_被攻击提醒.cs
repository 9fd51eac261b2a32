/*
 * Shows an alert when a network sub-event reports an attacked city: while enabled, it listens for
 * that event, finds the city by id in the city meta table, stores its name and id, and shows the
 * view. The click command, created in OnStart, hides the alert and opens the city detail view for
 * the stored id.
 */
using Hope.Common.Code;
using Hope.Common.Meta;
using Hope.Common.Meta.Model;
using Peppermint.DataBinding;
using System;
using System.Linq;
using UnityEngine;

public class 视图_攻城战_被攻击提醒 : BaseViewModel<视图_攻城战_被攻击提醒>
{
	private short _cityId;

	private string _cityName;

	private ICommand _clickCommand;

	private void OnEnable()
	{
		NetworkFactory.AddSubEventListener(SubEventCode.OnAttackedAlram, new NetworkFactory.EventDelegate(this.On攻城战_被攻击提醒));
	}

	private void OnDisable()
	{
		// A new delegate still removes the one added in OnEnable, because delegate equality
		// compares target and method.
		NetworkFactory.RemoveSubEventListener(SubEventCode.OnAttackedAlram, new NetworkFactory.EventDelegate(this.On攻城战_被攻击提醒));
	}

	private void On攻城战_被攻击提醒(ExitGames.Client.Photon.EventData response)
	{
		short cityId;
		// When TryReadDic fails, the event is ignored.
		if (GameUtils.TryReadDic<short>(response.Parameters, 1, out cityId))
		{
			CityObject cityObject = MetaTable<CityObject>.ItemList.FirstOrDefault((CityObject p) => p.Id == cityId);
			// An unknown id leaves the previous name, id and visibility unchanged.
			if (cityObject == null)
			{
				return;
			}
			this.CityName = cityObject.Name;
			this._cityId = cityObject.Id;
			视图_攻城战_被攻击提醒.Instance.View.Show(true);
		}
	}

	public string CityName
	{
		get
		{
			return this._cityName;
		}
		set
		{
			base.SetProperty<string>(ref this._cityName, value, "CityName");
		}
	}

	public ICommand ClickCommand
	{
		get
		{
			return this._clickCommand;
		}
		set
		{
			base.SetProperty<ICommand>(ref this._clickCommand, value, "ClickCommand");
		}
	}

	protected override void OnStart()
	{
		this.ClickCommand = new DelegateCommand(new Action(this.OnClickCommand), null);
	}

	private void OnClickCommand()
	{
		Debug.LogFormat("你点击了city:" + this._cityId.ToString() + "," + this.CityName, new object[0]);
		this.View.Hide(true);
		视图_攻城战_城池详情.Show(this._cityId);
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
}
