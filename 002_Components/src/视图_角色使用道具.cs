/*
 * Lists the owned instances of one item type so the player can pick one to use. Show looks up the
 * type's PropObject meta, sets PropName, asks the server for the matching instances and opens the
 * view at once. The list fills later, when the 角色使用道具列表 sub-event arrives and its handler rebuilds
 * ViewModelList. Clicking a row sends a 道具_使用 request, and the 道具_更新 and 道具_删除 events then change
 * or remove rows by ObjectId. The three handlers are attached only while the component is enabled.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ExitGames.Client.Photon;
using Hope.Common.Code;
using Hope.Common.Meta;
using Hope.Common.Meta.Model;
using MongoDB.Bson;
using Peppermint.DataBinding;
using UnityEngine;

public class 视图_角色使用道具 : BaseViewModel<视图_角色使用道具>
{
    private string _propName;

    /// <summary>
    /// Listeners are added on enable and removed on disable, so events that arrive while the
    /// component is disabled never touch the list.
    /// </summary>
    private void OnEnable()
    {
        NetworkFactory.AddSubEventListener(SubEventCode.角色使用道具列表, new NetworkFactory.EventDelegate(this.道具_角色使用道具列表));
        NetworkFactory.AddSubEventListener(SubEventCode.道具_更新, new NetworkFactory.EventDelegate(this.道具_更新));
        NetworkFactory.AddSubEventListener(SubEventCode.道具_删除, new NetworkFactory.EventDelegate(this.道具_删除));
    }

    private void OnDisable()
    {
        NetworkFactory.RemoveSubEventListener(SubEventCode.角色使用道具列表, new NetworkFactory.EventDelegate(this.道具_角色使用道具列表));
        NetworkFactory.RemoveSubEventListener(SubEventCode.道具_更新, new NetworkFactory.EventDelegate(this.道具_更新));
        NetworkFactory.RemoveSubEventListener(SubEventCode.道具_删除, new NetworkFactory.EventDelegate(this.道具_删除));
    }

    private void 道具_更新(EventData eventData)
    {
        GameUtils.TryReadDic<ObjectId>(eventData.Parameters, 1, out var instanceId);
        GameUtils.TryReadDic<int>(eventData.Parameters, 2, out var propAmount);
        // Rows are matched by instance ObjectId. An update for an instance that is not in the list
        // is ignored.
        var vm = this.ViewModelList.FirstOrDefault(p => p.Id == instanceId);
        if (vm != null)
        {
            vm.Amount = propAmount;
        }
    }

    private void 道具_删除(EventData eventData)
    {
        GameUtils.TryReadDic<ObjectId>(eventData.Parameters, 1, out var instanceId);
        // Deleting an id that is not listed does nothing, so a repeated delete event is harmless.
        var vm = this.ViewModelList.FirstOrDefault(p => p.Id == instanceId);
        if (vm != null)
        {
            this.ViewModelList.Remove(vm);
        }
    }

    private void 道具_角色使用道具列表(EventData response)
    {
        // Every reply replaces the whole list. Each row must be a Dictionary<byte, object> with
        // key 0 holding the id, 2 the type as a short and 3 the amount, because the foreach cast
        // throws for any other row type.
        GameUtils.TryReadDic<IList>(response.Parameters, 1, out var rows);
        this.ViewModelList.Clear();
        foreach (Dictionary<byte, object> items in rows)
        {
            GameUtils.TryReadDic<ObjectId>(items, 0, out var id);
            GameUtils.TryReadDic<int>(items, 3, out var amount);
            // The type id arrives as a short and widens to int when it is passed to AddItem.
            GameUtils.TryReadDic<short>(items, 2, out var propTypeId);
            this.AddItem(id, propTypeId, amount);
        }
    }

    private void AddItem(ObjectId id, int propTypeId, int amount)
    {
        // A row whose type id has no PropObject meta is logged and skipped. For example, 5 rows
        // with one unknown type produce 4 list entries.
        var propMeta = MetaTable<PropObject>.ItemList.FirstOrDefault(p => p.Id == propTypeId);
        if (propMeta == null)
        {
            Debug.LogErrorFormat("道具_角色使用道具列表 找不到道具 {0}", propTypeId);
            return;
        }

        var vm = new ItemViewModel(id, propMeta, amount);
        // The lambda captures this row's vm, so each command sends its own instance id.
        vm.ClickCommand = new DelegateCommand(() => { OnClickItem(vm); });
        this.ViewModelList.Add(vm);
    }

    private void OnClickItem(ItemViewModel vm)
    {
        // This sends the instance id plus a fixed byte argument. The view stays open, and the
        // shown amount changes only when 道具_更新 or 道具_删除 comes back.
        NetworkFactory.SendOperationEvent(OperationEventCode.道具_使用, new object[]
        {
            vm.Id,
            (byte)1
        });
    }

    public static void Show(int propTypeId)
    {
        // An unknown propTypeId does nothing: no request is sent and the view stays hidden.
        // Otherwise the view opens before the reply arrives, so the rows from the previous show
        // stay visible until the list is rebuilt.
        var propMeta = MetaTable<PropObject>.ItemList.FirstOrDefault(p => p.Id == propTypeId);
        if (propMeta != null)
        {
            BaseViewModel<视图_角色使用道具>.Instance.PropName = propMeta.Name;
            NetworkFactory.SendOperationEvent(OperationEventCode.角色使用道具列表, new object[]
            {
                (short)propTypeId
            });
            BaseViewModel<视图_角色使用道具>.Instance.View.Show(true);
        }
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

    public string PropName
    {
        get => _propName;
        set => this.SetProperty(ref this._propName, value, "PropName");
    }

    /// <summary>
    /// The handlers change this list in place rather than replacing it, which keeps the same
    /// instance bound.
    /// </summary>
    public ObservableList<ItemViewModel> ViewModelList { get; set; } =
        new ObservableList<ItemViewModel>();

    /// <summary>
    /// This is one row per item instance. Meta and Id are plain fields with no change notification;
    /// only ClickCommand, Sprite and Amount notify.
    /// </summary>
    public class ItemViewModel : BindableObject
    {
        public readonly PropObject Meta;
        public ObjectId Id;

        public ItemViewModel(ObjectId id, PropObject meta, int amount)
        {
            this.Id = id;
            this.Meta = meta;
            this.Amount = amount;
            // The icon is taken from the meta once, at construction.
            this.Sprite = this.Meta.Icon;
        }

        private ICommand _clickCommand;

        public ICommand ClickCommand
        {
            get => _clickCommand;
            set => this.SetProperty(ref this._clickCommand, value, "ClickCommand", false);
        }


        private string _sprite;

        public string Sprite
        {
            get => _sprite;
            set => this.SetProperty(ref this._sprite, value, "Sprite", false);
        }


        private int _amount;

        public int Amount
        {
            get => _amount;
            set => this.SetProperty(ref this._amount, value, "Amount", false);
        }
    }
}
