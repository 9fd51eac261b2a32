/*
 * Summon battle instruction: OnInit clears the chosen pet, asks the server for the pets available
 * in battle and loads a UI node. The server's response rebuilds the bound list of ItemViewModel
 * rows. Clicking a row reaches SetFunctionId through the static Instance, which checks the pet's
 * battle status and sends a Call action with its id. Awake registers the response listener and
 * binding source and OnDestroy removes the listener, so responses are handled only while this
 * object exists.
 */
using System.Collections.Generic;
using System.Linq;
using Cysharp.Text;
using Doozy.Engine;
using Hope.Common;
using Hope.Common.Code;
using Hope.Common.Meta;
using Hope.Common.Meta.Model;
using Hope.Common.Model;
using MongoDB.Bson;
using Peppermint.DataBinding;
using UnityEngine;
using UnityEngine.UI;

public class BI_召唤 :BattleInstruction
{
    /// <summary>
    /// Binding source, registered as "召唤视图", holding the rows the summon panel lists.
    /// </summary>
    public class 召唤视图:BindableObject
    {
        public ObservableList<ItemViewModel> ViewModelList
        {
            get; set;
        } = new ObservableList<ItemViewModel>();
    }

    /// <summary>
    /// One pet row; its click forwards the pet id to the active instruction.
    /// </summary>
    public class ItemViewModel : BindableObject
    {
        AnimalObject meta;

        public ItemViewModel(ObjectId id, int metaId)
        {
            Id = id;
            // Uses the first animal meta whose Id equals the pet's meta id; its prefab icon
            // becomes the row sprite.
            meta = MetaTable<AnimalObject>.ItemList.FirstOrDefault(p => p.Id == metaId);
            ClickCommand = new Peppermint.DataBinding.DelegateCommand(OnClick);
            Sprite = meta.PrefabModel.IconPrefab;
        }

        void OnClick()
        {
            BI_召唤.Instance.SetFunctionId(Id);
        }

        private ICommand _clickCommand;

        public ICommand ClickCommand
        {
            get => _clickCommand;
            set { SetProperty(ref _clickCommand, value); }
        }

        private int _stage;

        public int Stage
        {
            get => _stage;
            set { SetProperty(ref _stage, value); }
        }

        private int _level;

        public int Level
        {
            get => _level;
            set { SetProperty(ref _level, value); }
        }

        private string _nickName;

        public string NickName
        {
            get => _nickName;
            set { SetProperty(ref _nickName, value); }
        }

        public ObjectId Id;

        private bool _active;

        public bool Active
        {
            get => _active;
            set { SetProperty(ref _active, value); }
        }

        private string _sprite;

        public string Sprite
        {
            get => _sprite;
            set { SetProperty(ref _sprite, value); }
        }
        
        private AnimalBattleStatus _status;

        public AnimalBattleStatus Status
        {
            get => _status;
            set { SetProperty(ref _status, value); }
        }
    }

    public static BI_召唤 Instance;
    召唤视图 vm;
    
    /// <summary>
    /// The pet picked last: set by SetFunctionId even when the pick is then rejected, and cleared
    /// to ObjectId.Empty by OnInit.
    /// </summary>
    [HideInInspector]
    public ObjectId functionId;

    public Hope.Common.Meta.Model.PropObject meta;

    void Awake()
    {
        Instance = this;
        vm = new 召唤视图();

        NetworkFactory.AddResponseListener(OperationCode.LoadBattleAnimals, OnLoadBattleAnimalsResponse);
        
        BindingHelper.AddSource("召唤视图",vm);
    }
    
    void Start()
    {
    }

    void OnDestroy()
    {
        NetworkFactory.RemoveResponseListener(OperationCode.LoadBattleAnimals, OnLoadBattleAnimalsResponse);
    }

    public override void OnInit()
    {
        functionId = ObjectId.Empty;
        NetworkFactory.SendOperation(OperationCode.LoadBattleAnimals);
        GraphNodeLoader.LoadNode("战斗","人物召唤");
    }

    public void OnLoadBattleAnimalsResponse(ExitGames.Client.Photon.OperationResponse response)
    {
        // Each response replaces the whole list rather than merging into it.
        vm.ViewModelList.Clear();

        GameUtils.TryReadDic(response.Parameters, (byte)TransferDataKey.BattleAnimalList, out System.Collections.IList list);
            
        // Each entry is a byte-keyed dictionary. Unboxing needs the exact types sent, such as
        // short for the meta id and int for the level, or the cast throws InvalidCastException.
        foreach (Dictionary<byte,object> item in list)
        {
            var id = (ObjectId) item[(byte) TransferDataKey.EntityId];
            var metaid = (short) item[(byte) TransferDataKey.MetaId];
            var nickName = (string)item[(byte)TransferDataKey.Nickname];
            var level = (int)item[(byte) TransferDataKey.AnimalLevel];
            var active = (bool) item[(byte) TransferDataKey.Active];
            
            var itemvm = new ItemViewModel(id,metaid);
            itemvm.NickName = nickName;
            itemvm.Level = level;
            itemvm.Active = active;
            // State is cast to AnimalBattleStatus and drives the checks in SetFunctionId.
            itemvm.Status = (AnimalBattleStatus)item[(byte) TransferDataKey.State];
            
            vm.ViewModelList.Add(itemvm);
        }
    }

    public override void OnClickTarget(CombatSeat seat)
    {
    }

    public void SetFunctionId(ObjectId id)
    {
        functionId = id;
        var itemvm = vm.ViewModelList.FirstOrDefault(p => p.Id == id);
        if (itemvm == null)
        {
            视图_冒泡消息.ShowMessage("目标不存在");
            return;
        }
        // Doing and Done both reject the pick with a bubble message, so only pets in other states
        // can be sent.
        if (itemvm.Status == AnimalBattleStatus.Doing)
        {
            视图_冒泡消息.ShowMessage("出战中的武将不能再次出战");
            return;
        }


        if (itemvm.Status == AnimalBattleStatus.Done)
        {
            视图_冒泡消息.ShowMessage("已出战的武将不能再次出战");
            return;
        }
        // The Call action is sent only when the meta table has an instruction named "召唤";
        // otherwise the click does nothing more.
        var quickMeta = MetaTable<BattleInstructionObject>.ItemList.FirstOrDefault(
            p=>p.SkillName == "召唤");
        if (quickMeta != null)
        {
        	SendAction("召唤",null,BattleInstructionType.Call,0,0,id);
            return;
        }
    }
}
