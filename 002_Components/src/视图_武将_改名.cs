/*
 * Edits the name of the animal held in UiState.SelectedAnimal. Showing the view copies its
 * AnimalName into the bound PlayerName. The submit command sends that animal's Id and the edited
 * PlayerName with operation event Code_141_AnimalModifyName. Both commands hide the view.
 */
using Peppermint.DataBinding;

public class 视图_武将_改名 : BaseViewModel<视图_武将_改名>
{
    private ICommand _closeCommand;
    private ICommand _submitCommand;
    private string _playerName;

    protected override void OnStart()
    {
        CloseCommand = new DelegateCommand(OnClickClose);
        SubmitCommand = new DelegateCommand(OnClickSubmit);
    }

    protected override void OnShowStart()
    {
        // With no selection, PlayerName keeps whatever value it last had, since nothing here
        // clears it.
        if (Assets.Scripts.UiState.SelectedAnimal is null)
            return;

        PlayerName = Assets.Scripts.UiState.SelectedAnimal.AnimalName;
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
        // The view still closes when nothing is selected, and in that case no request is sent.
        if (!(Assets.Scripts.UiState.SelectedAnimal is null))
            NetworkFactory.SendOperationEvent(Hope.Common.Code.OperationEventCode.Code_141_AnimalModifyName,
                Assets.Scripts.UiState.SelectedAnimal.Id,PlayerName);
        View.Hide();
    }

    public ICommand CloseCommand
    {
        get => _closeCommand;
        set => SetProperty(ref _closeCommand, value);
    }

    public ICommand SubmitCommand
    {
        get => _submitCommand;
        set => SetProperty(ref _submitCommand, value);
    }

    public string PlayerName
    {
        get => _playerName;
        set => SetProperty(ref _playerName, value);
    }

    public static void Show()
    {
        Instance.View.Show();
    }
}
