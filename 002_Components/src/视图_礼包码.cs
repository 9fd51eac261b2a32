/*
 * Sends the text bound to RefCode as a 礼包码兑换 operation event when the submit command fires; this
 * class neither hides the view nor handles any reply.
 */
using ExitGames.Client.Photon;
using Hope.Common.Code;
using Peppermint.DataBinding;

public class 视图_礼包码 : BaseViewModel<视图_礼包码>
{
	private string _refCode;
	private ICommand _submitCommand;

	public string RefCode
	{
		get
		{
			return _refCode;
		}
		set
		{
			SetProperty(ref _refCode, value, "RefCode");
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

	protected override void OnStart()
	{
		SubmitCommand = new DelegateCommand(OnClickSubmit);
	}

	private void OnClickSubmit()
	{
		// RefCode goes out exactly as bound, and nothing here checks it for null or empty.
		NetworkFactory.SendOperationEvent(OperationEventCode.礼包码兑换, RefCode);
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
