/*
 * Drives the bazaar screens of a client that has entered the level. Each test hands On a reply for
 * one bazaar operation, works the view models through their commands, and checks the requests the
 * client sent with Sent. Browsing a category and buying checks the buy request, and that a status
 * request follows only a paid payment. Listing checks that a price that is not a number is refused
 * with a bubble message. The stall test checks its ten slots, and that a filled slot leads to
 * relisting and taking the item off sale.
 */
using System.Collections.Generic;
using System.Linq;
using Hope.Common.Code;
using Hope.Common.Protocol;
using MongoDB.Bson;
using UnityEngine;
using Xunit;

namespace Hope.Tests
{
    /// <summary>The bazaar 集市: browse by the categories of the prop table, buy, pay, list an item.</summary>
    [Collection("client")]
    public class BazaarTests : LevelTests
    {
        public BazaarTests(ClientFixture client) : base(client) { }

        [Fact]
        public void Bazaar_BrowseBuy_AndOnlyAPaidOrderAsksForItsStatus()
        {
            EnterLevel();
            var bazaar = 视图_集市_商品列表.Instance;
            // The herbs category must appear exactly once in the list, or Single throws and the
            // test fails before any request is made.
            var herbs = bazaar.CategoryList.Single(c => c.Category == "药材");
            On(OperationEventCode.集市_商品列表, Sub(SubEventCode.集市_商品列表, (1, new[]
            {
                new Dictionary<byte, object> { { 1, "SN1" }, { 2, (short)9 }, { 3, 5 }, { 4, 2.5f }, { 5, (byte)1 }, { 6, (byte)0 } },
            })));
            bazaar.View.Show();
            herbs.ClickCommand.Execute();
            // The one row in the reply becomes one entry, and the request that fetched it carried
            // the category name as parameter 1.
            ClientFixture.Until(() => bazaar.ViewModelList.Count == 1);
            Assert.Equal("药材", Sent(OperationEventCode.集市_商品列表).Parameters[1]);

            bazaar.ViewModelList[0].ClickCommand.Execute();
            bazaar.AddCommand.Execute();
            // The row's 2.5 at key 4 times the amount 2 gives the total price 5. So selecting the
            // entry starts the amount at 1, and one Add brings it to 2.
            Assert.Equal(("灵芝", "2", 5f), (bazaar.SelectedName, bazaar.TotalAmount, bazaar.TotalPrice));
            bazaar.BuyCommand.Execute();
            ClientFixture.Until(() => Sent(OperationEventCode.集市_购买物品) != null);
            Assert.Equal(("SN1", 2), (Sent(OperationEventCode.集市_购买物品).Parameters[1], Sent(OperationEventCode.集市_购买物品).Parameters[2]));
            // The order is paid through WeChat, which answers unpaid: nothing asks for the purchase status.
            EngineHost.RunUntil(() => false, 0.5f);
            Assert.Null(Sent(OperationEventCode.GetPurchaseStatus));

            // A payment reported paid (here by the test's own call) asks for the status and reloads the category.
            int lists = client.Game.Received.Count(r => r.Parameters.TryGetValue(255, out var c) && (short)c == (short)OperationEventCode.集市_商品列表);
            // The listener is found by the name of its object, the same way the native side
            // addresses it.
            GameObject.Find("WechatListener").GetComponent<WechatListener>().OnWxPayResponse("0");
            ClientFixture.Until(() => Sent(OperationEventCode.GetPurchaseStatus) != null);
            ClientFixture.Until(() => client.Game.Received.Count(r => r.Parameters.TryGetValue(255, out var c) && (short)c == (short)OperationEventCode.集市_商品列表) > lists);
        }

        [Fact]
        public void Bazaar_ListAnItem_AndAPriceThatIsNoNumberIsRefused()
        {
            EnterLevel();
            var pill = ObjectId.GenerateNewId();
            On(OperationEventCode.集市_获取未上架物品, Sub(SubEventCode.集市_获取未上架物品, (1, new[]
            {
                new Dictionary<byte, object> { { 1, pill }, { 2, (short)2 }, { 3, 5 } },
            })));
            视图_集市_上架物品.Show("");
            var sell = 视图_集市_上架物品.Instance;
            // The reply row carries only the number 2 and a count, and the wait ends once the
            // client shows the item under the name 浑元丹.
            ClientFixture.Until(() => sell.SelectedName == "浑元丹");

            sell.SinglePrice = "几块";
            sell.SellCommand.Execute();
            // The refusal shows up as the newest bubble message.
            Assert.Equal("输入有误", 视图_冒泡消息.Instance.ItemViewModel.Last().Content);

            sell.SinglePrice = "3.5";
            sell.AddAmountCommand.Execute();
            sell.SellCommand.Execute();
            ClientFixture.Until(() => Sent(OperationEventCode.集市_上架物品) != null);
            var put = Sent(OperationEventCode.集市_上架物品);
            // One AddAmount takes the amount to 2. The ObjectId, the amount and the unit price
            // travel as parameters 1 to 3.
            Assert.Equal((pill, 2, 3.5f), (put.Parameters[1], put.Parameters[2], put.Parameters[3]));
        }

        [Fact]
        public void Bazaar_TheStallListsItsSlots_AFilledSlotOpensRelisting()
        {
            EnterLevel();
            On(OperationEventCode.集市_列出摊位, Sub(SubEventCode.集市_列出摊位, (1, new[]
            {
                new Dictionary<byte, object> { { 1, "SN7" }, { 2, (short)2 }, { 3, 4 }, { 4, 2.1f }, { 5, (byte)3 }, { 6, (byte)BazaarStatusTypeCode.已上架 } },
            })));
            var stall = 视图_集市_列出摊位.Instance;
            stall.View.Show();
            ClientFixture.Until(() => stall.ViewModelList[0].HasItem);
            // A single row in the reply still yields ten slots: the first one is filled with SN7
            // and the rest are empty.
            Assert.Equal(10, stall.ViewModelList.Count);
            Assert.Equal("SN7", stall.ViewModelList[0].GoodSn);
            Assert.False(stall.ViewModelList[1].HasItem);

            stall.ViewModelList[0].ClickCommand.Execute();
            var relist = 视图_集市_重新上架.Instance;
            ClientFixture.Until(() => relist.View.IsVisible && relist.SelectedName == "浑元丹");
            // The row's stock of 4 goes down to 3.
            relist.ReduceAmountCommand.Execute();
            // A price of whole cents stays as listed.
            Assert.Equal("2.1", relist.SinglePrice);
            relist.SellCommand.Execute();
            // Both buttons are pressed before any wait, and only the off-sell request is waited
            // for before both requests are read.
            relist.ReceiveCommand.Execute();
            ClientFixture.Until(() => Sent(OperationEventCode.BAZAAR_OFF_SELL_OPERATION_CODE) != null);
            Assert.Equal("SN7", Sent(OperationEventCode.BAZAAR_SELL_OPERATION_CODE).Parameters[1]);
            // Three of the four in stock are relisted, at their total.
            Assert.Equal((3 * 2.1f, 3), (Sent(OperationEventCode.BAZAAR_SELL_OPERATION_CODE).Parameters[2], Sent(OperationEventCode.BAZAAR_SELL_OPERATION_CODE).Parameters[3]));
            Assert.Equal("SN7", Sent(OperationEventCode.BAZAAR_OFF_SELL_OPERATION_CODE).Parameters[1]);
        }
    }
}
