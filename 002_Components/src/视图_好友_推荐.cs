/*
 * Drives the recommended-players panel. Showing it asks the server for recommendations, and the
 * reply replaces ViewModelList with fresh items built from each record plus the CharacterObject
 * meta table. Clicking a row makes it the only selected one and copies its id, name, icon and
 * model name into the panel's own bound properties. selectedId is then used by 申请添加好友 to send a
 * friend request and by ShowAddFriend to open the add-friend popup.
 */
using Hope.Common.Code;
using Hope.Common.Meta;
using Hope.Common.Meta.Model;

using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.UI;

using ExitGames.Client.Photon;
using Peppermint.DataBinding;
using MongoDB.Bson;

public class 视图_好友_推荐 : BaseViewModel<视图_好友_推荐>
{
    #region Bindings
    private string _selectedName;
    public ObservableList<ItemViewModel> ViewModelList { get; set; } = new ObservableList<ItemViewModel>();
    private string _modelName;

    public string SelectedName
    {
        get { return _selectedName; }
        set { SetProperty(ref _selectedName, value); }
    }

    public string ModelName
    {
        get { return _modelName; }
        set { SetProperty(ref _modelName, value); }
    }

    private string _selectedSprite;

    public string SelectedSprite
    {
        get { return _selectedSprite; }
        set { SetProperty(ref _selectedSprite, value); }
    }

    private bool _hasSelectedItem;

    public bool HasSelectedItem
    {
        get { return _hasSelectedItem; }
        set { SetProperty(ref _hasSelectedItem, value); }
    }
    #endregion


    #region Events
    /// <summary>
    /// Listens for recommendation replies only while enabled. OnDisable removes the same handler.
    /// </summary>
    private void OnEnable()
    {
        NetworkFactory.AddSubEventListener(SubEventCode.FriendRecomendResponse, 好友_推荐);
    }

    private void OnDisable()
    {
        NetworkFactory.RemoveSubEventListener(SubEventCode.FriendRecomendResponse, 好友_推荐);
    }

    #endregion

    #region Setups
    protected override void OnStart()
    {
    }

    #endregion

    /// <summary>
    /// Id of the clicked row. It stays ObjectId.Empty until a click, and it is not reset when a new
    /// list arrives.
    /// </summary>
    public ObjectId selectedId = ObjectId.Empty;

    #region Hide and Show
    protected override void OnShowStart()
    {
        NetworkFactory.SendOperationEvent(OperationEventCode.FriendRecommend);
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
    #endregion

    /// <summary>
    /// Sends whatever selectedId holds, so a row should have been clicked first.
    /// </summary>
    public void 申请添加好友()
    {
        NetworkFactory.SendOperationEvent(OperationEventCode.AddFriendByFid, selectedId);

    }

    /// <summary>
    /// Unselects all rows first so that only one is highlighted, then mirrors the row into the
    /// panel properties. HasSelectedItem becomes true here and false again when a new list arrives.
    /// </summary>
    protected void OnClickItem(ItemViewModel vm)
    {
        foreach (var m in ViewModelList) m.Selected = false;
        vm.Selected = true;

        selectedId = vm.Id;
        SelectedName = vm.Name;
        SelectedSprite = vm.Sprite;
        ModelName = vm.ModelName;
        HasSelectedItem = true;

    }

    #region NetEvent
    /// <summary>
    /// Parameter 1 is a list of records keyed 1 id, 2 character meta id (byte), 3 name and 4 level.
    /// The list is cleared first so that each reply replaces the previous recommendations, and the
    /// selection flag drops because the old rows are gone.
    /// </summary>
    public void 好友_推荐(EventData response)
    {
        IList fList;
        GameUtils.TryReadDic(response.Parameters, 1, out fList);

        ViewModelList.Clear();
        HasSelectedItem = false;

        foreach (Dictionary<byte, object> elem in fList)
        {
            var id = (ObjectId)elem[1];
            var characterId = (byte)elem[2];
            var name = (string)elem[3];
            var level = (int)elem[4];

            var vm = new ItemViewModel(id);

            var meta = Hope.Common.Meta.MetaTable<CharacterObject>.ItemList.FirstOrDefault(p => p.Id == characterId);
            var model = meta.ModelMeta;

            vm.Name = name;
            vm.Level = level;
            vm.Sprite = model.IconPrefab;
            vm.Meta = meta;
            vm.ModelName = meta.ModelMeta.Name;
            // The lambda captures this iteration's vm, so each row selects itself.
            vm.ClickCommand = new DelegateCommand(() => OnClickItem(vm));

            ViewModelList.Add(vm);
        }
        Debug.LogFormat("共推荐了 {0} 个玩家", ViewModelList.Count);
    }
    #endregion

    /// <summary>
    /// First throws InvalidOperationException when no row has selectedId, for example before any
    /// click or after the list was replaced.
    /// </summary>
    public void ShowAddFriend()
    {
        // The add-friend popup shows the picked player; its button sends the request.
        var vm = ViewModelList.First(p => p.Id == selectedId);
        BaseViewModel<视图_好友_添加好友>.Instance.Show(vm.Id, vm.Meta.Id, vm.Name, (byte)vm.Stage, (byte)vm.Level);
    }

    /// <summary>
    /// One recommended player. Meta holds the CharacterObject looked up from the record's character
    /// id.
    /// </summary>
    public class ItemViewModel : BindableObject
    {
        public ObjectId Id;
        public CharacterObject Meta;

        public ItemViewModel(ObjectId id)
        {
            Id = id;
        }

        private string _name;

        public string Name
        {
            get { return _name; }
            set { SetProperty(ref _name, value); }
        }

        private string _desc;

        public string Sprite
        {
            get { return _sprite; }
            set { SetProperty(ref _sprite, value); }
        }

        private string _sprite;

        public string ModelName
        {
            get { return _modelName; }
            set { SetProperty(ref _modelName, value); }
        }

        private string _modelName;

        private int _stage;
        public int Stage
        {
            get { return _stage; }
            set { SetProperty(ref _stage, value); }
        }

        private int _level;
        public int Level
        {
            get { return _level; }
            set { SetProperty(ref _level, value); }
        }

        private ICommand _clickCommand;
        public ICommand ClickCommand
        {
            get { return _clickCommand; }
            set { SetProperty(ref _clickCommand, value); }
        }

        private bool _selected;
        public bool Selected
        {
            get { return _selected; }
            set { SetProperty(ref _selected, value); }
        }
    }
}
