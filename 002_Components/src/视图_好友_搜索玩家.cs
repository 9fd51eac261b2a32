/*
 * Drives the friend-search panel. 搜索 sends the input field's text to the server. The reply comes
 * through a sub-event listener that is registered only while the component is enabled, and it
 * rebuilds the bound list of result rows. Each row carries a click command that routes back to
 * OnClickItem, which keeps one row selected and copies its name, sprite and model name into
 * panel-level properties. selectedId is the state shared between that click and the two actions on
 * the chosen player: 申请添加好友 sends it directly, and ShowAddFriend looks the row up again to open
 * the add-friend popup.
 */
using Hope.Common.Meta;
using Hope.Common.Meta.Model;
using MongoDB.Bson;
using ExitGames.Client.Photon;
using Peppermint.DataBinding;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Hope.Common.Code;
public class 视图_好友_搜索玩家 : BaseViewModel<视图_好友_搜索玩家>
{
    private void OnEnable()
    {
        // OnDisable removes this same code and method, so search replies rebuild the list only
        // while the component is enabled.
        NetworkFactory.AddSubEventListener(SubEventCode.好友_搜索玩家, 搜索玩家结果);
    }
    private void OnDisable()
    {
        NetworkFactory.RemoveSubEventListener(SubEventCode.好友_搜索玩家, 搜索玩家结果);
    }
    /// <summary>
    /// Bound result rows; each search reply clears and refills this list.
    /// </summary>
    public ObservableList<ItemViewModel> ViewModelList { get; set; } = new ObservableList<ItemViewModel>();
    /// <summary>
    /// One search result. Id is the player's ObjectId, and Meta is the character table entry that
    /// supplies the icon and model name.
    /// </summary>
    public class ItemViewModel : BindableObject
    {
        public ObjectId Id;
        public CharacterObject Meta;
        private string _name;
        private string _desc;
        private string _sprite;
        private string _modelName;
        private int _stage;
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
        public int Stage { get => _stage; set => SetProperty(ref _stage, value); }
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
    /// Set by OnClickItem. It stays ObjectId.Empty until the first click and is not reset when a
    /// new search clears the list.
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
    public InputField searchString;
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

    public void 搜索()
    {
        // The raw input text is the only operation parameter; it is not trimmed or checked here.
        NetworkFactory.SendOperationEvent(OperationEventCode.好友_搜索玩家, new object[] { searchString.text });
    }

    public void 申请添加好友()
    {
        NetworkFactory.SendOperationEvent(OperationEventCode.好友_申请, new object[] { selectedId });
    }
    /// <summary>
    /// Every row is deselected before the clicked one is marked, so at most one row shows Selected
    /// at a time.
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
        HasSelectedItem = true;
    }
    public void 搜索玩家结果(EventData response)
    {
        IList list;
        // Reply parameter 1 holds the result list, and each element is a byte-keyed dictionary.
        GameUtils.TryReadDic<IList>(response.Parameters, 1, out list);
        // The old selection's row is gone, so HasSelectedItem is cleared along with the list to
        // hide the detail area.
        ViewModelList.Clear();
        HasSelectedItem = false;

        foreach (Dictionary<byte, object> item in list)
        {
            // Row keys are 1 for the ObjectId, 2 for the character table id, 3 for the name and 4
            // for the level. The casts need exactly these boxed types.
            ObjectId id = (ObjectId)item[1];
            byte characterId = (byte)item[2];
            string name = (string)item[3];
            int level = (int)item[4];
            var vm = new ItemViewModel(id);
            // characterId picks the CharacterObject whose Id matches, and its ModelMeta supplies
            // both the icon prefab and the model name.
            CharacterObject c = MetaTable<CharacterObject>.ItemList.FirstOrDefault(p => p.Id == characterId);
            ModelObject m = c.ModelMeta;
            vm.Name = name;
            vm.Level = level;
            vm.Sprite = m.IconPrefab;
            vm.Meta = c;
            vm.ModelName = c.ModelMeta.Name;
            // The lambda captures this row's vm, so each row's command selects its own entry.
            vm.ClickCommand = new DelegateCommand(() =>
            {
                OnClickItem(vm);
            });
            ViewModelList.Add(vm);
        }
        Debug.LogFormat("共搜索到了 {0} 个玩家", ViewModelList.Count);
    }
    public void ShowAddFriend()
    {
        // The add-friend popup shows the picked player; its button sends the request.
        var vm = ViewModelList.First(p => p.Id == selectedId);
        // Meta.Id is the character table id that the popup uses to find the icon. Stage and Level
        // are narrowed to byte to fit Show's parameters.
        BaseViewModel<视图_好友_添加好友>.Instance.Show(vm.Id, vm.Meta.Id, vm.Name, (byte)vm.Stage, (byte)vm.Level);
    }
}
