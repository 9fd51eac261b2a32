/*
 * Registers this component as a binding source under its type name and exposes two
 * change-notifying string properties and a list of item view models.
 */
using Assets.Scripts.视图;
using Peppermint.DataBinding;
using UnityEngine;
using UnityEngine.UI;

public class TestBind : BindableMonoBehaviour
{
    private string _playerName;
    private string _modelName;

    void Start()
    {
        // A subclass would register under its own type name, not TestBind.
        BindingHelper.AddSource(GetType().Name, this);
        PlayerName = "aaa";
        ModelName = "东方剑客";

        var vm = new MmoItemViewModel(1, 1);
        vm.MmoTitle = "斧头帮帮主";
        vm.ShowName = true;
    }

    public string PlayerName
    {
        get { return _playerName; }
        // The name literal must match the property's name.
        set { SetProperty(ref _playerName, value, "PlayerName"); }
    }

    public string ModelName
    {
        get { return _modelName; }
        set { SetProperty(ref _modelName, value, "ModelName"); }
    }

    public ObservableList<MmoItemViewModel> ViewModelList { get; set; } =
        new ObservableList<MmoItemViewModel>();
}
