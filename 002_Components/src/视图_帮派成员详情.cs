/*
 * Shows the details of one faction member when the server pushes a member-detail sub-event. While
 * the component is enabled, the handler reads the member's ids, names and a list of menu codes,
 * then fills the bound properties. It rebuilds one button per recognised menu code, sets the
 * portrait from character metadata, and shows the view. Pressing a button sends that code back as
 * an operation carrying the stored member ObjectId, then hides the view.
 */
using System;
using Hope.Common.Code;
using Hope.Common.Meta.Model;
using JetBrains.Annotations;
using MongoDB.Bson;
using Peppermint.DataBinding;
using System.Linq;
using ExitGames.Client.Photon;
using System.Collections;
using System.Collections.Generic;
using Hope.Common.Meta;
using UnityEngine;

public class 视图_帮派成员详情 : BaseViewModel<视图_帮派成员详情>
{
    /// <summary>
    /// Last member ObjectId received; OnClickMenu sends it as the only argument, so every button
    /// acts on the member most recently shown.
    /// </summary>
    ObjectId Id;
    public string  Sprite
    {
        get => _sprite;
        set => SetProperty(ref _sprite, value);
    }

    public  string PlayerId
    {
        get => _playerId;
        set => SetProperty(ref _playerId, value);
    }

    public string PlayerName
    {
        get => _playerName;
        set => SetProperty(ref _playerName, value);
    }
    public string FactionName
    {
        get => _factionName;
        set => SetProperty(ref _factionName, value);
    }

    public ObservableList<ItemViewModel> ItemList { get; set; } = new ObservableList<ItemViewModel>();
    string _sprite;
    string _playerId;
    string _playerName;
    /// <summary>
    /// Starts with a fixed placeholder text that the first detail event overwrites.
    /// </summary>
    string _factionName = "无";

    /// <summary>
    /// The listener is added here and removed in OnDisable with the same handler, so detail events
    /// are handled only while the component is enabled.
    /// </summary>
    void OnEnable()
    {        
        NetworkFactory.AddSubEventListener(SubEventCode.BelongFaction_MemberDetail,帮派_成员详情);
    }

    void OnDisable()
    {
        NetworkFactory.RemoveSubEventListener(SubEventCode.BelongFaction_MemberDetail,帮派_成员详情);
    }
    /// <summary>
    /// Parameters are read by plain numeric keys 1 to 6 rather than through ParameterCode.
    /// </summary>
    void 帮派_成员详情(EventData eventData)
    {
        byte characterId;
        ObjectId id;
        GameUtils.TryReadDic(eventData.Parameters, 1, out id);
        int playerId;
        GameUtils.TryReadDic(eventData.Parameters, 2, out playerId);         
        GameUtils.TryReadDic(eventData.Parameters, 3, out characterId);            
        string playerName;
        GameUtils.TryReadDic(eventData.Parameters, 4, out playerName);          
        string factionName;
        GameUtils.TryReadDic(eventData.Parameters, 5, out factionName);          
        IList menuCode;
        GameUtils.TryReadDic(eventData.Parameters, 6, out menuCode);     
        Debug.LogFormat("帮派_成员详情"+id.ToString());
        this.Id = id;
        PlayerId = playerId.ToString();
        PlayerName = playerName;
        FactionName = factionName;

        // Cleared first so a new event replaces the previous member's buttons instead of appending
        // to them.
        ItemList.Clear();
        // Each element is cast to short, and codes not defined in OperationMenuCode are skipped; a
        // list of three codes with one undefined yields two buttons.
        foreach (short code in menuCode){
            if(Enum.IsDefined(typeof(OperationMenuCode), code)){
                var vm = new ItemViewModel((OperationMenuCode)code);
                // The lambda captures this iteration's vm, so each button passes its own item to
                // OnClickMenu.
                vm.ClickCommand = new DelegateCommand(()=>{
                    OnClickMenu(vm);
                });
                ItemList.Add(vm);
            }
        }

        // Picks the character metadata whose Id equals the byte characterId read from key 3.
        var @charinfo = MetaTable<CharacterObject>.ItemList.FirstOrDefault(p=>p.Id==characterId);
        Sprite = @charinfo.ModelMeta.IconPrefab;
        // Shown only after every bound property and the button list are set.
        View.Show();  
    }

    void OnClickMenu(ItemViewModel vm)
    {
        // The cast keeps the numeric value, so menu code N is sent as operation event N.
        NetworkFactory.SendOperationEvent((OperationEventCode)vm.MenuCode,new object[]{
            Id,
        });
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

    /// <summary>
    /// One menu button; Title is the enum member's name from ToString.
    /// </summary>
    public class ItemViewModel : BindableObject
    {
        public readonly OperationMenuCode MenuCode;
        public ItemViewModel(OperationMenuCode item)
        {
            MenuCode = item;
            Title = MenuCode.ToString();
        }
    
        public ICommand ClickCommand
        {
            get => _clickCommand;
            set => SetProperty(ref _clickCommand, value,false);
        }

        public string Title
        {
            get => _title;
            set => SetProperty(ref _title, value,false);
        }

        string _title;

        ICommand _clickCommand;
    }

}
