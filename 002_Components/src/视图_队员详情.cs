/*
 * Builds and shows a player's action menu when a player-menu event arrives. The handler reads the
 * player's id, level, model, name, faction and a list of menu codes, and fills the bound
 * properties. It then adds one ItemViewModel per code that OperationMenuCode defines and shows the
 * view. Clicking an entry sends its code as an operation event with the stored player id, then
 * hides the view. The listener is added in OnEnable and removed in OnDisable.
 */
using ExitGames.Client.Photon;
using Hope.Common.Code;
using Hope.Common.Meta;
using Hope.Common.Meta.Model;
using MongoDB.Bson;
using Peppermint.DataBinding;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class 视图_队员详情 : BaseViewModel<视图_队员详情>
{
    public class ItemViewModel : BindableObject
    {
        /// <summary>
        /// When clicked, this code is cast to OperationEventCode, so the menu codes must share
        /// numeric values with the operations they should send.
        /// </summary>
        public readonly OperationMenuCode MenuCode;
        private ICommand _clickCommand;
        private string _title;
        public ItemViewModel(OperationMenuCode item)
        {
            MenuCode = item;
            // The button label is the enum member's name.
            Title = MenuCode.ToString();
        }
        public ICommand ClickCommand { get => _clickCommand; set => SetProperty(ref _clickCommand, value); }
        public string Title { get => _title; set => SetProperty(ref _title, value); }
    }

    public ObservableList<ItemViewModel> ItemList { get; set; } = new ObservableList<ItemViewModel>();
    /// <summary>
    /// Set by the latest player-menu event and sent with every menu click.
    /// </summary>
    private ObjectId Id;
    private string _sprite;

    private string _playerId;

    public string Sprite
    {
        get => _sprite; set => SetProperty(ref _sprite, value);
    }

    public string PlayerId
    {
        get => _playerId; set => SetProperty(ref _playerId, value);
    }

    /// <summary>
    /// _factionName shows 无 until the first event sets it.
    /// </summary>
    private string _playerName, _factionName = "无";

    public string PlayerName { get => _playerName; set => SetProperty(ref _playerName, value); }
    public string FactionName { get => _factionName; set => SetProperty(ref _factionName, value); }

    void OnEnable()
    {
        NetworkFactory.AddSubEventListener(SubEventCode.PlayerMenu, OnOpenPlayerMenuEvent);

    }

    void OnDisable()
    {
        NetworkFactory.RemoveSubEventListener(SubEventCode.PlayerMenu, OnOpenPlayerMenuEvent);

    }

    void OnOpenPlayerMenuEvent(EventData eventData)
    {
        Debug.LogFormat("OnOpenPlayerMenuEvent");
        GameUtils.TryReadDic(eventData.Parameters, 1, out ObjectId playerId);
        GameUtils.TryReadDic(eventData.Parameters, 2, out int level);
        GameUtils.TryReadDic(eventData.Parameters, 3, out short modelId);
        GameUtils.TryReadDic(eventData.Parameters, 4, out string playerName);
        GameUtils.TryReadDic(eventData.Parameters, 5, out string factionName);
        // Key 6 holds the menu codes offered for this player.
        GameUtils.TryReadDic(eventData.Parameters, 6, out IList operationList);
        Id = playerId;
        PlayerId = level.ToString();
        PlayerName = playerName;
        FactionName = factionName;

        // The list is rebuilt on every event, so entries from an earlier player do not carry over.
        ItemList.Clear();
        // Each entry is unboxed as short, and codes that OperationMenuCode does not define are
        // skipped, so only known actions get a button.
        foreach (short item in operationList)
        {
            if (Enum.IsDefined(typeof(OperationMenuCode), item))
            {

                var vm = new ItemViewModel((OperationMenuCode)item);
                // vm is declared inside the loop, so each lambda captures its own item and sends
                // that item's code.
                vm.ClickCommand = new DelegateCommand(() => { OnClickMenu(vm); });
                ItemList.Add(vm);
            }
        }

        var Modelobject = MetaTable<ModelObject>.ItemList.FirstOrDefault(p => p.Id == modelId);
        Sprite = Modelobject.IconPrefab;
        // The view is shown only after all bound properties and the menu list are filled.
        View.Show();

    }

    private void OnClickMenu(ItemViewModel vm)
    {
        NetworkFactory.SendOperationEvent((OperationEventCode)vm.MenuCode, Id);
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
