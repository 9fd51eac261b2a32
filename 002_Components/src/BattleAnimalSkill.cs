/*
 * Builds a bindable list of ten placeholder item view models and publishes this component as a
 * data-binding source under its class name. Start registers the source first and then fills
 * ViewModelList; because the list is observable, bound views see each added item. Every item gets
 * a click command bound to that item.
 */
using Hope.Common.Code;
using Hope.Common.Model;
using Hope.Common.Meta;
using Hope.Common.Meta.Model;
using MongoDB.Bson;
using Peppermint.DataBinding;

public class BattleAnimalSkill : BindableMonoBehaviour
{
    public ObservableList<ItemViewModel> ViewModelList
    {
        get => _viewModelList;
        set => SetProperty(ref _viewModelList, value);
    }

    void Start()
    {
        BindingHelper.AddSource(nameof(BattleAnimalSkill), this);
        Init();
    }

    void Init()
    {
        for (int i = 1; i <= 10; i++)
        {
            ItemViewModel vm = new ItemViewModel();
            // Formats i as 24 lowercase hex digits, zero-padded, which is the length ObjectId
            // parses; for i = 10 this is 23 zeros followed by "a".
            vm.Id = new ObjectId(i.ToString("x24"));
            vm.Icon = "";
            vm.Amount = i;
            vm.Tag = "";
            // vm is declared inside the loop, so each lambda captures its own item rather than the
            // last one.
            vm.ClickCommand = new DelegateCommand(() => OnClickItem(vm));
            ViewModelList.Add(vm);
        }
    }

    void OnClickItem(ItemViewModel item)
    {
    }



    void UpdatePropAmount()
    {
    }

    ObservableList<ItemViewModel> _viewModelList = new ObservableList<ItemViewModel>();
    public class ItemViewModel : BindableObject
    {
        private ObjectId _id;
        private string _icon;
        private int _amount;
        private string _tag;
        private ICommand _clickCommand;
        public ObjectId Id
        {
            get => this._id;
            set => SetProperty(ref this._id, value);
        }


        public string Icon
        {
            get => this._icon;
            set => SetProperty(ref this._icon, value);
        }

        public int Amount
        {
            get => this._amount;
            set => SetProperty(ref this._amount, value);
        }
        public string Tag
        {
            get => this._tag;
            set => SetProperty(ref this._tag, value);
        }
        public ICommand ClickCommand
        {
            get => this._clickCommand;
            set => SetProperty(ref this._clickCommand, value);
        }
    }

}
