/*
 * Lists incoming friend requests and lets the player accept or reject the selected one. Opening
 * the view clears the friend view's new-request flag and asks the server for the full list. The
 * list reply rebuilds the rows, a new-request push appends one row and sets the flag again, and
 * the processed-request reply removes the matching row. Clicking a row stores selectedId, which 同意
 * and 拒绝 send with a result code. All three server events are handled only while the component is
 * enabled.
 */
using MongoDB.Bson;
using System.Collections;
using System.Collections.Generic;
using ExitGames.Client.Photon;
using UnityEngine;
using Peppermint.DataBinding;
using System.Linq;
using Hope.Common.Meta;
using Hope.Common.Meta.Model;
using Hope.Common.Code;

public class 视图_好友_申请列表 : BaseViewModel<视图_好友_申请列表>
{
    private void OnEnable()
    {
        // Each handler added here is removed in OnDisable with the same code and method.
        NetworkFactory.AddSubEventListener(SubEventCode.好友_申请列表, 好友_申请列表);
        NetworkFactory.AddSubEventListener(SubEventCode.好友_处理好友申请, 好友_处理好友申请);
        NetworkFactory.AddSubEventListener(SubEventCode.好友_新申请通知, 好友_新申请通知);
    }

    private void OnDisable()
    {
        NetworkFactory.RemoveSubEventListener(SubEventCode.好友_申请列表, 好友_申请列表);
        NetworkFactory.RemoveSubEventListener(SubEventCode.好友_处理好友申请, 好友_处理好友申请);
        NetworkFactory.RemoveSubEventListener(SubEventCode.好友_新申请通知, 好友_新申请通知);
    }

    private void 好友_新申请通知(EventData response)
    {
        // The flag lives on the friend view singleton, so it is set even while this panel is
        // closed. OnShowStart clears it when the panel opens.
        BaseViewModel<视图_好友>.Instance.HasNewCandidate = true;
        // The push's parameter dictionary is used as a row directly, so it must use the same keys
        // as the list elements that AddItem reads.
        AddItem(response.Parameters);
    }

    private void 好友_处理好友申请(EventData response)
    {
        ObjectId id;
        Debug.LogFormat("好友_处理好友申请 处理完毕");
        // Parameter 1 is the id of the processed request. If no row has that id, the list is left
        // unchanged.
        GameUtils.TryReadDic<ObjectId>(response.Parameters, 1, out id);
        var item = ViewModelList.FirstOrDefault(p => p.Id == id);
        if (item != null)
            ViewModelList.Remove(item);

        // The selection is cleared whichever row was removed, so the detail area hides after any
        // processed request.
        HasSelectedItem = false;
    }

    public ObservableList<ItemViewModel> ViewModelList { get; set; } = new ObservableList<ItemViewModel>();
    public class ItemViewModel : BindableObject
    {
        public ObjectId Id;
        public CharacterObject Meta;
        private string _name;
        private string _desc;
        private string _sprite;
        private string _modelName;
        private int _level;
        private ICommand _clickCommand;
        private bool _selected;

        public ItemViewModel(ObjectId id)
        {
            Id = id;
        }
        public string Name { get => _name; set => SetProperty(ref _name, value); }
        public string Sprite { get => _sprite; set => SetProperty(ref _sprite, value); }
        public string ModelName { get => _modelName; set => SetProperty(ref _modelName, value); }
        public int Level { get => _level; set => SetProperty(ref _level, value); }
        public ICommand ClickCommand { get => _clickCommand; set => SetProperty(ref _clickCommand, value); }

        public bool Selected
        {
            get => _selected;
            set
            {
                SetProperty(ref _selected, value);

            }
        }
    }
    /// <summary>
    /// Not reset when the list is rebuilt, so 同意 or 拒绝 after a refresh still send the last clicked
    /// id.
    /// </summary>
    public ObjectId selectedId = ObjectId.Empty;
    private string _selectedName;

    public string SelectedName { get => _selectedName; set => SetProperty(ref _selectedName, value); }

