/*
 * Shows an NPC menu sent by the server and hides it when the hero walks away or a different map
 * loads. OnOpenNpcMenu fills the header and builds one clickable item per menu entry through
 * ShowMenu. It then remembers the hero's position and current map id, and those two fields feed
 * the movement and map-load checks. Clicking an item sends its activity type id and code to the
 * server and hides the panel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Hope.Common.Code;
using Hope.Common.Meta;
using Hope.Common.Meta.Model;
using Hope.Common.Model;
using Hope.Common.Protocol;
using Peppermint.DataBinding;
using UnityEngine;

public class 视图_NPC交互面板 : BaseViewModel<视图_NPC交互面板> {

    /// <summary>
    /// Rebuilt from scratch each time a menu opens; each entry's click command is bound to its own
    /// NpcMenuItem.
    /// </summary>
    public ObservableList<ItemViewModel> ItemList { get; set; } = new ObservableList<ItemViewModel> ();

    private string _npcName;
    private string _content;
    private string _sprite;

    public string NpcName {
        get => _npcName;
        set => SetProperty (ref _npcName, value);
    }

    public string Content {
        get => _content;
        set => SetProperty (ref _content, value);
    }

    public string Sprite {
        get => _sprite;
        set => SetProperty (ref _sprite, value);
    }

    void OnEnable () {
        NetworkFactory.AddEventListener (EventCode.打开NPC菜单, OnOpenNpcMenu);
        NetworkFactory.AddSubEventListener (SubEventCode.加载地图, On加载地图);
        HeroManager.OnHeroPositionChanged += OnHeroPositionChanged;
    }

    void OnDisable () {
        NetworkFactory.RemoveEventListener (EventCode.打开NPC菜单, OnOpenNpcMenu);
        NetworkFactory.RemoveSubEventListener (SubEventCode.加载地图, On加载地图);
        HeroManager.OnHeroPositionChanged -= OnHeroPositionChanged;
    }

    /// <summary>
    /// Hides the open panel once the hero moves 5 or more units on either axis from where the menu
    /// opened. For example, opened at x 10, moving to 14 keeps it and 15 hides it. A currentMapId
    /// of 0 means no menu has been opened yet, so nothing is checked.
    /// </summary>
    private void OnHeroPositionChanged (Vector pos) {
        if (currentMapId == 0) return;
        if (Math.Abs (pos.X - currentPosition.x) >= 5 || Math.Abs (pos.Y - currentPosition.y) >= 5) {
           if(View.IsVisible) View.Hide(true);
        }
    }

    /// <summary>
    /// Hides the panel when the map that loads differs from the one the menu was opened on.
    /// </summary>
    private void On加载地图 (ExitGames.Client.Photon.EventData response) {
        if (currentMapId == 0) return;
        GameUtils.TryReadDic (response.Parameters, DataKey.地图序号, out byte mapId);
        if (mapId != currentMapId) {
            if(View.IsVisible) View.Hide(true);
        }
    }

    private void OnOpenNpcMenu (ExitGames.Client.Photon.EventData eventData) {

        GameUtils.TryReadDic (eventData.Parameters, DataKey.模型编号, out short modelId);
        GameUtils.TryReadDic (eventData.Parameters, DataKey.名字, out string npcName);
        GameUtils.TryReadDic (eventData.Parameters, DataKey.内容, out string content);
        GameUtils.TryReadDic (eventData.Parameters, DataKey.扩展, out System.Collections.IList values);
        // Each entry of the extension list is a byte-keyed dictionary that ShowMenu deserializes
        // into an NpcMenuItem.
        var valueList = values.Cast<Dictionary<byte, object>> ().ToList ();
        ShowMenu (modelId, npcName, content, valueList);
        // Recorded after the panel is shown, so the distance and map checks measure from where the
        // menu was opened.
        currentPosition = HeroManager.Instance.ViewModel.MyBinder.transform.position;
        currentMapId = Assets.Other.Components.Map.Scripts.MapManager.Meta.Id;
    }

    protected void ShowMenu (short modelId, string npcName, string content, List<Dictionary<byte, object>> data) {
        var modelObject = MetaTable<ModelObject>.ItemList.FirstOrDefault (p => p.Id == modelId);
        Sprite = modelObject.IconPrefab;
        NpcName = npcName;
        Content = content;
        ItemList.Clear ();
        foreach (var item in data) {
            var menuItem = new NpcMenuItem ();
            NetworkDataContract<NpcMenuItem>.Deserialize (item, menuItem);
            var itemViewModel = new ItemViewModel (menuItem);
            // menuItem is declared inside the loop, so each lambda captures its own item rather
            // than the last one.
            itemViewModel.ClickCommand = new DelegateCommand (() => OnClickItem (menuItem));
            ItemList.Add (itemViewModel);
        }
        View.Show (true);
    }

    private void OnClickItem (NpcMenuItem item) {
        Debug.LogFormat ("you clicked npc menu item");
        var dataItem = NetworkDataContract<NpcMenuItem>.Serialize (item);
        NetworkFactory.SendOperationEvent (OperationEventCode.点击NPC菜单项, item.ActivityTypeId, item.Code);
        View.Hide (true);
    }

    protected override void OnStart () { }
    protected override void OnShowStart () { }
    protected override void OnShowFinished () { }
    protected override void OnHideStart () { }
    protected override void OnHideFinished () { }

    /// <summary>
    /// Row binding for one menu entry: it copies only the title, and ShowMenu assigns ClickCommand
    /// after construction.
    /// </summary>
    public class ItemViewModel : BindableObject {

        public ItemViewModel (NpcMenuItem item) {
            this.Title = item.Title;
        }

        private string _title;

        public string Title {
            get { return _title; }
            set { SetProperty (ref _title, value); }
        }

        private ICommand _clickCommand;

        public ICommand ClickCommand {
            get { return _clickCommand; }
            set { SetProperty (ref _clickCommand, value); }

        }
    }

    private Vector3 currentPosition = Vector3.zero;
    private byte currentMapId;

}
