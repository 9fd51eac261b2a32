/*
 * Lists the daily activities in a bound ItemList and lets the player run one or open its details.
 * When the activity view finishes showing, the component sends an operation asking for all
 * activities. The list itself is rebuilt from DBManager._ActivityTable only when a DBListEvent for
 * the activity table type arrives, and that event is heard only while the component is enabled.
 * Each row pairs an ActivityEntity with its ActivityObject meta record, which supplies the name
 * and icon.
 */
using Doozy.Engine;
using Doozy.Engine.UI;
using Hope.Common.Model;
using Hope.Common.Meta;
using Hope.Common.Meta.Model;
using Peppermint.DataBinding;
using System.Linq;
using UnityEngine;
using Hope.Common.Code;

public class DailyActivityViewModel : BindableMonoBehaviour
{
    public ObservableList<ItemViewModel> ItemList { get; } = new ObservableList<ItemViewModel>();
    [SerializeField]
    public UIView _view;

    private void Start()
    {
        // The serialized value is replaced here by the view found by both name and category.
        _view = Doozy.Engine.UI.Base.UIComponentBase<UIView>.Database.FirstOrDefault(p => p.ViewName == "activity" && p.ViewCategory == "Component UI");
        _view.ShowBehavior.OnFinished.Event.AddListener(OnViewShow);
        _view.HideBehavior.OnFinished.Event.AddListener(OnViewHide);

        BindingHelper.AddSource(nameof(DailyActivityViewModel), this);
    }

    private void OnDestroy()
    {
        // RemoveAllListeners drops every listener on these events, not only the two added in
        // Start.
        _view.ShowBehavior.OnFinished.Event.RemoveAllListeners();
        _view.HideBehavior.OnFinished.Event.RemoveAllListeners();
    }

    private void OnViewShow()
    {
        GameLog.Info("view is show");
        NetworkFactory.SendOperation(OperationCode.日常活动_获取所有活动);
    }
    private void OnViewHide()
    {
        GameLog.Info("view is hide");
    }

    void Init()
    {
        GameLog.Info("activity init " + DBManager._ActivityTable.ItemList.Count);
        // Clearing first keeps repeated list events from duplicating rows.
        ItemList.Clear();
        foreach (var p in DBManager._ActivityTable.ItemList)
        {
            ItemViewModel vm = new ItemViewModel();
            // Both lambdas capture the loop-local vm, so each row's commands act on their own row.
            vm.ClickCommand = new DelegateCommand(() => OnClick(vm));
            vm.ShowDetailCommand = new DelegateCommand(() => ShowDetail(vm));
            vm.Setup(p);
            ItemList.Add(vm);
        }
    }

    void OnDbList(DBListEvent obj)
    {
        if (obj.EntityType == TableTypeCode.活动)
        {
            Init();
        }
    }

    private void OnEnable()
    {
        Message.AddListener<DBListEvent>(OnDbList);
    }
    private void OnDisable()
    {
        Message.RemoveListener<DBListEvent>(OnDbList);
    }

    void OnClick(ItemViewModel vm)
    {
        // Only the activity type is sent, not the entity Id, and the component is hidden right
        // after sending.
        NetworkFactory.SendOperation(OperationCode.日常活动_执行日常活动, vm.Model.ActivityType);

        GameEventMessage.SendEvent("hide component");
    }

    void ShowDetail(ItemViewModel vm)
    {
        // Details are keyed by activity type and shown through the static ActivityDetailViewModel
        // instance.
        ActivityDetailViewModel.Instance.ShowActivityDetail(vm.Model.ActivityType);
    }

    public class ItemViewModel : BindableObject
    {
        public ActivityEntity Model;
        ActivityObject Meta;
        public MongoDB.Bson.ObjectId Id => Model.Id;
        public void Setup(ActivityEntity model)
        {
            Model = model;
            Meta = MetaTable<ActivityObject>.ItemList.FirstOrDefault(p => p.Id == model.ActivityType);
            // With no matching meta record the row keeps its Model, so Id and the commands still
            // work, but Tag1, Tag2, Sprite and Name stay unset; Init still adds the row to the
            // list.
            if (Meta == null)
            {
                return;
            }

            Tag1 = Model.Tag1;
            Tag2 = Model.Tag2;

            Sprite = Meta.Icon;
            Name = Meta.Name;

        }

        ICommand _clickCommand;
        public ICommand ClickCommand
        {
            get => this._clickCommand;
            set => SetProperty(ref this._clickCommand, value);
        }
        ICommand _showDetailCommand;
        public ICommand ShowDetailCommand
        {
            get => this._showDetailCommand;
            set => SetProperty(ref this._showDetailCommand, value);
        }

        public string _name;
        public string Name
        {
            get => this._name;
            set => SetProperty(ref this._name, value);
        }

        public string _tag1;
        public string Tag1
        {
            get => this._tag1;
            set => SetProperty(ref this._tag1, value);
        }
        public string _tag2;
        public string Tag2
        {
            get => this._tag2;
            set => SetProperty(ref this._tag2, value);
        }

        private string _sprite;
        public string Sprite
        {
            get => _sprite;
            set => SetProperty(ref _sprite, value);
        }
    }
}
