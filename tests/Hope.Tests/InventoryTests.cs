/*
 * Exercises the bag, item details, popups and currency views from inside the level. Each fact
 * registers game-server pushes per operation code, drives a view, waits with ClientFixture.Until,
 * then checks the requests the view sent. LevelTests is the shared base. On swaps the reply for an
 * operation and keeps the first value it replaced, so Dispose can restore it and later tests on
 * the shared client fixture never inherit it. The constructor records how many requests had
 * already been received, so Sent only looks at requests sent during the current test. Some tests
 * register replies before EnterLevel so that requests made while entering the level already get
 * them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Other.Components.Map.Scripts;
using Components.CommonUi.Scripts;
using Components.IPL.Scripts;
using ExitGames.Client.Photon;
using Hope.Common.Code;
using Hope.Common.Meta;
using Hope.Common.Meta.Model;
using Hope.Common.Model;
using Hope.Stubs.GameServer;
using MongoDB.Bson;
using UnityEngine;
using Xunit;

namespace Hope.Tests
{
    /// <summary>
    /// Base of the level tests: the game server's event replies a test sets (restored after it), the
    /// requests sent since it began, and the way into the level.
    /// </summary>
    public abstract class LevelTests : IDisposable
    {
        protected readonly ClientFixture client;
        /// <summary>
        /// This holds the reply each code had before this test first replaced it. A null value
        /// means the code had no reply, and Dispose then removes the entry.
        /// </summary>
        readonly Dictionary<short, Reply> saved = new Dictionary<short, Reply>();
        /// <summary>
        /// This is the index in client.Game.Received where this test's own requests begin.
        /// </summary>
        readonly int start;

        protected LevelTests(ClientFixture client)
        {
            this.client = client;
            start = client.Game.Received.Count;
        }

        public void Dispose()
        {
            // Each code is restored to its value from before the test, so a reply set in one test
            // cannot answer a request in the next.
            foreach (var entry in saved)
            {
                if (entry.Value == null) client.Replies.Events.Remove(entry.Key);
                else client.Replies.Events[entry.Key] = entry.Value;
            }
        }

        /// <summary>Logged in, behind the anti-addiction check, then into the level with its map.</summary>
        protected void EnterLevel()
        {
            var (account, token) = client.Account();
            // The callback stores the account's id and token in PlayerPrefs for the boot.
            client.Boot(() => { PlayerPrefs.SetInt("UserId", account.Id); PlayerPrefs.SetString("Token", token); });
            // Marking the anti-addiction check as already passed lets EnterGame go straight on
            // into the level.
            TaptapManager.IsChinaVerify = true;
            视图_主页默认界面.Instance.EnterGame();
            // The wait ends only when the level instance exists and is ready and the map meta has
            // loaded.
            ClientFixture.Until(() => Level3_IPL.Instance != null && Level3_IPL.Instance.Ready && MapManager.Meta != null);
        }

        /// <summary>The game server answers the event operation with these pushes.</summary>
        protected void On(OperationEventCode code, params EventData[] pushes)
        {
            // Only the first replacement of a code is saved. A second On for the same code in one
            // test therefore still restores the value from before the test.
            if (!saved.ContainsKey((short)code)) saved[(short)code] = client.Replies.Events.GetValueOrDefault((short)code);
            var reply = new Reply();
            reply.Events.AddRange(pushes);
            client.Replies.Events[(short)code] = reply;
        }

        protected EventData Sub(SubEventCode code, params (byte Key, object Value)[] parameters) =>
            client.Replies.SubEvent((short)code, parameters.ToDictionary(p => p.Key, p => p.Value));

        /// <summary>
        /// An item entry holds its id under key 0, its item type under key 2, its amount under key
        /// 3, and false under key 4.
        /// </summary>
        protected static Dictionary<byte, object> Item(ObjectId id, short propTypeId, int amount) =>
            new Dictionary<byte, object> { { 0, id }, { 2, propTypeId }, { 3, amount }, { 4, false } };

        /// <summary>
        /// Passing start limits the lookup to this test's requests. LastOrDefault gives null when
        /// none has been sent, which the tests use to poll.
        /// </summary>
        protected OperationRequest Sent(OperationEventCode code) => client.SentEvents((short)code, start).LastOrDefault();

        /// <summary>
        /// This form matches raw operation codes in requests received since start, for operations
        /// that are not event operations.
        /// </summary>
        protected OperationRequest Sent(OperationCode code) => client.Game.Received.Skip(start).LastOrDefault(r => r.OperationCode == (byte)code);
    }

    /// <summary>Inventory, item details, popups and currencies, each from inside the level.</summary>
    [Collection("client")]
    public class InventoryTests : LevelTests
    {
        public InventoryTests(ClientFixture client) : base(client) { }

        /// <summary>
        /// Fresh ids for each test keep items from other tests on the shared client from being
        /// confused with these.
        /// </summary>
        readonly ObjectId pill = ObjectId.GenerateNewId(), sword = ObjectId.GenerateNewId();

        /// <summary>The bag shown, listing five pills and a sword.</summary>
        视图_背包 OpenBag()
        {
            // The reply is registered before entering the level, so the list request made on the
            // way in is already answered with the five pills and the sword.
            On(OperationEventCode.道具_列表, Sub(SubEventCode.道具_列表, (1, new[] { Item(pill, 2, 5), Item(sword, 1002, 1) })));
            EnterLevel();
            var bag = 视图_背包.Instance;
            bag.View.Show();
            ClientFixture.Until(() => bag.UsedSlotAmount == 2);
            return bag;
        }

        [Fact]
        public void Bag_ListsSortsExpandsAndTakesFromTheTemporaryBag()
        {
            // The sword lands in SlotViewModelList2 and the pills in SlotViewModelList3, each list
            // holding the items of its own kind.
            var bag = OpenBag();
            Assert.Equal(视图_背包.InventoryNumber.全部, bag.CurrentInventory);
            Assert.Equal(sword, bag.SlotViewModelList2.Single().Id);
            var pills = bag.SlotViewModelList3.Single();
            Assert.Equal((5, true, "道具/浑元丹.png"), (pills.Amount, pills.ShowAmount, pills.Sprite));

            // Sort: the 全部 tab is asked for, then the server sorts and sends the list again.
            On(OperationEventCode.道具_背包整理, Sub(SubEventCode.道具_列表, (1, new[] { Item(pill, 2, 5) })));
            bag.整理背包();
            // The sort reply lists only the pills, so the used count drops from 2 to 1.
            ClientFixture.Until(() => bag.UsedSlotAmount == 1);
            Assert.Equal((byte)视图_背包.InventoryNumber.全部, Sent(OperationEventCode.道具_显示背包).Parameters[1]);

            // Expand: slots up to the new count unlock.
            On(OperationEventCode.道具_刷新可用背包槽位, Sub(SubEventCode.道具_刷新可用背包槽位, (1, 48)));
            // Slot 40 is locked before the expand. The reply unlocks slots up to 48, and index 40
            // falls below that count.
            Assert.True(bag.FullViewModelList[40].Locked);
            bag.点击扩展背包按钮();
            ClientFixture.Until(() => bag.FreeSlotAmount == 48);
            Assert.False(bag.FullViewModelList[40].Locked);

            // Temporary bag: its tab asks for it, and a click moves the item into the bag.
            var held = ObjectId.GenerateNewId();
            // This replaces the bag-display reply, so opening the temporary tab gets the temporary
            // list back.
            On(OperationEventCode.道具_显示背包, Sub(SubEventCode.道具_临时_列表, (1, new[] { Item(held, 1002, 1) })));
            bag.ClickInventoryTemp.Execute();
            ClientFixture.Until(() => bag.SlotViewModelListTemp.Count == 1);
            Assert.Equal(视图_背包.InventoryNumber.临时, bag.CurrentInventory);
            On(OperationEventCode.道具_移动模板道具包裹, Sub(SubEventCode.道具_临时_删除, (1, held)),
                Sub(SubEventCode.道具_添加, (1, held), (2, (short)1002), (3, 1)));
            bag.SlotViewModelListTemp[0].ClickCommand.Execute();
            // The move reply first removes the item from the temporary bag, then adds it to the
            // bag. The bag then holds the pills and the moved item, so it uses 2 slots.
            ClientFixture.Until(() => bag.SlotViewModelListTemp.Count == 0 && bag.UsedSlotAmount == 2);
            Assert.Equal(held, Sent(OperationEventCode.道具_移动模板道具包裹).Parameters[1]);
            Assert.Equal(held, bag.SlotViewModelList2.Single().Id);
        }

        [Fact]
        public void Bag_AnUnknownItemIsLeftOutAndAnAmountOfZeroEmptiesItsSlot()
        {
            // Item type 4999 is expected to be missing from the meta, so only the pills fill a
            // slot.
            On(OperationEventCode.道具_列表, Sub(SubEventCode.道具_列表, (1, new[] { Item(pill, 2, 5), Item(sword, 4999, 1) })));
            EnterLevel();
            var bag = 视图_背包.Instance;
            bag.View.Show();
            ClientFixture.Until(() => bag.UsedSlotAmount == 1);
            Assert.Empty(bag.SlotViewModelList2);

            // An update with amount 0 under key 2 is what empties the pills' slot.
            On(OperationEventCode.道具_背包整理, Sub(SubEventCode.道具_更新, (1, pill), (2, 0), (3, false), (4, false)));
            bag.整理背包();
            ClientFixture.Until(() => bag.UsedSlotAmount == 0);
            Assert.Empty(bag.SlotViewModelList3);
            // The emptied slot is left with ObjectId.Empty rather than being removed from the full
            // list.
            Assert.Equal(ObjectId.Empty, bag.FullViewModelList[0].Id);
        }

        [Fact]
        public void Item_DetailsMenuQuantityBoxUseAndDiscard()
        {
            var bag = OpenBag();
            On(OperationEventCode.道具_实例_详情, Sub(SubEventCode.道具_实例_详情_Response, (1, "还剩5颗"), (2, new[] { "使用", "丢弃" })));
            bag.FullViewModelList.First(s => s.Id == pill).ClickCommand.Execute();
            var details = 视图_道具实例详情.Instance;
            ClientFixture.Until(() => details.ShowMenu);
            Assert.True(details.View.IsVisible);
            // The name and static text come from the meta for item type 2. The dynamic text is key
            // 1 of the details reply.
            Assert.Equal(("浑元丹", "回复血量", "还剩5颗"), (details.EquipmentName, details.StaticContent, details.DynamicContent));
            Assert.Equal(new[] { "使用", "丢弃" }, details.MenuItems.Select(m => m.MenuCode));
            Assert.Equal(pill, Sent(OperationEventCode.道具_实例_详情).Parameters[1]);

            // 使用: the server asks how many, the box opens at the amount held, the typed amount is used.
            On(OperationEventCode.道具_操作菜单, Sub(SubEventCode.输入使用数量, (1, pill), (3, (short)2), (4, 5)));
            details.MenuItems[0].ClickCommand.Execute();
            var box = 视图_道具数量输入框.Instance;
            ClientFixture.Until(() => box.View.IsVisible);
            Assert.Equal("使用", Sent(OperationEventCode.道具_操作菜单).Parameters[2]);
            Assert.Equal(("浑元丹", "5"), (box.PropName, box.TotalAmount));
            box.TotalAmount = "3";
            // After using 3 of the 5, the update reply leaves 2, which the slot must show.
            On(OperationEventCode.使用道具, Sub(SubEventCode.道具_更新, (1, pill), (2, 2), (3, false), (4, false)));
            box.确认使用();
            ClientFixture.Until(() => bag.FullViewModelList.First(s => s.Id == pill).Amount == 2);
            var use = Sent(OperationEventCode.使用道具);
            Assert.Equal((pill, "使用", 3), (use.Parameters[1], use.Parameters[2], use.Parameters[4]));

            // 丢弃
            On(OperationEventCode.道具_删除, Sub(SubEventCode.道具_删除, (1, sword)));
            // The details view is opened straight on the sword with its meta, without going
            // through the bag.
            视图_道具实例详情.Show(sword, MetaTable<PropObject>.ItemList.First(p => p.Id == 1002));
            details.DeleteProp();
            // The delete reply removes the sword, leaving only the pills' slot in use, and closes
            // the details view.
            ClientFixture.Until(() => bag.UsedSlotAmount == 1);
            Assert.False(details.View.IsVisible);
            Assert.Equal(sword, Sent(OperationEventCode.道具_删除).Parameters[1]);
        }

        [Fact]
        public void QuantityBox_ButtonsKeepTheAmountBetweenOneAndWhatIsHeld_AndUnreadableTextUsesOne()
        {
            var bag = OpenBag();
            On(OperationEventCode.道具_实例_详情, Sub(SubEventCode.道具_实例_详情_Response, (1, ""), (2, new[] { "使用" })));
            // Only 2 are held, so 2 is the upper bound of the box.
            On(OperationEventCode.道具_操作菜单, Sub(SubEventCode.输入使用数量, (1, pill), (3, (short)2), (4, 2)));
            bag.FullViewModelList.First(s => s.Id == pill).ClickCommand.Execute();
            ClientFixture.Until(() => 视图_道具实例详情.Instance.ShowMenu);
            视图_道具实例详情.Instance.MenuItems[0].ClickCommand.Execute();
            var box = 视图_道具数量输入框.Instance;
            ClientFixture.Until(() => box.View.IsVisible);
            // Adding at 2 stays at 2, and reducing twice from 2 stops at 1. Text that cannot be
            // read as a number is sent as 1.
            box.AddAmountCommand.Execute();
            Assert.Equal("2", box.TotalAmount);
            box.ReduceAmountCommand.Execute();
            box.ReduceAmountCommand.Execute();
            Assert.Equal("1", box.TotalAmount);
            box.TotalAmount = "几个";
            box.确认使用();
            ClientFixture.Until(() => Sent(OperationEventCode.使用道具) != null);
            Assert.Equal(1, Sent(OperationEventCode.使用道具).Parameters[4]);
        }

        [Fact]
        public void UseOnCharacter_TheCharacterPanelsAddExpButtonListsTheExpPillsAndUsesOne()
        {
            EnterLevel();
            // The reply is registered after entering the level, because the list is asked for only
            // when the button is pressed.
            On(OperationEventCode.角色使用道具列表, Sub(SubEventCode.角色使用道具列表, (1, new[] { Item(pill, 16, 5) })));
            // The character panel's 增加经验值 lists the 人物经验丹 (item 16 of 29道具).
            视图_角色.Instance.增加经验值();
            var view = 视图_角色使用道具.Instance;
            ClientFixture.Until(() => view.ViewModelList.Count == 1);
            Assert.True(view.View.IsVisible);
            Assert.Equal("人物经验丹", view.PropName);
            Assert.Equal((short)16, Sent(OperationEventCode.角色使用道具列表).Parameters[1]);

            // Using one pill leaves 4 of the 5.
            On(OperationEventCode.道具_使用, Sub(SubEventCode.道具_更新, (1, pill), (2, 4)));
            view.ViewModelList[0].ClickCommand.Execute();
            ClientFixture.Until(() => view.ViewModelList[0].Amount == 4);
            // The used pill's id and the count 1 are the parameters checked.
            Assert.Equal((pill, (byte)1), (Sent(OperationEventCode.道具_使用).Parameters[1], Sent(OperationEventCode.道具_使用).Parameters[2]));
        }

        [Fact]
        public void Popups_GainedItemsGiftAndConfirmBox()
        {
            EnterLevel();
            // A single use is answered with three pushes: the gained items, a gift box and a
            // confirm panel. Of the gained items, type 4999 is left out, so the gained view holds
            // only the 3 of type 2.
            On(OperationEventCode.道具_使用,
                Sub(SubEventCode.提示_获得道具, (1, new object[] { new IntIntItem { Id = 2, V = 3 }, new IntIntItem { Id = 4999, V = 1 } }), (2, true)),
                Sub(SubEventCode.礼物提示框, (1, "新手礼包"), (2, "铜钱x100")),
                new EventData { Code = (byte)EventCode.Self_OpenConfirmPanel, Parameters = new Dictionary<byte, object> { { 1, "再开一个?" }, { 2, "礼包" } } });
            On(OperationEventCode.角色使用道具列表, Sub(SubEventCode.角色使用道具列表, (1, new[] { Item(pill, 2, 5) })));
            视图_角色使用道具.Show(2);
            ClientFixture.Until(() => 视图_角色使用道具.Instance.ViewModelList.Count == 1);
            视图_角色使用道具.Instance.ViewModelList[0].ClickCommand.Execute();

            var gained = 视图_获得道具提示.Instance;
            ClientFixture.Until(() => gained.View.IsVisible && 视图_确认框.Instance.View.IsVisible);
            Assert.Equal(3, gained.ViewModelList.Single().Amount);
            var gift = 视图_礼物提示框.Instance;
            Assert.Equal(("新手礼包", "铜钱x100"), (gift.Title, gift.ItemList.Single().Content));
            Assert.Equal(("礼包", "再开一个?"), (视图_确认框.Instance.Title, 视图_确认框.Instance.Message));

            // A gained item opens its static details.
            gained.ViewModelList[0].ClickCommand.Execute();
            var info = 视图_道具静态详情.Instance;
            Assert.True(info.View.IsVisible);
            Assert.Equal(("浑元丹", "回复血量"), (info.PropName, info.PropDesc));

            // Confirm answers are counted from here, so the wait below sees only the answer sent
            // by Accept.
            int answers = client.Game.Received.Count(r => r.OperationCode == (byte)OperationCode.确认框);
            视图_确认框.Instance.Accept();
            ClientFixture.Until(() => client.Game.Received.Count(r => r.OperationCode == (byte)OperationCode.确认框) > answers);
            // Accepting answers with true as parameter 1, and the box closes.
            Assert.Equal(true, client.Game.Received.Last(r => r.OperationCode == (byte)OperationCode.确认框).Parameters[1]);
            Assert.False(视图_确认框.Instance.View.IsVisible);
            gift.Accept();
            // Accepting the gift empties its item list.
            Assert.Empty(gift.ItemList);
        }

        [Fact]
        public void Popups_GainedActivityAlertAndStatRise()
        {
            EnterLevel();
            CreatureAttribute Stats(int ap) => new CreatureAttribute { Ap = ap, Sp = 5, HpMax = 100, Hp = 100 };
            // Two character-detail pushes with Ap 10 and then 15 make the stat-rise popup show the
            // difference, +5.
            On(OperationEventCode.角色_详情,
                Sub(SubEventCode.角色_详情, (13, Stats(10))), Sub(SubEventCode.角色_详情, (13, Stats(15))),
                Sub(SubEventCode.提示_获得活动, (1, new byte[] { 7 })),
                new EventData { Code = (byte)EventCode.Self_OpenAlertPanel, Parameters = new Dictionary<byte, object> { { 1, "背包已满" }, { 2, "提示" } } });
            视图_角色.Instance.View.Show();
            var rise = 视图_属性提升提示.Instance;
            ClientFixture.Until(() => rise.View.IsVisible && 视图_提示框.Instance.View.IsVisible && 视图_获得活动提示.Instance.View.IsVisible);
            var message = rise.ItemViewModel.Single();
            Assert.Equal(("<color=orange>角色</color>伤害", "+5"), (message.TitleString, message.ValueString));
            Assert.Equal("签到", 视图_获得活动提示.Instance.ViewModelList.Single().ActivityName);
            Assert.Equal(("提示", "背包已满"), (视图_提示框.Instance.Title, 视图_提示框.Instance.Message));
            // Accepting the alert closes it; the assert runs right after, without waiting.
            视图_提示框.Instance.Accept();
            Assert.False(视图_提示框.Instance.View.IsVisible);
        }

        [Fact]
        public void Currencies_BalancesOnUpdateAndTheIngotLedger()
        {
            // The update is a CurrencyEntity keyed by PlayerCurrencySegment.
            On(OperationEventCode.货币_更新请求, Sub(SubEventCode.货币_更新, (1, ObjectId.GenerateNewId()),
                ((byte)PlayerCurrencySegment.Silver, 1234567L), ((byte)PlayerCurrencySegment.Crystal, 130),
                ((byte)PlayerCurrencySegment.BindCrystal, 8), ((byte)PlayerCurrencySegment.RealCrystal, 0),
                ((byte)PlayerCurrencySegment.FactionBattleScore, 1500)));
            EnterLevel();
            On(OperationEventCode.货币_元宝变更记录, Sub(SubEventCode.货币_元宝变更记录, (1, new[]
            {
                new Dictionary<byte, object> { { 1, (byte)TransactionTypeCode.系统赠送 }, { 2, 50 }, { 3, 150 }, { 4, new DateTime(2026, 1, 2) } },
                new Dictionary<byte, object> { { 1, (byte)TransactionTypeCode.系统赠送 }, { 2, -20 }, { 3, 130 }, { 4, new DateTime(2026, 1, 3) } },
            })));
            var ledger = 视图_元宝变更记录.Instance;
            ledger.View.Show();
            ClientFixture.Until(() => ledger.ViewModelList.Count == 2);
            // Positive changes get a leading "+", and each row keeps the balance after it, 150
            // then 130.
            Assert.Equal(new[] { "+50", "-20" }, ledger.ViewModelList.Select(i => i.Amount));
            Assert.Equal(130, ledger.ViewModelList[1].Balance);

            var currency = 视图_货币.Instance;
            ClientFixture.Until(() => currency.Crystal == "130");
            // Amounts are formatted with group separators, so 1234567 is shown as "1,234,567" and
            // 1500 as "1,500".
            Assert.Equal(("1,234,567", "8", "0"), (currency.Silver, currency.BindCrystal, currency.RealCrystal));
            Assert.Equal("1,500", currency.ViewModelList.Single(i => i.CurrencyType == CurrencyTypeCode.帮战积分).AmountString);
            Assert.NotEqual(Color.white, currency.SilverColor);
            Assert.NotNull(Sent(OperationEventCode.货币_更新请求));
            // Opening the other currencies sets ShowOther.
            currency.查看其它货币();
            Assert.True(currency.ShowOther);
        }
    }
}
