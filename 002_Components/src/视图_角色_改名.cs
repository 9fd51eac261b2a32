/*
 * A data-bound dialog for editing the player name. Each time it opens, it copies the current name
 * from the 视图_角色 singleton into PlayerName. Submitting sends that string in a 玩家修改名字 operation and
 * hides the view.
 */
using Hope.Common.Code;
using Peppermint.DataBinding;

public class 视图_角色_改名 : BaseViewModel<视图_角色_改名>
{
    private ICommand _closeCommand;


    private ICommand _submitCommand;


    private string _playerName;

    protected override void OnStart()
    {
        // The commands are assigned through their property setters, so bound controls get a change
        // notification when OnStart runs.
        this.CloseCommand = new DelegateCommand(new System.Action(this.OnClickClose), null);
        this.SubmitCommand = new DelegateCommand(new System.Action(this.OnClickSubmit), null);
    }

    protected override void OnShowStart()
    {
        // This runs on every show, so a name edited and then closed without submitting is
        // overwritten the next time the dialog opens.
        this.PlayerName = BaseViewModel<视图_角色>.Instance.PlayerName;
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
        this.View.Hide(true);
    }

    private void OnClickSubmit()
    {
        // The name goes out exactly as bound, with no check here. The dialog hides at once and
        // does not wait for a server reply.
        NetworkFactory.SendOperationEvent(OperationEventCode.玩家修改名字, new object[]
        {
            this.PlayerName
        });
        this.View.Hide(true);
    }

    public ICommand CloseCommand
    {
        get
        {
            return this._closeCommand;
        }
        set
        {
            this.SetProperty<ICommand>(ref this._closeCommand, value, "CloseCommand");
        }
    }

    public ICommand SubmitCommand
    {
        get
        {
            return this._submitCommand;
        }
        set
        {
            this.SetProperty<ICommand>(ref this._submitCommand, value, "SubmitCommand");
        }
    }


    public string PlayerName
    {
        get
        {
            return this._playerName;
        }
        set
        {
            this.SetProperty<string>(ref this._playerName, value, "PlayerName");
        }
    }


    public static void Show()
    {
        // This is the static entry point. It goes through the singleton Instance, so callers need
        // no reference to the view model.
        BaseViewModel<视图_角色_改名>.Instance.View.Show(true);
    }
}
