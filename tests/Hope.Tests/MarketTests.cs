/*
 * Drives the market views through one game session. Each test first uses On to set what the server
 * pushes for an operation. It then runs a view's commands the way a tap would and waits with
 * ClientFixture.Until for the pushed change to reach the view. Last, it reads with Sent the
 * parameters the client sent. OpenMarket sets up the replies the market asks for when it is shown
 * and when a category is opened, so browse and buy steps come after it. The listing id is the key
 * the server's refresh events use to find the row they update.
 */
using System.Collections.Generic;
using System.Linq;
using Hope.Common.Code;
using MongoDB.Bson;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Hope.Tests
{
    /// <summary>The player market: browse and buy, list an item, re-list or withdraw.</summary>
    [Collection("client")]
    public class MarketTests : LevelTests
    {
        public MarketTests(ClientFixture client) : base(client) { }

        /// <summary>
        /// A new id for each test instance xUnit creates, so the refreshes pushed in each test
        /// match that test's own row.
        /// </summary>
        readonly ObjectId listing = ObjectId.GenerateNewId();

        /// <summary>The market shown, its first category opened: one page of one listing, ten pills at 12 (and, if given, a second listing of five at 15).</summary>
        视图_商品列表 OpenMarket(ObjectId? second = null)
        {
            // Row keys as the tests read them: 1 is the listing id, 2 the item id, 3 the amount
            // and 4 the unit price.
            var rows = new List<Dictionary<byte, object>>
            {
                new Dictionary<byte, object> { { 1, listing }, { 2, (short)2 }, { 3, 10 }, { 4, 12 }, { 5, ObjectId.Empty }, { 6, false }, { 7, (byte)0 }, { 8, 60 } },
            };
            if (second != null)
                rows.Add(new Dictionary<byte, object> { { 1, second.Value }, { 2, (short)2 }, { 3, 5 }, { 4, 15 }, { 5, ObjectId.Empty }, { 6, false }, { 7, (byte)0 }, { 8, 60 } });
            // The replies are set after entering the level but before the market is shown, so the
            // category and list requests that the view sends on show and on click find their
            // answers.
            EnterLevel();
            On(OperationEventCode.交易_请求主分类, Sub(SubEventCode.交易_请求主分类, (1, new[] { new Dictionary<byte, object> { { 1, (short)1 }, { 2, "药品" }, { 3, "" } } })));
            On(OperationEventCode.交易_请求二级分类, Sub(SubEventCode.交易_请求二级分类, (1, "药品"), (2, new Dictionary<byte, object>[0])));
            // Keys 2 and 3 carry the current and total page, which the browse test reads back as
            // (1, 3).
            On(OperationEventCode.交易_商品列表, Sub(SubEventCode.交易_商品列表, (1, rows.ToArray()), (2, 1), (3, 3)));
            var market = 视图_商品列表.Instance;
            market.View.Show();
            ClientFixture.Until(() => market.CategoryList.Count == 3);
            // Only 药品 comes from the server and the client adds the other two entries, which is
            // why three rows are awaited.
            Assert.Equal(new[] { "药品", "公示", "收藏" }, market.CategoryList.Select(c => c.Category));
            market.CategoryList[0].ClickCommand.Execute();
            ClientFixture.Until(() => market.ViewModelList.Count == rows.Count);
            return market;
        }

        [Fact]
        public void Market_BrowseACategoryBuyAndFavourite()
        {
            var market = OpenMarket();
            Assert.Equal((1, 3), (market.CurrentPage, market.TotalPage));
            // Parameter 1 of the list request is id 1 from the opened category row.
            Assert.Equal((short)1, Sent(OperationEventCode.交易_商品列表).Parameters[1]);

            market.ViewModelList[0].ClickCommand.Execute();
            // Selecting the row starts the amount at one and Add raises it to two, so the total is
            // 2 × 12 = 24.
            market.AddCommand.Execute();
            Assert.Equal(("2", 24), (market.TotalAmount, market.TotalPrice));
            // The server answers the buy with a refresh of the same row: 10 − 2 = 8 left at 12,
            // not favourited.
            On(OperationEventCode.交易_商品列表_刷新单个商品, Sub(SubEventCode.交易_商品列表_刷新单个商品, (1, listing), (2, 8), (3, 12), (4, false)));
            market.BuyCommand.Execute();
            ClientFixture.Until(() => market.ViewModelList[0].Amount == 8);
            var buy = Sent(OperationEventCode.交易_商品列表_刷新单个商品);
            // The buy sends the listing, the amount and the unit price, not the total.
            Assert.Equal((listing, 2, 12), (buy.Parameters[1], buy.Parameters[2], buy.Parameters[3]));

            // Favouriting is answered by the same refresh sub-event with key 4 set, and that is
            // what turns Fav on.
            On(OperationEventCode.交易_收藏, Sub(SubEventCode.交易_商品列表_刷新单个商品, (1, listing), (2, 8), (3, 12), (4, true)));
            market.收藏商品();
            ClientFixture.Until(() => market.Fav);
            Assert.Equal(listing, Sent(OperationEventCode.交易_收藏).Parameters[1]);
        }

        [Fact]
        public void Market_ARefreshOfAnotherListingKeepsTheSelectionTheBuyGoesTo()
        {
            var second = ObjectId.GenerateNewId();
            var market = OpenMarket(second);
            // The second listing (five at 15) is selected before the buy.
            market.ViewModelList[1].ClickCommand.Execute();
            On(OperationEventCode.交易_商品列表_刷新单个商品, Sub(SubEventCode.交易_商品列表_刷新单个商品, (1, listing), (2, 7), (3, 12), (4, false)));
            market.BuyCommand.Execute(); // the server answers with a refresh of the first listing
            ClientFixture.Until(() => market.ViewModelList[0].Amount == 7);
            // Counted after the first refresh has landed, so the wait below passes only on the
            // second buy's request.
            int buys = client.SentCount(OperationEventCode.交易_商品列表_刷新单个商品);
            market.BuyCommand.Execute();
            ClientFixture.Until(() => client.SentCount(OperationEventCode.交易_商品列表_刷新单个商品) == buys + 1);
            // The refresh rewrote row 0 only, and the selection must still be the second listing
            // for this buy to go to it.
            Assert.Equal(second, Sent(OperationEventCode.交易_商品列表_刷新单个商品).Parameters[1]);
        }

        [Fact]
        public void Market_AListingSoldOutLeavesThePage()
        {
            var market = OpenMarket();
            market.ViewModelList[0].ClickCommand.Execute();
            // An amount of 0 in the refresh takes the row off the page and closes its detail.
            On(OperationEventCode.交易_商品列表_刷新单个商品, Sub(SubEventCode.交易_商品列表_刷新单个商品, (1, listing), (2, 0), (3, 12), (4, false)));
            market.BuyCommand.Execute();
            ClientFixture.Until(() => market.ViewModelList.Count == 0);
            Assert.False(market.ShowItemDetail);
        }

        [Fact]
        public void ListForSale_TheStallEventOpensIt_PriceKeptInTheServersRange()
        {
            EnterLevel();
            var pill = ObjectId.GenerateNewId();
            // Two unlisted items. The stall is opened on the second one, item 2 with five in
            // stock.
            On(OperationEventCode.交易_列出未上架物品, Sub(SubEventCode.交易_列出未上架物品, (1, new[]
            {
                new Dictionary<byte, object> { { 1, ObjectId.GenerateNewId() }, { 2, (short)1002 }, { 3, 1 } },
                new Dictionary<byte, object> { { 1, pill }, { 2, (short)2 }, { 3, 5 } },
            })));
            // A price range of 10 to 20, with 15 as the starting single price awaited below.
            On(OperationEventCode.交易_获取价格区间, Sub(SubEventCode.交易_获取价格区间, (1, 10), (2, 20), (3, 15)));
            // The server opens the stall on an item, in answer to the item menu's 上架.
            On(OperationEventCode.道具_实例_详情, Sub(SubEventCode.道具_实例_详情_Response, (1, ""), (2, new[] { "上架" })));
            // The menu click is answered by the push that opens the stall on the pill's instance
            // id.
            On(OperationEventCode.道具_操作菜单, Sub(SubEventCode.界面_打开摆摊, (1, pill)));
            视图_道具实例详情.Show(pill, Hope.Common.Meta.MetaTable<Hope.Common.Meta.Model.PropObject>.ItemList.First(p => p.Id == 2));
            ClientFixture.Until(() => 视图_道具实例详情.Instance.ShowMenu);
            视图_道具实例详情.Instance.MenuItems[0].ClickCommand.Execute();
            var sell = 视图_交易_上架物品.Instance;
            ClientFixture.Until(() => sell.View.IsVisible && sell.SinglePrice == "15");
            Assert.Equal("浑元丹", sell.SelectedName);
            // The range is asked for by item id, not by instance id.
            Assert.Equal((short)2, Sent(OperationEventCode.交易_获取价格区间).Parameters[1]);

            sell.AddAmountCommand.Execute();
            // Eight steps up from 15 end at the range's top of 20, so the total is 2 × 20 = 40.
            for (int i = 0; i < 8; i++) sell.AddPriceCommand.Execute();
            Assert.Equal(("2", "20", 40), (sell.TotalAmount, sell.SinglePrice, sell.TotalPrice));
            sell.SellCommand.Execute();
            ClientFixture.Until(() => Sent(OperationEventCode.交易_上架物品) != null);
            var put = Sent(OperationEventCode.交易_上架物品);
            // Listing sends the item instance, the amount and the unit price.
            Assert.Equal((pill, 2, 20), (put.Parameters[1], put.Parameters[2], put.Parameters[3]));
        }

        [Fact]
        public void Relist_ListsWhatIsOnSale_RelistsAtTheNewTotalOrTakesItBack()
        {
            EnterLevel();
            var sale = ObjectId.GenerateNewId();
            // One sale of item 2 with three on the stall.
            On(OperationEventCode.交易_查询已上架, Sub(SubEventCode.交易_查询已上架, (1, new[]
            {
                new Dictionary<byte, object> { { 1, sale }, { 2, (short)2 }, { 3, 3 }, { 4, ObjectId.Empty } },
            })));
            // The relist view asks for its range through its own operation, yet is answered with
            // the same range sub-event as a new listing. Its starting price is 12.
            On(OperationEventCode.交易_物品下架价格范围, Sub(SubEventCode.交易_获取价格区间, (1, 10), (2, 20), (3, 12)));
            GraphNodeLoader.LoadNode("交易市场", "重新上架");
            var relist = 视图_交易_重新上架.Instance;
            ClientFixture.Until(() => relist.View.IsVisible && relist.SinglePrice == "12");
            Assert.Equal("浑元丹", relist.SelectedName);

            // The amount goes from one to two.
            relist.AddAmountCommand.Execute();
            relist.SellCommand.Execute();
            ClientFixture.Until(() => Sent(OperationEventCode.交易_重新上架) != null);
            // Unlike a new listing, the relist sends the total, 2 × 12 = 24, as parameter 2.
            Assert.Equal((sale, 24), (Sent(OperationEventCode.交易_重新上架).Parameters[1], Sent(OperationEventCode.交易_重新上架).Parameters[2]));
            // Two of the three in stock are relisted.
            Assert.Equal(2, Sent(OperationEventCode.交易_重新上架).Parameters[3]);

            // Taking the sale back sends only its id.
            relist.ReceiveCommand.Execute();
            ClientFixture.Until(() => Sent(OperationEventCode.交易_重新上架_道具取回) != null);
            Assert.Equal(sale, Sent(OperationEventCode.交易_重新上架_道具取回).Parameters[1]);
        }

        [Fact]
        public void HistoryAndStall_TheLogButtonOpensTheSalesLog_TheStallListsItsSlots()
        {
            EnterLevel();
            var sold = ObjectId.GenerateNewId();
            // The log button's query is answered with one sold row. Key 7 (27) is what the log
            // shows as received, and key 8 is the sale time.
            On(OperationEventCode.交易_查询, Sub(SubEventCode.交易_出售记录, (1, new[]
            {
                new Dictionary<byte, object> { { 1, sold }, { 2, (short)2 }, { 3, 2 }, { 4, 15 }, { 5, 30 }, { 6, 3 }, { 7, 27 }, { 8, new System.DateTime(2026, 3, 4, 5, 6, 7) } },
            })));
            // The market's log button.
            视图_商品列表.Instance.GetComponentInChildren<SubOperationSender>().GetComponent<Button>().onClick.Invoke();
            var log = 视图_交易记录.Instance;
            ClientFixture.Until(() => log.View.IsVisible);
            Assert.True(log.ShowSellLog);
            var row = log.SellerViewModelList.Single();
            // The sale time is shown as year, month and day marked 年, 月 and 日, followed by the
            // time with no separator.
            Assert.Equal(("浑元丹", 27, "2026年03月04日05:06:07"), (row.PropName, row.TotalReceived, row.CreatedAt));

            // The stall's slot list comes through a numbered operation whose answer is a numbered
            // sub-event. Its one row names item 2.
            On(OperationEventCode.Op2900, Sub(SubEventCode.SubEvent2900, (1, new[]
            {
                new Dictionary<byte, object> { { 1, sold }, { 2, (short)2 }, { 3, 2 }, { 4, 15 }, { 5, 90 }, { 6, true }, { 7, (byte)0 } },
            })));
            var stall = 视图_列出摊位.Instance;
            stall.View.Show();
            ClientFixture.Until(() => stall.ViewModelList.Count == 1 && stall.ViewModelList[0].Name == "浑元丹");
            Assert.Equal("2小时", stall.ViewModelList[0].TimeStr);
            // Clicking a slot sends the slot's id with a further numbered operation.
            stall.ViewModelList[0].ClickCommand.Execute();
            ClientFixture.Until(() => Sent(OperationEventCode.Op2908) != null);
            Assert.Equal(sold, Sent(OperationEventCode.Op2908).Parameters[1]);
        }
    }
}
