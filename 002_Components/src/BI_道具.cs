/*
 * Lets the hero or a general use an item in battle. OnInit clears any earlier choice, requests the
 * owner's prop list from the server and loads the matching item panel. The PropList response
 * rebuilds the bound item list. Clicking an item stores it through the static Instance and opens
 * the target picker, and clicking a target then sends a 使用道具 action. Awake must run first, because
 * it sets Instance, creates the view state and registers the listener that OnDestroy removes.
 */
using System.Collections;
using System.Collections.Generic;
using MongoDB.Bson;
using Peppermint.DataBinding;
using Hope.Common.Model;
using Hope.Common.Code;
using System.Linq;
using Hope.Common.Meta;
using Hope.Common.Meta.Model;
using UnityEngine;
public class BI_道具 : BattleInstruction
{
    public static BI_道具 Instance;

    public class 道具视图 : BindableObject
    {
        public ObservableList<ItemViewModel> ViewModelList { get; set; } = new ObservableList<ItemViewModel>();
    }

    public class ItemViewModel : BindableObject
    {
        public ObjectId Id;
        PropObject meta;

        /// <summary>
        /// Looks up the prop record by meta id in the prop table. The icon and the name both come
        /// from that record.
        /// </summary>
        public ItemViewModel(ObjectId id, int metaId, int amount)
        {
            this.Id = id;
            this.meta = MetaTable<PropObject>.ItemList.FirstOrDefault(p => p.Id == metaId);
            ClickCommand = new DelegateCommand(OnClick);
            this.Sprite = meta.Icon;
            this.Amount = amount;
        }

        /// <summary>
        /// Routes the click to the live BI_道具 through Instance, which holds the selection for the
        /// next target click.
        /// </summary>
        void OnClick()
        {
            BI_道具.Instance.SetFunctionId(Id,this.meta);
        }
        public string Name { get { return meta.Name; } }

        ICommand _clickCommand;
        public ICommand ClickCommand
        {
            get { return _clickCommand; }
            set { SetProperty(ref _clickCommand, value); }
        }

        private int _amount;
        public int Amount
        {
            get { return _amount; }
            set { SetProperty(ref _amount, value); }
        }

        private bool _active;
        public bool Active
        {
            get { return _active; }
            set { SetProperty(ref _active, value); }
        }

        private string _sprite;
        public string Sprite
        {
            get { return _sprite; }
            set { SetProperty(ref _sprite, value); }
        }
    }
    /// <summary>
    /// 道具视图
    /// </summary>
    private 道具视图 vm;

    [HideInInspector]
    public ObjectId functionId;
    public PropObject meta;

    void Awake()
    {
        Instance = this;
        vm = new 道具视图();
        NetworkFactory.AddResponseListener(OperationCode.PropList, this.OnLoadBattleProps);
        // Registers the view state under the name 道具视图, so UI bindings that use that source name
        // see the item list.
        BindingHelper.AddSource("道具视图", vm);
    }
    void Start()
    {
    }

    private void OnDestroy()
    {
        NetworkFactory.RemoveResponseListener(OperationCode.PropList, this.OnLoadBattleProps);
    }

    public override void OnInit()
    {
        // Clears the previously chosen prop id and meta, so a new prop must be chosen before
        // the check in OnClickTarget passes.
        functionId = ObjectId.Empty;
        meta = null;

        // The owner kind goes into the request as a single byte parameter.
        NetworkFactory.SendOperation(OperationCode.PropList, new object[] { (byte)BiOwner });

        if (BiOwner == BiOwner.人物)
        {
            GraphNodeLoader.LoadNode("战斗", "人物道具");
        }

        if (BiOwner == BiOwner.武将)
        {
            GraphNodeLoader.LoadNode("战斗", "武将道具");
        }
    }

    public void OnLoadBattleProps(ExitGames.Client.Photon.OperationResponse response)
    {
        Debug.LogFormat("OnLoadBattlePropsResponse");
        // Parameter 1 of the response holds the item list. Each entry is a dictionary keyed by
        // HopeConst.OpenContainer codes.
        GameUtils.TryReadDic(response.Parameters, 1, out IList list);

        // Clearing first makes each response replace the list instead of appending to it.
        vm.ViewModelList.Clear();

        foreach (Dictionary<byte, object> item in list)
        {
            var id = (ObjectId)item[(byte)HopeConst.OpenContainer.Id];
            // The meta id arrives as a short and the amount as an int. Each cast must match the
            // boxed type exactly.
            var metaId = (short)item[(byte)HopeConst.OpenContainer.Mid];
            var amount = (int)item[(byte)HopeConst.OpenContainer.Amount];
            var viewModel = new ItemViewModel(id, metaId, amount);
            vm.ViewModelList.Add(viewModel);
        }
    }

    public override void OnClickTarget(CombatSeat seat)
    {
        if (meta == null)
        {
            视图_冒泡消息.ShowMessage("先选择道具");
            Debug.LogFormat("先选择道具");
            return;
        }
        // The action is sent only if an instruction entry has the same skill name as the prop.
        // Otherwise the click does nothing.
        var instruction = MetaTable<BattleInstructionObject>.ItemList.FirstOrDefault(p=>p.SkillName==this.meta.Name);
        if(instruction!=null)
        {
            // 向服务器发起攻击
            SendAction("道具", seat, BattleInstructionType.使用道具, 0, (int)this.meta.Id);
        }

    }
    
    /// <summary>
    /// Stores the item's object id and meta, then shows a hero or a general prompt depending on
    /// BiOwner.
    /// </summary>
    public void SetFunctionId(ObjectId id,PropObject meta)
    {
        this.functionId = id;
        this.meta = meta;
        if (BiOwner == BiOwner.人物)
        {
            ShowSelectTarget("选择人物道具目标", this.meta.Name, this.meta.Desc);
        }

        if (BiOwner == BiOwner.武将)
        {
            ShowSelectTarget("选择武将道具目标", this.meta.Name, this.meta.Desc);
        }
    }

}
