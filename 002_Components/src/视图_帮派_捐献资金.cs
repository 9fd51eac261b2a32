/*
 * Form for giving gold and crystal to the faction. A PropertyChanged handler recomputes
 * Contribution whenever Gold or Crystal changes. Confirm sends both amounts with 帮派_捐献资金 and hides
 * the form. Each show resets all three values to zero.
 */
using Hope.Common.Code;
using Peppermint.DataBinding;
using UnityEngine;

public class 视图_帮派_捐献资金 : BaseViewModel<视图_帮派_捐献资金>
{
    private int _gold;

    [Bindable]
    public int Gold
    {
        get { return _gold; }
        set
        {
            SetProperty(ref _gold, value);
        }
    }

    private int _crystal;

    [Bindable]
    public int Crystal
    {
        get { return _crystal; }
        set
        {
            SetProperty(ref _crystal, value);
        }
    }

    private int _contribution;

    [Bindable]
    public int Contribution
    {
        get { return _contribution; }
        set
        {
            SetProperty(ref _contribution, value);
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




    protected override void OnStart()
    {
        ClickConfirmCommand = new DelegateCommand(OnClickConfirmCommand);
        ClickCancelCommand = new DelegateCommand(OnClickCancelCommand);
        // The handler is added in OnStart, so it reacts to bound edits made after start.
        PropertyChanged += OnPropertyChanged;
    }

    /// <summary>
    /// Only Gold and Crystal trigger a recompute. Setting Contribution raises PropertyChanged
    /// again, but that name matches neither branch, so there is no loop.
    /// </summary>
    private void OnPropertyChanged(object arg1, string propertyName)
    {
        var vm = (视图_帮派_捐献资金)arg1;

        if (propertyName == nameof(Gold)) {

            // Integer division: Gold 1200 and Crystal 3 give 3*20 + 1200/500 = 60 + 2 = 62.
            Contribution = Crystal * 20 + Gold / 500;
        }
        else if (propertyName == nameof(Crystal))
        {
            Contribution = Crystal * 20 + Gold / 500;
        }
    }

    private void OnClickCancelCommand()
    {
        View.Hide();
    }

    private void OnClickConfirmCommand()
    {
        NetworkFactory.SendOperationEvent(OperationEventCode.帮派_捐献资金, Gold, Crystal);
        View.Hide();
    }

    protected override void OnShowStart()
    {
        // Each reset raises PropertyChanged and recomputes Contribution. The explicit zero at the
        // end sets the final value.
        Gold = 0;
        Crystal = 0;
        Contribution = 0;
    }

    protected override void OnShowFinished()
    {

    }

    protected override void OnHideStart()
    {
       
    }
    protected override void OnHideFinished() { }

    public static void Show() {


        Instance.View.Show();
    }
}
