/*
 * Shows another player's detail card with a menu of actions. Pressing the head icon asks the
 * server for details of the player behind mmo. The reply fills the id, name and faction, rebuilds
 * the menu from the codes the server sends, looks up the portrait by character type and opens
 * _ViewDetail. Choosing a menu entry sends that action for the stored player ObjectId and closes
 * both views. The reply listener lives only between OnEnable and OnDisable.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Peppermint.DataBinding;
using MongoDB.Bson;
using System.Collections.Generic;
using Hope.Common.Meta.Model;
using Hope.Common.Meta;
using System.Linq;
using Doozy.Engine.UI;


public class 视图_玩家详情 : BaseViewModel<视图_玩家详情>
{
    public Peppermint.DataBinding.ObservableList<ItemViewModel> ItemList { get; set; }
        = new Peppermint.DataBinding.ObservableList<ItemViewModel>();

    public class ItemViewModel : Peppermint.DataBinding.BindableObject
    {
        /// <summary>
        /// Kept readonly so the click handler sends the same code the row was built from. Title is
        /// only its enum name.
        /// </summary>
        public readonly Hope.Common.Code.OperationMenuCode MenuCode;

        public ItemViewModel(Hope.Common.Code.OperationMenuCode item)
        {
            MenuCode = item;
            Title = MenuCode.ToString();
        }

        public Peppermint.DataBinding.ICommand ClickCommand
        {
            get => _clickCommand;
            set => this.SetProperty(ref _clickCommand, value, "ClickCommand", false);
        }

        public string Title
        {
            get => _title;
            set => this.SetProperty(ref _title, value, "Title", false);
        }

        private string _title;
        private Peppermint.DataBinding.ICommand _clickCommand;

    }
    public Doozy.Engine.UI.UIView _ViewDetail;
    private MmoItemBinder mmo;
    /// <summary>
    /// The shown player's ObjectId. It is set by each detail reply and sent back with every menu
    /// action.
    /// </summary>
    ObjectId Id;
    public string Sprite
    {
        get => _sprite;
        set => this.SetProperty(ref _sprite, value);
    }

    public string PlayerId
    {
        get => _playerId;
        set => this.SetProperty(ref _playerId, value);
    }

    public string PlayerName
    {
        get => _playerName;
        set => this.SetProperty(ref _playerName, value);
    }

    public string FactionName
    {
        get => _factionName;
        set => this.SetProperty(ref _factionName, value);
    }
    string _factionName = "无";


    void OnEnable()
    {
        PlayerInputController.OnClickGroundAction += OnClickGround;
        NetworkFactory.AddSubEventListener(Hope.Common.Code.SubEventCode.On玩家详情, 玩家详情);

    }

    private void OnDisable()
    {
        PlayerInputController.OnClickGroundAction -= OnClickGround;
        NetworkFactory.RemoveSubEventListener(Hope.Common.Code.SubEventCode.On玩家详情, 玩家详情);
    }

    //点击地面
    private void OnClickGround(Vector3 position, List<GameObject> items)
    {
    }

    public void OnClickHeadIcon()
    {
        // Does nothing until mmo is set. The request carries the bound view model's id, and the
        // answer comes back through 玩家详情.
        if (mmo != null)
        {
            NetworkFactory.SendOperationEvent(Hope.Common.Code.OperationEventCode.On玩家详情, mmo.ViewModel.Id);
        }
    }


    void 玩家详情(ExitGames.Client.Photon.EventData eventData)
    {
        // Keys 1 to 6 carry the ObjectId, numeric player id, character type, name, faction and a
        // list of menu codes. PlayerId displays the numeric id, while the ObjectId is kept for
        // later requests.
        GameUtils.TryReadDic(eventData.Parameters, 1, out ObjectId playerId);
        GameUtils.TryReadDic(eventData.Parameters, 2, out int playerId2);
        GameUtils.TryReadDic(eventData.Parameters, 3, out byte characterType);
        GameUtils.TryReadDic(eventData.Parameters, 4, out string playerName);
        GameUtils.TryReadDic(eventData.Parameters, 5, out string factionName);
        GameUtils.TryReadDic(eventData.Parameters, 6, out System.Collections.IList items);

        Id = playerId;
        PlayerId = playerId2.ToString();
        PlayerName = playerName;
        FactionName = factionName;

        // The menu is cleared first, so each reply replaces the previous player's actions.
        ItemList.Clear();

        foreach (short item in items)
        {
            // A code that is not defined in OperationMenuCode is skipped, so an unknown action
            // from the server produces no button.
            if (System.Enum.IsDefined(typeof(Hope.Common.Code.OperationMenuCode), item))
            {
                var vm = new ItemViewModel((Hope.Common.Code.OperationMenuCode)item);

                vm.ClickCommand = new Peppermint.DataBinding.DelegateCommand(() =>
                {
                    OnClickMenu(vm);
                });

                ItemList.Add(vm);
            }
        }
        // The portrait comes from the CharacterObject whose Id equals the character type byte.
        var modelObject = MetaTable<CharacterObject>.ItemList
            .FirstOrDefault(p => p.Id == characterType).ModelMeta;
        Sprite = modelObject.IconPrefab;
        _ViewDetail.Show(true);
    }

    void OnClickMenu(ItemViewModel vm)
    {
        // The menu code's numeric value is cast straight to an operation code, so each menu entry
        // triggers the operation with the same number.
        NetworkFactory.SendOperationEvent((Hope.Common.Code.OperationEventCode)vm.MenuCode, Id);
        View.Hide(true);
        _ViewDetail.Hide(true);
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

    private string _sprite;
    private string _playerId;
    private string _playerName;
}
