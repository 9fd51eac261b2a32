using System.Collections.Generic;
using Components.IPL.Scripts;
using Hope.Common.Code;
using Hope.Common.Meta.Model;
using Hope.Stubs.GameServer;
using UnityEngine;
using Xunit;

namespace Hope.Tests
{
    /// <summary>
    /// This collection shares one client fixture, so these tests run one after another.
    /// </summary>
    [Collection("client")]
    public class PaymentTests
    {
        readonly ClientFixture client;

        public PaymentTests(ClientFixture client) => this.client = client;

        [Fact]
        public void Recharge_OpenedByTheServer_ShowsOffersAndCumulativePay_AnOrderWithNoWalletIsToldSo()
        {
            client.EnterLevel();
            var basics = client.Push(SubEventCode.充值_基础数据, new Dictionary<byte, object> { [1] = true, [2] = 0, [3] = 6, [9] = 1 });
            var award = new Dictionary<byte, object> { [1] = (byte)3, [2] = "累充100元", [3] = new object[0], [4] = (byte)TotalPayItemStatus.可领取 };
            var cumulative = client.Push(SubEventCode.充值_发送累充列表, new Dictionary<byte, object> { [1] = new[] { award }, [2] = 12345 });
            client.WithEvents(new Dictionary<OperationEventCode, Reply>
            {
                [OperationEventCode.货币_更新] = client.Push(SubEventCode.打开充值, new Dictionary<byte, object>()),
                [OperationEventCode.充值_发送商品信息] = basics, [OperationEventCode.充值_累积信息] = cumulative,
                [OperationEventCode.订单_商品下单] = client.Push(SubEventCode.订单_商品下单, new Dictionary<byte, object> { [1] = "prepay-1" }),
            }, () =>
            {
                // The server's 打开充值 comes as a push; here it rides on the answer to a request the client sends.
                NetworkFactory.SendOperationEvent(OperationEventCode.货币_更新);
                var pay = 视图_充值.Instance;
                ClientFixture.Until(() => pay.View.IsVisible && pay.HasPendingItem);
                Assert.Equal((true, false, 2), (pay.ShowB1, pay.ShowB2, pay.PayC2Amount));
                // Opening the recharge view also asks for the 限时礼包 purchase list.
                ClientFixture.Until(() => client.LastSent(OperationEventCode.限时礼包_购买列表) != null);

                pay.ClickPageTab("累积充值");
                ClientFixture.Until(() => pay.TotalPayItemList.Count == 1);
                // The server's 12345 reads as TotalPay 123, which is the amount divided by 100
                // with the remainder dropped.
                Assert.Equal((123, "累充100元"), (pay.TotalPay, pay.TotalPayItemList[0].AwardName));
                pay.TotalPayItemList[0].ClickCommand.Execute();
                ClientFixture.Until(() => client.LastSent(OperationEventCode.充值_累充领取) != null);
                // A claim sends the award's id from key 1 of its entry, here 3.
                Assert.Equal((byte)3, client.LastSent(OperationEventCode.充值_累充领取).Parameters[1]);

                // Billing is not rebuilt: the wallet app answers that it did not pay.
                pay.官方充值("sn-6");
                ClientFixture.Until(() => TopMessageViewModel.Instance.Message == "未安装支付宝");
                var order = client.LastSent(OperationEventCode.订单_商品下单).Parameters;
                // The order carries the product's serial and an amount of 1.
                Assert.Equal(("sn-6", 1), (order[1], order[2]));
            });
        }

        [Fact]
        public void WechatPay_OnlyAPaidAnswerAsksForThePurchaseStatus()
        {
            client.EnterLevel();
            var listener = GameObject.Find("WechatListener").GetComponent<WechatListener>();
            // Only requests sent after this count are compared below.
            int asked = client.SentCount(OperationEventCode.GetPurchaseStatus);
            PayController.Instance.唤起安卓微信支付("prepay-1", "Sign=WXPay", "nonce", "1700000000", "sign");

            // The pay app's answers come from native code; a cancel asks nothing.
            int marks = client.SentCount(OperationEventCode.货币_更新);
            listener.OnWxPayResponse("-2");
            // This request is a marker. Once its count rises, anything the cancel answer sent
            // would already have been sent, so an unchanged status count means nothing was asked.
            NetworkFactory.SendOperationEvent(OperationEventCode.货币_更新);
            ClientFixture.Until(() => client.SentCount(OperationEventCode.货币_更新) > marks);
            Assert.Equal(asked, client.SentCount(OperationEventCode.GetPurchaseStatus));

            // "0" is the paid answer, and it leads to exactly one status request.
            listener.OnWxPayResponse("0");
            ClientFixture.Until(() => client.SentCount(OperationEventCode.GetPurchaseStatus) == asked + 1);
        }
    }
}
