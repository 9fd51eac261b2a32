/*
 * Shows a player's detail popup with an action menu chosen by the server. The 好友_菜单 event carries
 * the player's ObjectId, numeric id, character id, name, faction and a list of menu codes. The
 * handler stores these, builds one menu row for each code that OperationMenuCode defines, sets the
 * icon and opens the view. Clicking a row sends that code, cast to an operation code, with the
 * stored ObjectId, and then hides the view.
 */
using MongoDB.Bson;
using Hope.Common.Meta;
using Hope.Common.Meta.Model;
using Peppermint.DataBinding;
using System.Collections;
using System.Collections.Generic;
using ExitGames.Client.Photon;
using System;
using Hope.Common.Code;
using System.Linq;

public class 视图_好友详情 : BaseViewModel<视图_好友详情>
{
    private void OnEnable()
    {
        NetworkFactory.AddSubEventListener(SubEventCode.好友_菜单, 好友_菜单);
    }

    private void OnDisable()
    {
        NetworkFactory.RemoveSubEventListener(SubEventCode.好友_菜单, 好友_菜单);
    }
    /// <summary>
    /// The target player's ObjectId from the last 好友_菜单 event; OnClickMenu sends it with every
    /// action.
    /// </summary>
    private ObjectId Id;
    public ObservableList<ItemViewModel> ItemList { get; set; } = new ObservableList<ItemViewModel>();
    public class ItemViewModel : BindableObject
    {
        private string _title;

        private ICommand _clickCommand;
        /// <summary>
        /// OnClickMenu casts this value straight to OperationEventCode, so each menu entry must
        /// share its numeric value with the operation it triggers.
        /// </summary>
        public readonly OperationMenuCode MenuCode;
        public ItemViewModel(OperationMenuCode item)
        {
            MenuCode = item;
            // The label is the enum member's name as written in code.
            Title = MenuCode.ToString();
        }
        public ICommand ClickCommand { get => _clickCommand; set => SetProperty(ref _clickCommand, value); }

        public string Title { get => _title; set => SetProperty(ref _title, value); }
    }

    private string _sprite;
    public string Sprite
    {
        get { return _sprite; }
        set { SetProperty(ref _sprite, value); }
    }

    private string _playerId;
    public string PlayerId
    {
        get { return _playerId; }
        set { SetProperty(ref _playerId, value); }
    }

    private string _playerName;
    public string PlayerName
    {
        get { return _playerName; }
        set { SetProperty(ref _playerName, value); }
    }

    /// <summary>
    /// Shown until the first 好友_菜单 event sets a faction.
    /// </summary>
    private string _factionName = "无";
    public string FactionName
    {
        get { return _factionName; }
        set { SetProperty(ref _factionName, value); }
    }
    private void 好友_菜单(EventData eventData)
    {
        ObjectId id;
        int playerId;
        byte characterId;
        string playerName;
        string faction;
        IList list;
        GameUtils.TryReadDic<ObjectId>(eventData.Parameters, 1, out id);
        // The numeric player id is displayed as a string through PlayerId.
        GameUtils.TryReadDic<int>(eventData.Parameters, 2, out playerId);
        GameUtils.TryReadDic<byte>(eventData.Parameters, 3, out characterId);
        GameUtils.TryReadDic<string>(eventData.Parameters, 4, out playerName);
        GameUtils.TryReadDic<string>(eventData.Parameters, 5, out faction);
        GameUtils.TryReadDic<IList>(eventData.Parameters, 6, out list);
        UnityEngine.Debug.LogFormat("好友_菜单" + id);
        this.Id = id;
        this.PlayerId = playerId.ToString();
        this.PlayerName = playerName;
        this.FactionName = faction;
        ItemList.Clear();
        // Each element is unboxed as short, so the list must hold boxed shorts. Codes that
        // OperationMenuCode does not define are skipped and produce no row.
        foreach (short item in list)
        {
            // Enum.IsDefined needs the value's type to match the enum's underlying type, and
            // throws ArgumentException otherwise.
            if (Enum.IsDefined(typeof(OperationMenuCode), item))
            {

                var vm = new ItemViewModel((OperationMenuCode)item);
                vm.ClickCommand = new DelegateCommand(() =>
                {
                    OnClickMenu(vm);
                });
                ItemList.Add(vm);
            }
        }
        // Same character table lookup as the friend lists: the icon is ModelMeta.IconPrefab of the
        // entry with this characterId.
        ModelObject m = MetaTable<CharacterObject>.ItemList.FirstOrDefault(p => p.Id == characterId).ModelMeta;
        Sprite = m.IconPrefab;
        // The view opens only after every field and the whole menu have been filled.
        View.Show();
    }

    private void OnClickMenu(ItemViewModel vm)
    {
        // The stored ObjectId is the only parameter, whichever action was clicked.
        NetworkFactory.SendOperationEvent((OperationEventCode)vm.MenuCode, new object[] { Id });
        View.Hide();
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
}
