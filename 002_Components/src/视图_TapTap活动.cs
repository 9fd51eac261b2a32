/*
 * Lists 活动_Tap_List entries from the server and lets the player send a 活动_Tap_点赞 request for one
 * of them. Opening the view sends the list request. The matching sub-event, handled while the
 * component is enabled, rebuilds ItemList with one ItemViewModel per entry, each carrying its own
 * click command. A click sends the entry's Id together with TaptapManager.Unionid.
 */
using System.Collections;
using System.Collections.Generic;
using Peppermint.DataBinding;
using UnityEngine;
using TapTap.Login;
using TapTap.Bootstrap;
using Hope.Common.Code;
using ExitGames.Client.Photon;
using Hope.Common.Meta.Model;
using Hope.Common.Meta;
using Hope.Common.Protocol;

public class 视图_TapTap活动 : BaseViewModel<视图_TapTap活动>
{
    public ObservableList<ItemViewModel> ItemList { get; } = new ObservableList<ItemViewModel>();

    /// <summary>
    /// Id is a plain field with no change notification and is only read back by OnClickItem. The
    /// other members raise change events for the bindings.
    /// </summary>
    public class ItemViewModel : BindableObject
    {
        public int Id;
        public ICommand ClickCommand
        {
            get { return _clickCommand; }
            set { SetProperty(ref _clickCommand, value); }
        }
        private ICommand _clickCommand;

        public string Title
        {
            get { return _title; }
            set { SetProperty(ref _title, value); }
        }
        public string _title;

        public string Sprite
        {
            get { return _sprite; }
            set { SetProperty(ref _sprite, value); }
        }
        private string _sprite;

        public int LikeAmount
        {
            get { return _likeAmount; }
            set { SetProperty(ref _likeAmount, value); }
        }
        private int _likeAmount;
    }

    protected override void OnStart()
    {

    }

    protected override void OnShowStart()
    {
        //打开界面
        NetworkFactory.SendOperationEvent(OperationEventCode.活动_Tap_List);
    }

    void OnEnable()
    {
        NetworkFactory.AddSubEventListener(SubEventCode.活动_Tap_List, On活动_Tap_List);
    }

    void OnDisable()
    {
        NetworkFactory.RemoveSubEventListener(SubEventCode.活动_Tap_List, On活动_Tap_List);

    }

    void On活动_Tap_List(EventData response)
    {
        // Cleared before reading so that each response replaces the list rather than extending it.
        ItemList.Clear();

        // Each element of the key-1 list is a byte-keyed dictionary: 1 id, 2 title, 3 sprite, 4
        // the count for LikeAmount.
        GameUtils.TryReadDic(response.Parameters, 1, out IList list);

        foreach (Dictionary<byte, object> each in list)
        {
            //前端显示
            GameUtils.TryReadDic(each, 1, out int id);
            GameUtils.TryReadDic(each, 2, out string title);
            GameUtils.TryReadDic(each, 3, out string sprite);
            GameUtils.TryReadDic(each, 4, out int likeAmount);

            ItemViewModel itemVM = new ItemViewModel
            {
                Id = id,
                Title = title,
                Sprite = sprite,
                LikeAmount = likeAmount,
            };

            // itemVM is declared inside the loop, so each lambda captures its own row, and a click
            // reports that row's Id.
            itemVM.ClickCommand = new DelegateCommand(() =>
            {
                OnClickItem(itemVM);
            });


            ItemList.Add(itemVM);
            Debug.LogFormat("--- Add " + itemVM.Sprite);
        }
    }

    private void OnClickItem(ItemViewModel vm)
    {
        NetworkFactory.SendOperationEvent(OperationEventCode.活动_Tap_点赞, vm.Id, TaptapManager.Unionid);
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
