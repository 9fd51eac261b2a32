/*
 * Drives the title (称谓) screen. Each show requests the title list, and the list reply rebuilds
 * ViewModelList with one item per title. Clicking an item selects it, copies its cached content
 * and active flag into Content and IsTitleActive, and requests that title's detail. The Up and
 * Down commands send equip or unequip requests for the selected title. The Active flags change
 * only when the server's equip or unequip reply comes back. Reply handlers are registered in
 * OnEnable and removed in OnDisable, so replies are handled only while the component is enabled.
 */
using System.Collections.Generic;
using System.Linq;
using ExitGames.Client.Photon;
using Hope.Common.Code;
using JetBrains.Annotations;
using MongoDB.Bson;
using Peppermint.DataBinding;

public class 视图_称谓 : BaseViewModel<视图_称谓>
{
    public ObservableList<TitleItemViewModel> ViewModelList { get; set; } = new ObservableList<TitleItemViewModel>();

    /// <summary>
    /// Set only by OnClickItem, so it stays null until the first click; OnClickUp and OnClickDown
    /// return early while it is null.
    /// </summary>
    private TitleItemViewModel _selectedVm;

    private string _content;

    public string Content
    {
        get => _content;
        set => SetProperty(ref _content, value, nameof(Content));
    }


    private bool _isTitleActive;

    public bool IsTitleActive
    {
        get => _isTitleActive;
        set => SetProperty(ref _isTitleActive, value, nameof(IsTitleActive));
    }


    public static void Show()
    {
        Instance.View.Show(true);
    }


    /// <summary>
    /// Each handler added here has a matching removal in OnDisable; keep the two lists in step so
    /// no handler stays registered after disable.
    /// </summary>
    private void OnEnable()
    {
        NetworkFactory.AddSubEventListener(SubEventCode.C_角色_称谓列表_1111, 角色_称谓列表);
        NetworkFactory.AddSubEventListener(SubEventCode.C_角色_称谓详情_1112, 角色_称谓详情);
        NetworkFactory.AddSubEventListener(SubEventCode.C_角色_卸下称谓_1114, 角色_卸下称谓);
        NetworkFactory.AddSubEventListener(SubEventCode.C_角色_装备称谓_1113, 角色_装备称谓);
    }

    /// <summary>
    /// First clears Active on every item, so at most one title is active after the reply. Then it
    /// marks the item whose Id matches. If no item matches, every title and IsTitleActive end up
    /// false.
    /// </summary>
    private void 角色_装备称谓(EventData response)
    {
        GameUtils.TryReadDic((Dictionary<byte, object>)response.Parameters, 1, out ObjectId id);
        foreach (var model in ViewModelList)
        {
            model.Active = false;
            IsTitleActive = false;
        }
        var titleViewModel = ViewModelList.FirstOrDefault(p => p.Id == id);
        if (titleViewModel != null)
        {
            titleViewModel.Active = true;
            IsTitleActive = titleViewModel.Active;
        }
    }

    /// <summary>
    /// Clears only the item with the matching Id. IsTitleActive is set to false whenever a match is
    /// found, whether or not that item is the selected one.
    /// </summary>
    private void 角色_卸下称谓(EventData response)
    {
        GameUtils.TryReadDic((Dictionary<byte, object>)response.Parameters, 1, out ObjectId id);
        var titleViewModel = ViewModelList.FirstOrDefault(p => p.Id == id);
        if (titleViewModel != null)
        {
            titleViewModel.Active = false;
            IsTitleActive = titleViewModel.Active;
        }
    }

    private void OnDisable()
    {
        NetworkFactory.RemoveSubEventListener(SubEventCode.C_角色_称谓列表_1111, 角色_称谓列表);
        NetworkFactory.RemoveSubEventListener(SubEventCode.C_角色_称谓详情_1112, 角色_称谓详情);
        NetworkFactory.RemoveSubEventListener(SubEventCode.C_角色_卸下称谓_1114, 角色_卸下称谓);
        NetworkFactory.RemoveSubEventListener(SubEventCode.C_角色_装备称谓_1113, 角色_装备称谓);
    }

    /// <summary>
    /// Stores the content on the matching item as well as on the panel, so a later click on the
    /// same item shows it at once through OnClickItem.
    /// </summary>
    private void 角色_称谓详情(EventData response)
    {
        GameUtils.TryReadDic((Dictionary<byte, object>)response.Parameters, 1, out ObjectId id);
        GameUtils.TryReadDic((Dictionary<byte, object>)response.Parameters, 2, out string content);
        var titleViewModel = ViewModelList.FirstOrDefault(p => p.Id == id);
        if (titleViewModel != null)
        {
            titleViewModel.Content = content;
            Content = content;
        }
    }

