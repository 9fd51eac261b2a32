/*
 * Shows a pick list of scene objects and makes the clicked one the hero's selected target. Show
 * resolves each given id against MmoManager's view-model list and builds one row per match. It
 * sorts the rows by type, largest first, and opens the view. Each row's ClickCommand calls
 * OnClickItem, which passes the row's Id to HeroManager.选定目标单位 and hides the view.
 */
using System.Linq;
using Assets.Scripts.视图;
using Components.Mmo.Scripts;
using Peppermint.DataBinding;
using MongoDB.Bson;
using Hope.Common.Code;
using System.Collections.Generic;

public class 视图_选择点击目标 : BaseViewModel<视图_选择点击目标>
{
    public class ItemViewModel : BindableObject
    {
        public ObjectId Id;
        /// <summary>
        /// Copied from the source object's MmoType in the constructor and used only as the sort key
        /// in Show.
        /// </summary>
        public MmoTypeCode MmoTye;

        private ICommand _clickCommand;

        public ItemViewModel(MmoTypeCode mmoType)
        {
            this.MmoTye = mmoType;
        }

        public ICommand ClickCommand
        {
            get { return _clickCommand; }
            set { SetProperty(ref _clickCommand, value); }
        }

        private string _playerName;

        public string PlayerName
        {
            get { return _playerName; }
            set { SetProperty(ref _playerName, value); }
        }

        private string _sprite;

        public string Sprite
        {
            get { return _sprite; }
            set { SetProperty(ref _sprite, value); }
        }
    }

    public ObservableList<ItemViewModel> ItemList { get; set; } = new ObservableList<ItemViewModel>();

    private void OnEnable()
    {
    }

    private void OnDisable()
    {
    }

    protected override void OnStart()
    {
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

    public void Show(List<ObjectId> targetList)
    {
        // A null list returns early without clearing or opening the view, so earlier rows remain.
        if (targetList == null) return;
        ItemList.Clear();

        foreach (var mmoId in targetList)
        {
            // Ids with no matching entry are skipped, and a repeated id produces a repeated row.
            var mmoItem =
                MmoManager.Instance.MmoViewModelList.FirstOrDefault(p => p.Id== mmoId);
            if (mmoItem != null)
            {
                var vm = new ItemViewModel(mmoItem.MmoType);
                vm.PlayerName = mmoItem.MmoName;
                vm.Sprite = mmoItem.Sprite;
                // vm is declared inside the loop, so each closure captures its own row.
                vm.ClickCommand = new DelegateCommand(() => OnClickItem(vm));
                vm.Id = mmoItem.Id;
                this.ItemList.Add(vm);
            }
        }
        // The parameters are named y, x and the call compares x to y, so the order is descending,
        // e.g. types 1 and 3 put the type-3 row first.
        ItemList.Sort(delegate(ItemViewModel y, ItemViewModel x)
        {
            return x.MmoTye.CompareTo(y.MmoTye);
        });
        
        this.View.Show(true);
    }

    private void OnClickItem(ItemViewModel vm)
    {
        HeroManager.Instance.选定目标单位(vm.Id);
        this.View.Hide(true);
    }
}
