/*
 * Form for a new faction: the player enters a name and picks a payment type, gold or the other
 * option. The ClickGoldCommand and ClickCrystalCommand commands set UseGold to true or false.
 * Confirm sends the operation event 进行_创建帮会 with FactionName and UseGold, then hides the form.
 * Each show resets the form to gold and an empty name.
 */
using Hope.Common.Code;
using Peppermint.DataBinding;

public class 视图_帮派_创建帮派 : BaseViewModel<视图_帮派_创建帮派>
{

    private string _factionName;

    [Bindable]
    public string FactionName
    {
        get { return _factionName; }
        set
        {
            SetProperty(ref _factionName, value);
        }
    }

    private bool _useGold;

    [Bindable]
    public bool UseGold
    {
        get { return _useGold; }
        set
        {
            SetProperty(ref _useGold, value);
        }
    }


    private ICommand _clickGoldCommand;

    [Bindable]
    public ICommand ClickGoldCommand
    {
        get { return _clickGoldCommand; }
        set
        {
            SetProperty(ref _clickGoldCommand, value);
        }
    }

    private ICommand _clickCrystalCommand;

    [Bindable]
    public ICommand ClickCrystalCommand
    {
        get { return _clickCrystalCommand; }
        set
        {
            SetProperty(ref _clickCrystalCommand, value);
        }
    }

    private ICommand _clickCancelCommand;

    [Bindable]
    public ICommand ClickCancelCommand
    {
        get { return _clickCancelCommand; }
        set
        {
            SetProperty(ref _clickCancelCommand, value);
        }
    }

    private ICommand _clickConfirmCommand;

    [Bindable]
    public ICommand ClickConfirmCommand
    {
        get { return _clickConfirmCommand; }
        set
        {
            SetProperty(ref _clickConfirmCommand, value);
        }
    }




    /// <summary>
    /// Commands are created once in OnStart. Later shows only reset the bound values.
    /// </summary>
    protected override void OnStart()
    {
        ClickGoldCommand = new DelegateCommand(OnClickGoldCommand);
        ClickCrystalCommand = new DelegateCommand(OnClickCrystalCommand);
        ClickConfirmCommand = new DelegateCommand(OnClickConfirmCommand);
        ClickCancelCommand = new DelegateCommand(OnClickCancelCommand);
    }

    private void OnClickCancelCommand()
    {
        View.Hide();
    }

    /// <summary>
    /// The form hides right after sending. Nothing here waits for a reply from the server.
    /// </summary>
    private void OnClickConfirmCommand()
    {
        NetworkFactory.SendOperationEvent(OperationEventCode.进行_创建帮会, FactionName, UseGold);
        View.Hide();
    }

    private void OnClickCrystalCommand()
    {
        UseGold = false;
    }

    private void OnClickGoldCommand()
    {
        UseGold = true;
    }

    protected override void OnShowStart()
    {
        // Gold is the default payment on each show.
        UseGold = true;
        FactionName = "";
    }

    protected override void OnShowFinished()
    {

    }

    protected override void OnHideStart()
    {
       
    }
    protected override void OnHideFinished() { }

    /// <summary>
    /// Works through the static Instance, so an instance must already exist.
    /// </summary>
    public static void Show() {


        Instance.View.Show();
    }
}