    private string _modelName;
    public string ModelName { get => _modelName; set => SetProperty(ref _modelName, value); }

    private string _selectedSprite;
    public string SelectedSprite { get => _selectedSprite; set => SetProperty(ref _selectedSprite, value); }
    private bool _hasSelectedItem;
    public bool HasSelectedItem { get => _hasSelectedItem; set => SetProperty(ref _hasSelectedItem, value); }
    private int _totalCount;
    public int TotalCount
    {
        get { return _totalCount; }
        set { SetProperty(ref _totalCount, value); }
    }
    public void 全部忽略()
    {
        视图_冒泡消息.ShowMessage("开发中");
    }

    public void 全部添加()
    {
        视图_冒泡消息.ShowMessage("开发中");
    }

    public void 同意()
    {
        // The parameters are the request id followed by the result as a byte. The server's
        // 好友_处理好友申请 reply then removes the row.
        NetworkFactory.SendOperationEvent(OperationEventCode.好友_处理好友申请, new object[]
        {
            selectedId,(byte)ProcessFriendRequestResult.Accepted
        });
    }

    public void 拒绝()
    {
        NetworkFactory.SendOperationEvent(OperationEventCode.好友_处理好友申请, new object[]
        {
            selectedId,(byte)ProcessFriendRequestResult.Reject
        });
    }

    public void 好友_申请列表(EventData response)
    {
        IList list;
        GameUtils.TryReadDic<IList>(response.Parameters, 1, out list);
        ViewModelList.Clear();
        HasSelectedItem = false;
        // This value is overwritten after the loop with the number of rows actually added, and
        // that later value is the one that stays.
        TotalCount = list.Count;
        foreach (Dictionary<byte, object> item in list)
        {
            AddItem(item);
        }
        this.TotalCount = ViewModelList.Count;
        Debug.LogFormat("收到了申请列表 {0}", ViewModelList.Count);
    }
    private void AddItem(Dictionary<byte, object> dic)
    {
        // Request rows use different keys from search rows: 0 for the id, 3 for the character
        // table id, 4 for the name and 5 for the level.
        var id = (ObjectId)dic[0];
        byte characterId = (byte)dic[3];
        string name = (string)dic[4];
        int level = (int)dic[5];
        Debug.LogFormat("{0} 向您发出了好友申请", name);
        var vm = new ItemViewModel(id);
        // The matching character entry supplies the icon through ModelMeta.IconPrefab and is kept
        // as Meta.
        var c = MetaTable<CharacterObject>.ItemList.FirstOrDefault(p => p.Id == characterId);
        ModelObject m = c.ModelMeta;
        vm.Name = name;
        vm.Level = level;
        vm.Sprite = m.IconPrefab;
        vm.Meta = c;
        // The lambda captures this vm, so each row selects itself.
        vm.ClickCommand = new DelegateCommand(() =>
        {
            OnClickItem(vm);
        });
        ViewModelList.Add(vm);
    }

    /// <summary>
    /// Single selection works as in the search panel: every row is cleared, then the clicked one is
    /// marked and copied into the panel fields.
    /// </summary>
    protected void OnClickItem(ItemViewModel vm)
    {
        foreach (var item in ViewModelList)
        {
            item.Selected = false;
        }
        vm.Selected = true;
        selectedId = vm.Id;
        SelectedName = vm.Name;
        SelectedSprite = vm.Sprite;
        ModelName = vm.ModelName;
        Debug.LogFormat("ModelName is " + ModelName);
        HasSelectedItem = true;
    }

    protected override void OnStart()
    {
    }

    protected override void OnShowStart()
    {
        // The flag is cleared before the request is sent, so a push that arrives while the list is
        // loading sets it again.
        BaseViewModel<视图_好友>.Instance.HasNewCandidate = false;
        // Sent with no parameters. The reply arrives in 好友_申请列表, which rebuilds the rows.
        NetworkFactory.SendOperationEvent(OperationEventCode.好友_申请列表);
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
}