    /// <summary>
    /// Each entry is a dictionary: key 1 is the id, 2 the title, 3 the active flag. An entry that
    /// is not a Dictionary&lt;byte, object&gt; throws in the foreach cast, and a missing list
    /// (null) throws before any item is added.
    /// </summary>
    private void 角色_称谓列表(EventData response)
    {
        GameUtils.TryReadDic((Dictionary<byte, object>)response.Parameters, 1, out System.Collections.IList list);
        ViewModelList.Clear();
        foreach (Dictionary<byte, object> parameters in list)
        {
            GameUtils.TryReadDic(parameters, 1, out ObjectId id);
            GameUtils.TryReadDic(parameters, 2, out string title);
            GameUtils.TryReadDic(parameters, 3, out bool active);
            AddItem(id, title, active);
        }
    }

    /// <summary>
    /// The lambda captures this vm, so each item's ClickCommand selects exactly the item it belongs
    /// to.
    /// </summary>
    private void AddItem(ObjectId id, string title, bool active)
    {
        TitleItemViewModel vm = new TitleItemViewModel();
        vm.Id = id;
        vm.Title = title;
        vm.Active = active;
        vm.ClickCommand = new DelegateCommand(() => { OnClickItem(vm); });
        ViewModelList.Add(vm);
    }
    
    /// <summary>
    /// Content first takes the item's cached value, which is null until a detail reply has arrived
    /// for it. For example, on the first click on a title, Content is null, then the 1112 reply
    /// fills both the item and the panel.
    /// </summary>
    private void OnClickItem(TitleItemViewModel vm)
    {
        foreach (TitleItemViewModel item in ViewModelList)
        {
            item.Selected = false;
        }

        _selectedVm = vm;
        _selectedVm.Selected = true;

        Content = _selectedVm.Content;
        IsTitleActive = _selectedVm.Active;
        NetworkFactory.SendOperationEvent(OperationEventCode.C_角色_称谓详情_1112, _selectedVm.Id);
    }

    /// <summary>
    /// UpCommand and DownCommand stay null until this runs.
    /// </summary>
    protected override void OnStart()
    {
        ViewModelList.Clear();

        UpCommand = new DelegateCommand(OnClickUp);
        DownCommand = new DelegateCommand(OnClickDown);
    }

    /// <summary>
    /// Only sends the request; the Active flags change in 角色_卸下称谓 when the reply arrives.
    /// </summary>
    private void OnClickDown()
    {
        if (_selectedVm == null)
        {
            return;
        }

        NetworkFactory.SendOperationEvent(OperationEventCode.C_角色_卸下称谓_1114, _selectedVm.Id);
    }

    /// <summary>
    /// Only sends the request; 角色_装备称谓 applies the result when the reply arrives.
    /// </summary>
    private void OnClickUp()
    {
        if (_selectedVm == null)
        {
            return;
        }

        NetworkFactory.SendOperationEvent(OperationEventCode.C_角色_装备称谓_1113, _selectedVm.Id);
    }

    /// <summary>
    /// Requests the list on every show, so the list is rebuilt from the server reply each time the
    /// view opens.
    /// </summary>
    protected override void OnShowStart()
    {
        NetworkFactory.SendOperationEvent(OperationEventCode.C_角色_称谓列表_1111);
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

    /// <summary>
    /// Row model for one title. Content is filled later by the detail reply, Selected is set by
    /// clicks, and Active is set by the list, equip and unequip replies.
    /// </summary>
    public class TitleItemViewModel : BindableObject
    {
        private ObjectId _id;

        public ObjectId Id
        {
            get => _id;
            set => SetProperty(ref _id, value, nameof(Id));
        }


        private string _title;

        public string Title
        {
            get => _title;
            set => SetProperty(ref _title, value, nameof(Title));
        }


        private string _content;

        public string Content
        {
            get => _content;
            set => SetProperty(ref _content, value, nameof(Content));
        }

        private ICommand _clickCommand;

        public ICommand ClickCommand
        {
            get => _clickCommand;
            set => SetProperty(ref _clickCommand, value, nameof(ClickCommand));
        }

        private bool _selected;

        public bool Selected
        {
            get => _selected;
            set => SetProperty(ref _selected, value, nameof(Selected));
        }

        private bool _active;

        public bool Active
        {
            get => _active;
            set => SetProperty(ref _active, value, nameof(Active));
        }
    }

    private ICommand _upCommand;

    public ICommand UpCommand
    {
        get => _upCommand;
        set => SetProperty(ref _upCommand, value, nameof(UpCommand));
    }

    private ICommand _downCommand;

    public ICommand DownCommand
    {
        get => _downCommand;
        set => SetProperty(ref _downCommand, value, nameof(DownCommand));
    }
}
