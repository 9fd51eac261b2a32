/*
 * Collects a player id and a gold amount from the bound view and sends both as one GM_皇宫挑战
 * operation event. The close and submit commands are created in OnStart, so the bound buttons do
 * nothing before that runs.
 */
using ExitGames.Client.Photon;
using Hope.Common.Code;
using Peppermint.DataBinding;

public class 视图_皇宫挑战输入框 : BaseViewModel<视图_皇宫挑战输入框>
{
	private ICommand _closeCommand;
	private ICommand _submitCommand;
	private int _playerId;
	private int _goldAmount;

	public ICommand CloseCommand
	{
		get
		{
			return _closeCommand;
		}
		set
		{
			SetProperty(ref _closeCommand, value, "CloseCommand");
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

	public int PlayerId
	{
		get
		{
			return _playerId;
		}
		set
		{
			SetProperty(ref _playerId, value, "PlayerId");
		}
	}

	public int GoldAmount
	{
		get
		{
			return _goldAmount;
		}
		set
		{
			SetProperty(ref _goldAmount, value, "GoldAmount");
		}
	}

	protected override void OnStart()
	{
		CloseCommand = new DelegateCommand(OnClickClose);
		SubmitCommand = new DelegateCommand(OnClickSubmit);
	}

	/// <summary>
	/// Opens the single shared instance's view; callers need no reference to the view model.
	/// </summary>
	public static void Show()
	{
		Instance.View.Show();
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

	private void OnClickClose()
	{
		View.Hide();
	}

	private void OnClickSubmit()
	{
		// Both values must be zero or more; if either is negative, nothing is sent and the view
		// stays open, so the user can correct the input.
		if (PlayerId >= 0 && GoldAmount >= 0)
		{
			NetworkFactory.SendOperationEvent(OperationEventCode.GM_皇宫挑战, PlayerId, GoldAmount);
			View.Hide();
		}
	}
}
