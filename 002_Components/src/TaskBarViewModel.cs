/*
 * Keeps a sorted, bound list of task-bar entries and a show/hide toggle for the task panel view.
 * Entries arrive as DBAddEvent and DBDeleteEvent messages for the task-bar table type. An add
 * updates an existing row with the same Id or inserts a new row and re-sorts; a delete removes the
 * matching row. The toggle button's label and isActive flag follow the view's finished show and
 * hide events, and the panel's Canvas is switched off during battles. Clicking a row sends an
 * immediate-complete operation for its entity.
 */
using Doozy.Engine;
using Doozy.Engine.UI;
using Hope.Common.Model;
using Peppermint.DataBinding;
using System.Linq;
using Hope.Common.Code;

public class TaskBarViewModel : BindableMonoBehaviour
{
    private string buttonName;
    private ICommand toggleCommand;
    /// <summary>
    /// Changes only when a show or hide animation finishes, not when Toggle is called.
    /// </summary>
    private bool isActive = false;
    public UIView _view;
    public static TaskBarViewModel Instance;
    private bool beforeBattleStatus;
    private UnityEngine.Canvas canvas;
    public ObservableList<ItemViewModel> ItemList { get; } = new ObservableList<ItemViewModel>();

    public string ButtonName
    {
        get => buttonName;
        set => SetProperty(ref buttonName, value);
    }
    public ICommand ToggleCommand
    {
        get => toggleCommand;
        set => SetProperty(ref toggleCommand, value);
    }

    private void Awake()
    {
        Instance = this;
    }
    private void Start()
    {
        _view = Doozy.Engine.UI.Base.UIComponentBase<UIView>.Database.FirstOrDefault(p => p.ViewName == "mini task panel");
        // Kept so that battle messages can hide the panel by disabling its Canvas without running
        // the view's hide behaviour.
        canvas = _view.GetComponent<UnityEngine.Canvas>();
        _view.ShowBehavior.OnFinished.Event.AddListener(OnViewShow);
        _view.HideBehavior.OnFinished.Event.AddListener(OnViewHide);

        this.ToggleCommand = new DelegateCommand(() => Toggle());

        BindingHelper.AddSource(nameof(TaskBarViewModel), this);

        Init();
    }

    private void OnDestroy()
    {
        _view.ShowBehavior.OnFinished.Event.RemoveListener(OnViewShow);
        _view.HideBehavior.OnFinished.Event.RemoveListener(OnViewHide);
    }

    private void OnViewShow()
    {
        // The newline stacks the two characters vertically on the button.
        ButtonName = "隐\n藏";
        isActive = true;
    }
    private void OnViewHide()
    {
        ButtonName = "显\n示";
        isActive = false;
    }
    void Toggle()
    {
        if (isActive)
        {
            _view.Hide();
        }
        else
        {
            _view.Show();
        }
    }
    void Init()
    {
        //同步任务栏. 改成服务器操作.
    }

    private void OnEnable()
    {
        Message.AddListener<DBAddEvent>(OnDbAdded);
        Message.AddListener<DBDeleteEvent>(OnTaskDeleted);
        // Both battle messages go to OnMMEvent, and overload resolution on the message type picks
        // whether to disable or enable.
        Message.AddListener<BattleStartMessage>(OnMMEvent);
        Message.AddListener<BattleEndMessage>(OnMMEvent);
    }
    
    private void OnDisable()
    {
        Message.RemoveListener<DBAddEvent>(OnDbAdded);
        Message.RemoveListener<DBDeleteEvent>(OnTaskDeleted);
        Message.RemoveListener<BattleStartMessage>(OnMMEvent);
        Message.RemoveListener<BattleEndMessage>(OnMMEvent);
    }

    private void OnMMEvent(BattleStartMessage obj)
    {
        // isActive and ButtonName are left untouched, so after the battle the panel returns in
        // whatever state it had before.
        this.canvas.enabled = false;
    }

    private void OnMMEvent(BattleEndMessage obj)
    {
        this.canvas.enabled = true;
    }

    void OnTaskDeleted(DBDeleteEvent obj)
    {
        //1.目前只有非战斗下任务有任务栏.原则上可以不用判断TableType
        if (obj.EntityType != TableTypeCode.任务栏)
        {
            return;
        }

        int id = (int)obj.Id;
        // A missing id is ignored, and only the first matching row is removed.
        var vm = ItemList.FirstOrDefault(p => p.Id == id);
        if (vm != null)
        {
            ItemList.Remove(vm);
        }
    }

    public void ResetTaskBar()
    {
        ItemList.Clear();
    }

    void OnDbAdded(DBAddEvent obj)
    {
        //1.目前只有非战斗下任务有任务栏.原则上可以不用判断TableType
        if (obj.EntityType != TableTypeCode.任务栏)
        {
            return;
        }
        TaskBarEntity model = (TaskBarEntity)obj.Item;

        //2.更新显示
        var vm = ItemList.FirstOrDefault(p => p.Id == model.Id);
        if (vm != null)
        {
            // An existing row keeps its original Model, so only Title and Content change; no
            // re-sort is needed because the Id is the same.
            vm.Title = model.Title;
            vm.Content = model.Content;
            return;
        }
        ItemList.Add(new ItemViewModel(model));
        // Keeps rows in ascending Id order: with 3 and 7 present, adding 5 yields 3, 5, 7.
        ItemList.Sort((a, b) => a.Id.CompareTo(b.Id));
    }

    public class ItemViewModel : BindableObject
    {
        private TaskBarEntity Model;
        public int Id => Model.Id;
        public ICommand _clickCommand;
        public ICommand ClickCommand
        {
            get => this._clickCommand;
            set => SetProperty(ref this._clickCommand, value);
        }

        public string _title;
        public string Title
        {
            get => this._title;
            set => SetProperty(ref this._title, value);
        }
        public string _content;
        public string Content
        {
            get => this._content;
            set => SetProperty(ref this._content, value);
        }
        public ItemViewModel(TaskBarEntity model)
        {
            Model = model;
            Title = model.Title;
            Content = model.Content;
            ClickCommand = new DelegateCommand(() => Invoke(Model));
        }

        void Invoke(TaskBarEntity model)
        {
            NetworkFactory.SendOperation(OperationCode.任务栏_立即完成, model.Id);
        }
    }
}
