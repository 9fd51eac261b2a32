using System;
using System.Collections.Generic;
using System.Linq;
using Hope.Common.Code;
using Hope.Common.Model;
using MongoDB.Bson;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Hope.Tests
{
    /// <summary>Shops, each opened from inside the level as its button or server event opens it.</summary>
    [Collection("client")]
    public class ShopTests : LevelTests
    {
        /// <summary>
        /// Each test enters the level through the shared LevelTests helpers.
        /// </summary>
        public ShopTests(ClientFixture client) : base(client) { }

        /// <summary>A ShopItemContract as the server lists it.</summary>
        static Dictionary<byte, object> Contract(short shopItemId, short propId, byte order, int price, int remain = 9) =>
            new Dictionary<byte, object>
            {
                { 1, shopItemId }, { 2, propId }, { 3, (byte)ShopQuotaType.无限制 }, { 4, remain }, { 5, 0 },
                { 6, order }, { 7, price }, { 8, (byte)CurrencyTypeCode.金币 },
            };

        [Fact]
        public void NpcShops_TheSellersGoodsAreListed_AndBought()
        {
            EnterLevel();

            var drugs = 视图_药店.Instance;
            drugs.View.Show();
            // These lists are present right after Show, with no server reply waited for.
            Assert.Equal(new[] { ("浑元丹", 20), ("灵芝", 8) }, drugs.ViewModelList.Select(r => (r.Name, r.Price)));
            drugs.ViewModelList[0].ClickCommand.Execute();
            drugs.OnAmountValueChanged("4");
            // Four at 20 each comes to 80.
            Assert.Equal(80, drugs.TotalPrice);
            drugs.BuyCommand.Execute();
            ClientFixture.Until(() => Sent(OperationCode.购买店铺道具) != null);
            // The buy sends 1 as parameter 1 and the chosen amount, 4, as parameter 2.
            Assert.Equal((1, 4), (Sent(OperationCode.购买店铺道具).Parameters[1], Sent(OperationCode.购买店铺道具).Parameters[2]));

            var goods = 视图_杂货店.Instance;
            goods.View.Show();
            Assert.Equal(new[] { ("玫瑰花", 5), ("人物经验丹", 50) }, goods.ViewModelList.Select(r => (r.Name, r.Price)));
            goods.ViewModelList[1].ClickCommand.Execute();
            goods.ReduceAmountCommand.Execute();
            Assert.Equal("1", goods.TotalAmount);
            goods.BuyCommand.Execute();
            // 购买 and 购买店铺道具 are one operation code.
            ClientFixture.Until(() => (int)Sent(OperationCode.购买).Parameters[1] == 5);
            Assert.Equal(1, Sent(OperationCode.购买).Parameters[2]);
        }

        [Fact]
        public void CurrencyShop_OpenedFromTheCurrencyBar_BuysTheChosenAmount()
        {
            EnterLevel();
            视图_货币.Instance.ViewModelList.First(v => v != null && v.ShopName == "帮战积分").ClickExchangeCommand.Execute();
            var shop = 视图_货币商店.Instance;
            Assert.True(shop.View.IsVisible);
            Assert.Equal(new[] { ("浑元丹", 25), ("九彩云龙珠", 40) }, shop.ViewModelList.Select(r => (r.Name, r.Price)));

            shop.ViewModelList[0].ClickCommand.Execute();
            shop.AddAmountCommand.Execute();
            shop.AddAmountCommand.Execute();
            // The amount starts at 1, so two adds make 3, and 3 at 25 each is 75.
            Assert.Equal(("3", 75), (shop.TotalAmount, shop.TotalPrice));
            shop.BuyCommand.Execute();
            ClientFixture.Until(() => Sent(OperationCode.购买道具) != null);
            Assert.Equal((3, 3), (Sent(OperationCode.购买道具).Parameters[1], Sent(OperationCode.购买道具).Parameters[2]));
        }

        [Fact]
        public void Mall_ListsByOrderAndBuys_TheRemainingAmountFollowsTheServer()
        {
            EnterLevel();
            // The rows are sorted by the order field (key 6), not by arrival: shop item 10 at
            // order 1 comes before item 11 at order 2.
            On(OperationEventCode.官方商城_获取列表V2, Sub(SubEventCode.官方商城_获取列表V2, (1, new[] { Contract(11, 1002, 2, 300), Contract(10, 2, 1, 30) })));
            var mall = 视图_商城.Instance;
            mall.View.Show();
            ClientFixture.Until(() => mall.ViewModelList.Count == 2);
            Assert.Equal(new[] { "浑元丹", "干将剑" }, mall.ViewModelList.Select(i => i.Name));

            // The update names a shop item id (key 1) and its new bought amount (key 2).
            On(OperationEventCode.官方商城_购买道具, Sub(SubEventCode.官方商城_物品更新, (1, (short)10), (2, 8)));
            mall.ViewModelList[0].ClickCommand.Execute();
            Assert.Equal(30, mall.TotalPrice);
            mall.BuyCommand.Execute();
            ClientFixture.Until(() => mall.ViewModelList[0].BuyAmount == 8);
            var buy = Sent(OperationEventCode.官方商城_购买道具);
            // The buy sends the shop item id, not the prop id, followed by an amount of 1.
            Assert.Equal(((short)10, 1), (buy.Parameters[1], buy.Parameters[2]));
        }

        [Fact]
        public void TokenShop_TheCurrencyButtonAsksTheServerWhichShopToOpen()
        {
            EnterLevel();
            // The server decides which shop opens, naming it and its currency in the reply.
            On(OperationEventCode.点击代币商店按钮, Sub(SubEventCode.打开货币商店, (1, "威望商店"), (2, (byte)CurrencyTypeCode.威望), (3, false)));
            On(OperationEventCode.静态货币商店_获取列表V2, Sub(SubEventCode.静态货币商店_获取列表V2, (1, new[] { Contract(20, 2, 1, 50) })));
            // The currency bar's "+" beside 威望.
            视图_货币.Instance.GetComponentsInChildren<ClickCurrencyButton>().Single(b => b.Currency == CurrencyTypeCode.威望).GetComponent<Button>().onClick.Invoke();

            var shop = 视图_静态货币商店.Instance;
            ClientFixture.Until(() => shop.ViewModelList.Count == 1);
            Assert.True(shop.View.IsVisible);
            Assert.Equal(("威望商店", CurrencyTypeCode.威望), (shop.ShopName, shop.CurrencyType));
            // The button sends its currency together with true.
            Assert.Equal(((byte)CurrencyTypeCode.威望, true), (Sent(OperationEventCode.点击代币商店按钮).Parameters[1], Sent(OperationEventCode.点击代币商店按钮).Parameters[2]));
            Assert.Equal("威望商店", Sent(OperationEventCode.静态货币商店_获取列表V2).Parameters[1]);

            On(OperationEventCode.购买物品, Sub(SubEventCode.静态货币商店_物品更新V2, (1, 20), (2, 2)));
            shop.ViewModelList[0].ClickCommand.Execute();
            shop.BuyCommand.Execute();
            ClientFixture.Until(() => shop.ViewModelList[0].BuyAmount == 2);
            Assert.Equal(((short)20, 1), (Sent(OperationEventCode.购买物品).Parameters[1], Sent(OperationEventCode.购买物品).Parameters[2]));
        }

        [Fact]
        public void WishShopAndJadeShop_ListBuyAndShowTheNewBalance()
        {
            EnterLevel();
            var owner = ObjectId.GenerateNewId();
            // Key 3 is the prop id. Only the first entry becomes a row, and the entry with prop
            // 4999 yields none.
            On(OperationEventCode.心愿商店_获取列表, Sub(SubEventCode.心愿商店_获取列表, (1, new[]
            {
                new Dictionary<byte, object> { { 1, (short)30 }, { 2, 80 }, { 3, (short)2 } },
                new Dictionary<byte, object> { { 1, (short)31 }, { 2, 80 }, { 3, (short)4999 } },
            })));
            // A currency update carries the owner id at key 1 and the new balance under its
            // PlayerCurrencySegment key.
            On(OperationEventCode.心愿商店_购买, Sub(SubEventCode.货币_更新, (1, owner), ((byte)PlayerCurrencySegment.WishCrystal, 920)));
            var wish = 视图_心愿商店.Instance;
            wish.View.Show();
            ClientFixture.Until(() => wish.ViewModelList.Count == 1);
            Assert.Equal(("浑元丹", 80), (wish.ViewModelList[0].Name, wish.ViewModelList[0].Price));
            wish.ViewModelList[0].ClickCommand.Execute();
            wish.BuyCommand.Execute();
            ClientFixture.Until(() => wish.WishCrystal == "920");
            Assert.Equal(((short)30, 1), (Sent(OperationEventCode.心愿商店_购买).Parameters[1], Sent(OperationEventCode.心愿商店_购买).Parameters[2]));

            On(OperationEventCode.On玉石商店, Sub(SubEventCode.On玉石商店_获取列表, (1, new[] { new Dictionary<byte, object> { { 1, (short)40 }, { 2, 60 }, { 3, (short)1002 } } })));
            // The jade buy is answered by two sub-events: the new balance, and an item update
            // whose key 2 sets the price.
            On(OperationEventCode.On玉石商店_购买, Sub(SubEventCode.On仓库更新_玉石, (1, owner), ((byte)PlayerCurrencySegment.Jade, 140)),
                Sub(SubEventCode.On玉石商店_物品更新, (1, (short)40), (2, 65)));
            var jade = 视图_玉石商店.Instance;
            jade.View.Show();
            ClientFixture.Until(() => jade.ViewModelList.Count == 1);
            jade.ViewModelList[0].ClickCommand.Execute();
            Assert.Equal(60, jade.TotalPrice);
            jade.BuyCommand.Execute();
            // Both events must have landed, so the wait checks the balance and the price together.
            ClientFixture.Until(() => jade.Jade == "140" && jade.ViewModelList[0].Price == 65);
            Assert.Equal((short)40, Sent(OperationEventCode.On玉石商店_购买).Parameters[1]);
        }
    }
}
