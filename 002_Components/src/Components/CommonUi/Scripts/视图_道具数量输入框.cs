/*
 * Drives a quantity-picker dialog for using an item, and also serves as a general accept/refuse
 * confirm panel. While enabled, it listens for the 输入使用数量 server sub-event. That handler reads the
 * item id, an optional animal id, the item type and the owned amount, fills the bound properties
 * and shows the view. The add/reduce commands step TotalAmount within 1..Amount through
 * SetTotalAmount, and 确认使用 sends the chosen count with the ids as a 使用道具 operation event.
 * OpenConfirm, Accept and Refuse share ClientAcceptAction, which decides whether accepting runs a
 * local callback or reports the choice to the server.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using ExitGames.Client.Photon;

using MongoDB.Bson;
using Peppermint.DataBinding;
using UnityEngine;

namespace Components.CommonUi.Scripts
{
    public class 视图_道具数量输入框 : BaseViewModel<视图_道具数量输入框>
    {
        private string _message = "确认吗?";
        public Action ClientAcceptAction;

        /// <summary>
        /// Pairs with the removal in OnDisable, so the handler is bound only while the component is
        /// enabled.
        /// </summary>
        private void OnEnable()
        {
            NetworkFactory.AddSubEventListener(Hope.Common.Code.SubEventCode.输入使用数量, On道具_输入使用数量);
        }

        private void OnDisable()
        {
            NetworkFactory.RemoveSubEventListener(Hope.Common.Code.SubEventCode.输入使用数量, On道具_输入使用数量);

        }

        void On道具_输入使用数量(EventData response)
        {
            // PropName is reset to "-" here so it keeps that placeholder when the meta table has
            // no entry for the type id read below.
            propId = ObjectId.Empty;
            animalId = ObjectId.Empty;
            PropName = "-";
            GameUtils.TryReadDic(response.Parameters, 1, out propId);
            GameUtils.TryReadDic(response.Parameters, 2, out animalId);

            short propTypeId;
            GameUtils.TryReadDic(response.Parameters, 3, out propTypeId);

            int amount;
            GameUtils.TryReadDic(response.Parameters, 4, out amount);

            // Matches PropObject.Id against the key-3 type id; FirstOrDefault gives null when
            // nothing matches, which leaves the placeholder name.
            var propObject = Hope.Common.Meta.MetaTable<Hope.Common.Meta.Model.PropObject>.ItemList.FirstOrDefault(p => p.Id == propTypeId);
            if (propObject != null)
            {
                PropName = propObject.Name;
            }

            // Amount is the cap SetTotalAmount clamps to, and PropAmount carries the same count as
            // a separate bound property. TotalAmount starts at the full amount, e.g. owning 7
            // pre-fills "7".
            Amount = amount;
            PropAmount = amount;

            TotalAmount = amount.ToString();
            View.Show();
        }

        public void Accept()
        {
            View.Hide();
            Debug.LogFormat("你点击了接受按钮");
            // With no callback, the choice goes to the server as 记录用户选择 true; with a callback,
            // only the callback runs and nothing is sent.
            if (ClientAcceptAction == null)
            {
                NetworkFactory.SendOperation(Hope.Common.Code.OperationCode.记录用户选择, true);
            }
            else
            {
                ClientAcceptAction();
            }

        }

        /// <summary>
        /// Refuse always reports false to the server, even when OpenConfirm stored a local
        /// callback.
        /// </summary>
        public void Refuse()
        {
            View.Hide();
            Debug.LogFormat("你点击了拒绝按钮");
            //关闭面板，并且通知服务器，该用户没有点击确定
            NetworkFactory.SendOperation(Hope.Common.Code.OperationCode.记录用户选择, false);
        }

        protected void OnOpenConfirmPanelEvent(EventData e)
        {
            string buttonAction;
            string information;
            GameUtils.TryReadDic(e.Parameters, 1, out buttonAction);//获取buttonAction
            GameUtils.TryReadDic(e.Parameters, 2, out information);//获取information
            // Passes a null action, so Accept on a panel opened this way reports to the server.
            OpenConfirm(information, buttonAction, null);
        }

        public void OpenConfirm(string title, string message, Action action)
        {
            // The callback stays stored until the next OpenConfirm call; the 输入使用数量 handler does
            // not clear it.
            ClientAcceptAction = action;
            Message = message;
            Title = title;
            View.Show(false);
        }

        /// <summary>
        /// 提示的消息
        /// </summary>
        public string Message
        {
            get => _message;
            set => this.SetProperty(ref _message, value);
        }

        /// <summary>
        /// 提示标题
        /// </summary>
        private string _title;
        public string Title
        {
            get => _title;
            set => this.SetProperty(ref _title, value);
        }

        /// <summary>
        /// 接受按钮点击事件
        /// </summary>
        private ICommand _acceptCommand;
        public ICommand AcceptCommand
        {
            get => _acceptCommand;
            set => this.SetProperty(ref _acceptCommand, value);
        }

        /// <summary>
        /// 拒绝按钮点击事件
        /// </summary>
        private ICommand _refuseCommand;
        public ICommand RefuseCommand
        {
            get => _refuseCommand;
            set => this.SetProperty(ref _refuseCommand, value);
        }
        private ICommand _addAmountCommand;
        public ICommand AddAmountCommand
        {
            get => _addAmountCommand;
            set => this.SetProperty(ref _addAmountCommand, value);
        }
        private ICommand _reduceAmountCommand;
        public ICommand ReduceAmountCommand
        {
            get => _reduceAmountCommand;
            set => this.SetProperty(ref _reduceAmountCommand, value);
        }

        protected override void OnStart()
        {
            // Wires the +/- buttons to OnAddAmount and OnReduceAmount, which both route through
            // SetTotalAmount for clamping.
            AddAmountCommand = new DelegateCommand(this.OnAddAmount);
            ReduceAmountCommand = new DelegateCommand(this.OnReduceAmount);
        }


        //点击了使用道具
        public void 确认使用()
        {
            // Request keys: 1 is the item id, 2 is the 使用 menu code as a string, 3 is the animal
            // id (added only when one was received), and 4 is the count.
            Dictionary<byte, object> data = new Dictionary<byte, object>();
            data.Add(1, propId);
            data.Add(2, Hope.Common.Code.PropMenuCode.使用.ToString());
            if (animalId != ObjectId.Empty)
            {
                data.Add(3, animalId);
                GameLog.Info($"_animalId is {animalId.ToString()}");
            }
            // Falls back to 1 when TotalAmount is not a valid integer, e.g. empty text throws
            // FormatException, which is caught below; a null string converts to 0. Typed values
            // are not clamped to Amount here, since only button presses go through SetTotalAmount.
            int num = 1;
            try
            {
                num = Convert.ToInt32(this.TotalAmount);
            }
            catch (Exception e)
            {

            }
            data.Add(4, num);
            GameLog.Info($"最终使用数量是 is {num.ToString()}");
            NetworkFactory.SendOperationEventByDic(Hope.Common.Code.OperationEventCode.使用道具, data);
            // The view hides right after sending, without waiting for a reply.
            View.Hide();
        }

        /// <summary>
        /// 道具拥有的数量
        /// </summary>
        public int PropAmount
        {
            get => _propAmount;
            set => this.SetProperty(ref _propAmount, value);
        }

        public string PropName
        {
            get => _propName;
            set => this.SetProperty(ref _propName, value);
        }
        private ObjectId propId;
        private ObjectId animalId;
        private int _propAmount;
        private string _propName;

        /// <summary>
        /// 要使用的数量
        /// </summary>
        public string TotalAmount
        {
            get => _totalAmount;
            set => this.SetProperty(ref _totalAmount, value);
        }

        private void OnAddAmount()
        {
            // An empty field counts as 1, so the first press produces 2 before clamping.
            if (string.IsNullOrEmpty(TotalAmount))
            {
                TotalAmount = "1";
            }
            var i = Convert.ToInt32(TotalAmount);
            i++;
            SetTotalAmount(i);
        }

        private void OnReduceAmount()
        {
            // Same empty-as-1 rule, so reducing from empty yields 0, which SetTotalAmount raises
            // back to 1.
            if (string.IsNullOrEmpty(TotalAmount))
            {
                TotalAmount = "1";
            }
            var i = Convert.ToInt32(TotalAmount);
            i--;
            SetTotalAmount(i);
        }
        string _totalAmount;

        public int Amount { get => _amount; set => this.SetProperty(ref _amount, value); }
        /// <summary>
        /// Clamps to 1..Amount, checking the lower bound first and the upper second. With Amount 5,
        /// 0 becomes 1 and 6 becomes 5. If Amount is 0, the upper check wins and the result is "0".
        /// </summary>
        private void SetTotalAmount(int v)
        {
            if (v <= 0)
            {
                v = 1;
            }
            if (v >= Amount)
            {
                v = Amount;
            }
            TotalAmount = v.ToString();
            Debug.LogFormat("this.TotalAmount is {0},{1},{2}", v, Amount, TotalAmount);
        }
        int _amount;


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
}
