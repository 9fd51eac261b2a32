using System;
using System.Collections.Generic;
using System.Linq;
using Components.IPL.Scripts;
using ExitGames.Client.Photon;
using Hope.Common.Code;
using Hope.Common.Model;
using Hope.Stubs.GameServer;
using MongoDB.Bson;
using UnityEngine;
using Xunit;

namespace Hope.Tests
{
    /// <summary>Social jobs: chat, friends, mail, teams, factions, sharing.</summary>
    [Collection("client")]
    public class SocialTests
    {
        readonly ClientFixture client;

        public SocialTests(ClientFixture client) => this.client = client;

        EventData Sub(SubEventCode code, Dictionary<byte, object> parameters) => client.Replies.SubEvent((short)code, parameters);

        /// <summary>Does act, runs frames until the client sends an event operation of this code, and returns it.</summary>
        OperationRequest Sends(OperationEventCode code, Action act)
        {
            // Only sends after this count are searched, so an earlier send of the same code cannot
            // satisfy the wait.
            int before = client.Game.Received.Count;
            act();
            OperationRequest sent = null;
            // If act sends the code more than once, the last one is returned.
            ClientFixture.Until(() => (sent = client.SentEvents((short)code, before).LastOrDefault()) != null);
            return sent;
        }

        /// <summary>
        /// Any bubble with this text matches, including one left earlier in the same test.
        /// </summary>
        static bool Bubble(string text) => 视图_冒泡消息.Instance.ItemViewModel.Any(m => m.Content == text);

        static readonly ObjectId Other = ObjectId.Parse("650000000000000000000002");

        [Fact]
        public void Chat_SendInTheWorldChannel_TheBroadcastShowsInWorldCombinedAndBar()
        {
            // The server's answer to the send; it carries the sender's id, name and text.
            var broadcast = new Reply { Events = { Sub(SubEventCode.On频道_广播世界消息, new Dictionary<byte, object> { [1] = Other, [2] = "路人", [3] = (byte)1, [4] = "大家好" }) } };
            client.WithEvents(new Dictionary<OperationEventCode, Reply> { [OperationEventCode.OperationSendChannelMessage] = broadcast }, () =>
            {
                client.EnterLevel();
                var chat = 视图_聊天频道.Instance;
                视图_聊天面板.Instance.OnClickChatPanel();
                Assert.True(chat.View.IsVisible);
                chat.世界频道.ClickCommand.Execute();
                chat._InputField.text = "大家好";
                chat.SendMessage();
                // The wait covers both the channel list and the bar, since they fill separately.
                ClientFixture.Until(() => chat.世界消息列表.Count == 1 && 视图_聊天面板.Instance.ViewModelList.Count == 1);
                var sent = client.LastSent(OperationEventCode.OperationSendChannelMessage);
                Assert.Equal((byte)ChatChannelTypeCode.世界频道, sent.Parameters[1]);
                Assert.Equal("大家好", sent.Parameters[2]);
                Assert.Equal("", chat._InputField.text);
                Assert.Equal("路人", chat.世界消息列表[0].PlayerName);
                Assert.Equal("大家好", chat.综合消息列表.Last().Content);
                Assert.EndsWith("[路人]</color> 大家好", 视图_聊天面板.Instance.ViewModelList[0].Content);

                // An empty line is refused with a bubble and nothing is sent.
                int count = client.Game.Received.Count;
                chat.SendMessage();
                Assert.True(Bubble("不能发送空消息"));
                Assert.Equal(count, client.Game.Received.Count);
            });
        }
        /// <summary>
        /// The level under key 5 is what the friend row shows as 12.
        /// </summary>
        static Dictionary<byte, object> Friend(ObjectId id, string name) =>
            new Dictionary<byte, object> { [2] = id, [3] = (byte)1, [4] = name, [5] = 12, [8] = (byte)PlayerOnlineStatus.Online };

        /// <summary>
        /// A fixed timestamp keeps each line the same on every run.
        /// </summary>
        static Dictionary<byte, object> Line(string text, FriendChatHistoryType type) =>
            new Dictionary<byte, object> { [3] = text, [4] = (byte)type, [5] = new DateTime(2026, 1, 2, 3, 4, 5) };

        [Fact]
        public void Friends_ListThenChatThenClearHistory()
        {
            client.WithEvents(new Dictionary<OperationEventCode, Reply>
            {
                [OperationEventCode.FriendList] = new Reply { Events = { Sub(SubEventCode.FriendListResponse, new Dictionary<byte, object> { [1] = new[] { Friend(Other, "老友") } }) } },
                [OperationEventCode.FriendHistoryList] = new Reply { Events = { Sub(SubEventCode.FriendHistoryListResponse, new Dictionary<byte, object> { [1] = Other, [2] = new[] { Line("在吗", FriendChatHistoryType.接收方) } }) } },
                [OperationEventCode.FriendSendMessage] = new Reply { Events = { Sub(SubEventCode.FriendSendMessageResponse, new Dictionary<byte, object> { [1] = Other, [2] = Line("在", FriendChatHistoryType.Self) }) } },
                [OperationEventCode.FriendRemoveAllMessage] = new Reply { Events = { Sub(SubEventCode.FriendRemoveAllMessage, new Dictionary<byte, object> { [1] = Other }) } },
            }, () =>
            {
                client.EnterLevel();
                var friends = 视图_好友.Instance;
                friends.View.Show();
                ClientFixture.Until(() => friends.TotalFriends == 1);
                Assert.Equal(1, friends.OnlineFriends);
                var friend = friends.ViewModelList[0];
                Assert.Equal("老友", friend.Name);
                Assert.Equal(12, friend.Level);

                // Sending before a friend is picked is refused.
                friends.inputField.text = "在";
                // No friend has been clicked yet, so the send is refused.
                friends.发送消息();
                Assert.True(Bubble("请选择聊天对象"));

                friend.ClickCommand.Execute();
                // Clicking the friend asks for the history by the friend's id; the one line
                // returned is shown under the friend's name.
                ClientFixture.Until(() => friend.IsHistoryLoaded);
                Assert.Equal(Other, client.LastSent(OperationEventCode.FriendHistoryList).Parameters[1]);
                Assert.Equal("老友", friend.ChatList.Single().Name);

                friends.发送消息();
                // Two lines: the received one from the history plus the reply to this send.
                ClientFixture.Until(() => friend.ChatList.Count == 2);
                Assert.Equal("在", client.LastSent(OperationEventCode.FriendSendMessage).Parameters[2]);
                // A line of type Self is shown under the hero's name.
                Assert.Equal(HeroManager.HeroName, friend.ChatList[1].Name);
                Assert.False(friend.HasUnread);

                friends.ClearMessage();
                ClientFixture.Until(() => Bubble("清除成功"));
                Assert.Empty(friend.ChatList);
            });
        }
        static readonly ObjectId MailId = ObjectId.Parse("650000000000000000000003");

        [Fact]
        public void Mail_ListReadTakeAttachmentWatchTheBattleDelete()
        {
            var battle = ObjectId.Parse("650000000000000000000004");
            // Left empty until the level is entered, so a content request made while entering gets
            // no events.
            var content = new Reply();
            client.WithEvents(new Dictionary<OperationEventCode, Reply>
            {
                [OperationEventCode.MailList] = new Reply { Events = { Sub(SubEventCode.MailList, new Dictionary<byte, object> {
                    [1] = new[] { new Dictionary<byte, object> { [0] = MailId, [2] = "奖励", [5] = false, [6] = false, [7] = new DateTime(2026, 1, 1) } }, [2] = 1, [3] = 1 }) } },
                [OperationEventCode.MailContent] = content,
                [OperationEventCode.MailReceive] = new Reply { Events = { Sub(SubEventCode.MailReceive, new Dictionary<byte, object> { [1] = MailId }) } },
                [OperationEventCode.MailDelete] = new Reply { Events = { Sub(SubEventCode.MailDelete, new Dictionary<byte, object> { [1] = MailId }) } },
            }, () =>
            {
                client.EnterLevel();
                content.Events.Add(Sub(SubEventCode.MailContent, new Dictionary<byte, object> {
                    [1] = MailId, [2] = "请查收", [3] = new object[] { new IntIntItem { Id = 2, V = 5 } }, [4] = false, [5] = battle }));
                var mail = 视图_邮件.Instance;
                mail.View.Show();
                ClientFixture.Until(() => mail.ViewModelList.Count == 1);
                Assert.Equal(1, mail.UnreadAmount);
                var item = mail.ViewModelList[0];
                Assert.Equal("奖励", item.Title);

                item.ClickCommand.Execute();
                ClientFixture.Until(() => mail.Content == "请查收");
                Assert.Equal(MailId, client.LastSent(OperationEventCode.MailContent).Parameters[1]);
                Assert.True(item.IsRead);
                Assert.Equal(0, mail.UnreadAmount);
                Assert.True(mail.HasProp);
                Assert.Equal(5, mail.PropList.Single().Amount);
                Assert.True(mail.HasBattle);

                mail.ReceiveCommand.Execute();
                ClientFixture.Until(() => item.IsReceived);
                // The open mail's detail shows it taken too.
                Assert.True(mail.IsReceived);
                Assert.True(mail.PropList.Single().IsReceived);

                // Watching sends the battle id that came with the mail's content.
                Assert.Equal(battle, Sends(OperationEventCode.WatchBattle, mail.观战战斗录像).Parameters[1]);

                mail.DeleteCommand.Execute();
                ClientFixture.Until(() => mail.ViewModelList.Count == 0);
                Assert.Equal(0, mail.TotalAmount);
                // Deleting the open mail also closes its detail.
                Assert.False(mail.ShowDetail);
            });
        }
        static Dictionary<byte, object> Found(ObjectId id, string name) =>
            new Dictionary<byte, object> { [1] = id, [2] = (byte)1, [3] = name, [4] = 20 };

        [Fact]
        public void FindFriends_SearchPickAndAsk_RecommendedAndAskByFid()
        {
            var Third = ObjectId.Parse("650000000000000000000005");
            client.WithEvents(new Dictionary<OperationEventCode, Reply>
            {
                [OperationEventCode.好友_搜索玩家] = new Reply { Events = { Sub(SubEventCode.好友_搜索玩家, new Dictionary<byte, object> { [1] = new[] { Found(Other, "路人") } }) } },
                [OperationEventCode.FriendRecommend] = new Reply { Events = { Sub(SubEventCode.FriendRecomendResponse, new Dictionary<byte, object> { [1] = new[] { Found(Third, "推荐人") } }) } },
            }, () =>
            {
                client.EnterLevel();
                var search = 视图_好友_搜索玩家.Instance;
                search.View.Show();
                search.searchString.text = "路";
                search.搜索();
                ClientFixture.Until(() => search.ViewModelList.Count == 1);
                Assert.Equal("路", client.LastSent(OperationEventCode.好友_搜索玩家).Parameters[1]);
                Assert.Equal(20, search.ViewModelList[0].Level);

                search.ViewModelList[0].ClickCommand.Execute();
                Assert.True(search.HasSelectedItem);
                Assert.Equal("路人", search.SelectedName);
                search.ShowAddFriend();
                var add = 视图_好友_添加好友.Instance;
                Assert.True(add.View.IsVisible);
                Assert.Equal("路人", add.PlayerName);
                // Asking sends the id of the row picked in the search.
                Assert.Equal(Other, Sends(OperationEventCode.好友_申请, add.Add).Parameters[1]);

                var recommend = 视图_好友_推荐.Instance;
                recommend.View.Show();
                ClientFixture.Until(() => recommend.ViewModelList.Count == 1);
                recommend.ViewModelList[0].ClickCommand.Execute();
                // A recommended player is asked for by id through AddFriendByFid, not through the
                // search path.
                Assert.Equal(Third, Sends(OperationEventCode.AddFriendByFid, recommend.申请添加好友).Parameters[1]);
            });
        }

        [Fact]
        public void FriendRequests_ListAcceptAndAPushedRequestLightsTheBadge()
        {
            var Third = ObjectId.Parse("650000000000000000000005");
            Dictionary<byte, object> Asker(ObjectId id, string name) =>
                new Dictionary<byte, object> { [0] = id, [3] = (byte)1, [4] = name, [5] = 8 };
            client.WithEvents(new Dictionary<OperationEventCode, Reply>
            {
                [OperationEventCode.好友_申请列表] = new Reply { Events = { Sub(SubEventCode.好友_申请列表, new Dictionary<byte, object> { [1] = new[] { Asker(Other, "求友") } }) } },
                [OperationEventCode.好友_处理好友申请] = new Reply { Events = {
                    Sub(SubEventCode.好友_处理好友申请, new Dictionary<byte, object> { [1] = Other }),
                    Sub(SubEventCode.好友_新申请通知, Asker(Third, "又一个")) } },
            }, () =>
            {
                client.EnterLevel();
                var requests = 视图_好友_申请列表.Instance;
                requests.View.Show();
                ClientFixture.Until(() => requests.TotalCount == 1);
                Assert.Equal("求友", requests.ViewModelList[0].Name);
                requests.ViewModelList[0].ClickCommand.Execute();
                requests.同意();
                // The list starts with one row too, so the name check is what proves the accept
                // was handled and the pushed request added.
                ClientFixture.Until(() => requests.ViewModelList.Count == 1 && requests.ViewModelList[0].Name == "又一个");
                var sent = client.LastSent(OperationEventCode.好友_处理好友申请);
                Assert.Equal(Other, sent.Parameters[1]);
                Assert.Equal((byte)ProcessFriendRequestResult.Accepted, sent.Parameters[2]);
                // Handling the request also clears the selection.
                Assert.False(requests.HasSelectedItem);
                // The pushed request lights the badge on the friends view.
                Assert.True(视图_好友.Instance.HasNew);

                // The bulk actions are not there yet: a bubble says so.
                requests.全部添加();
                Assert.True(Bubble("开发中"));
            });
        }
        /// <summary>
        /// Menu codes travel as a short array; key 2 is what the detail shows as the player id
        /// "1002".
        /// </summary>
        static Dictionary<byte, object> Menu(ObjectId id, string name, params OperationMenuCode[] items) => new Dictionary<byte, object>
        {
            [1] = id, [2] = 1002, [3] = (byte)1, [4] = name, [5] = "天下会", [6] = items.Select(i => (short)i).ToArray(),
        };

        /// <summary>
        /// The model id is the first entry of the meta table, so it names a model the game data
        /// has; key 3 is the level shown as 9.
        /// </summary>
        static Dictionary<byte, object> Member(ObjectId id, string name) => new Dictionary<byte, object>
        {
            [1] = id, [2] = Hope.Common.Meta.MetaTable<Hope.Common.Meta.Model.ModelObject>.ItemList.First().Id,
            [3] = (byte)9, [4] = name, [5] = "少侠", [6] = (byte)0, [7] = (byte)0,
        };

        /// <summary>
        /// The hero's own id; team events give it as the leader under key 1.
        /// </summary>
        static readonly ObjectId Hero = ObjectId.Parse("650000000000000000000001");

        [Fact]
        public void DetailMenus_PlayerFromChat_FriendFromTheList_TeammateFromTheDock_SendTheirMenuCodes()
        {
            // Both are filled only after the level is entered, so nothing answers these codes
            // while the level loads.
            var team = new Reply();
            var teammateMenu = new Reply();
            client.WithEvents(new Dictionary<OperationEventCode, Reply>
            {
                [OperationEventCode.OperationSendChannelMessage] = new Reply { Events = { Sub(SubEventCode.On频道_广播世界消息, new Dictionary<byte, object> { [1] = Other, [2] = "路人", [3] = (byte)1, [4] = "组队吗" }) } },
                [OperationEventCode.OperationGetActorInfo] = new Reply { Events = { Sub(SubEventCode.On玩家详情, Menu(Other, "路人", OperationMenuCode.申请入队)) } },
                [OperationEventCode.FriendList] = new Reply { Events = { Sub(SubEventCode.FriendListResponse, new Dictionary<byte, object> { [1] = new[] { Friend(Other, "老友") } }) } },
                [OperationEventCode.HeroSimpleData] = new Reply { Events = { Sub(SubEventCode.好友_菜单, Menu(Other, "老友", OperationMenuCode.好友_申请)) } },
                [OperationEventCode.组队创建] = team,
                [OperationEventCode.玩家信息] = teammateMenu,
            }, () =>
            {
                client.EnterLevel();
                var chat = 视图_聊天频道.Instance;
                chat.View.Show();
                chat._InputField.text = "组队吗";
                chat.SendMessage();
                // The message may land in either list, so the sum is awaited.
                ClientFixture.Until(() => chat.当前消息列表.Count + chat.综合消息列表.Count > 0);
                var player = 视图_玩家详情.Instance;
                chat.综合消息列表[0].ClickIconCommand.Execute();
                ClientFixture.Until(() => player._ViewDetail.IsVisible);
                Assert.Equal("路人", player.PlayerName);
                Assert.Equal("1002", player.PlayerId);
                Assert.Equal("天下会", player.FactionName);
                // Picking the single menu item sends its code with the shown player's id.
                Assert.Equal(Other, Sends(OperationEventCode.申请入队, player.ItemList.Single().ClickCommand.Execute).Parameters[1]);
                // Picking a menu item closes the detail.
                Assert.False(player._ViewDetail.IsVisible);

                var friends = 视图_好友.Instance;
                friends.View.Show();
                ClientFixture.Until(() => friends.TotalFriends == 1);
                friends.ViewModelList[0].GetMenuCommand.Execute();
                var friend = 视图_好友详情.Instance;
                ClientFixture.Until(() => friend.View.IsVisible);
                Assert.Equal("老友", friend.PlayerName);
                Assert.Equal(Other, Sends(OperationEventCode.好友_申请, friend.ItemList.Single().ClickCommand.Execute).Parameters[1]);
                Assert.False(friend.View.IsVisible);

                // The hero leads, so the only non-leader entry in the dock is Other.
                team.Events.Add(Sub(SubEventCode.TeamResultEvent, new Dictionary<byte, object> { [1] = Hero, [2] = false, [3] = new[] { Member(Hero, "Hero"), Member(Other, "队友") } }));
                teammateMenu.Events.Add(Sub(SubEventCode.PlayerMenu, new Dictionary<byte, object> {
                    [1] = Other, [2] = 9, [3] = Member(Other, "")[2], [4] = "队友", [5] = "天下会", [6] = new[] { (short)OperationMenuCode.好友_申请 } }));
                var dock = 视图_队员Dock.Instance;
                dock.创建队伍();
                ClientFixture.Until(() => dock.ItemList.Count == 2);
                var mate = 视图_队员详情.Instance;
                dock.ItemList.First(m => !m.IsLeader).ClickCommand.Execute();
                ClientFixture.Until(() => mate.View.IsVisible);
                Assert.Equal("队友", mate.PlayerName);
                Assert.Equal("9", mate.PlayerId);
                Assert.Equal(Other, Sends(OperationEventCode.好友_申请, mate.ItemList.Single().ClickCommand.Execute).Parameters[1]);
            });
        }
        /// <summary>
        /// Both create and match answer with the full team; only the matching flag differs.
        /// </summary>
        EventData Team(bool matching) => Sub(SubEventCode.全队信息, new Dictionary<byte, object> { [1] = Hero, [2] = matching, [3] = new[] { Member(Hero, "Hero"), Member(Other, "队友") } });

        [Fact]
        public void Team_CreateMatchStopAndLeave()
        {
            var create = new Reply();
            var match = new Reply();
            client.WithEvents(new Dictionary<OperationEventCode, Reply>
            {
                [OperationEventCode.创建队伍] = create,
                [OperationEventCode.开始匹配队伍] = match,
                [OperationEventCode.停止匹配队伍] = new Reply { Events = { Sub(SubEventCode.停止匹配队伍, new Dictionary<byte, object>()) } },
                [OperationEventCode.离开队伍] = new Reply { Events = { Sub(SubEventCode.离开队伍, new Dictionary<byte, object>()) } },
            }, () =>
            {
                client.EnterLevel();
                create.Events.Add(Team(false));
                match.Events.Add(Team(true));
                var list = 视图_组队_队员列表.Instance;
                list.View.Show();
                list.创建队伍();
                ClientFixture.Until(() => list.HasTeam);
                Assert.True(list.IsTeamLeader);
                // The list has three slots; the third holds no ready member.
                Assert.Equal(new[] { "Hero", "队友", null }, list.ItemList.Select(m => m.Ready ? m.Name : null));
                Assert.Equal(9, list.队员2.Level);
                Assert.Equal(2, 视图_队员Dock.Instance.ItemList.Count);

                list.开始匹配(true);
                ClientFixture.Until(() => list.TeamMatching && 视图_队员Dock.Instance.TeamMatching);
                // With false the matching flag clears through the stop reply.
                list.开始匹配(false);
                ClientFixture.Until(() => !list.TeamMatching);

                list.离开队伍();
                ClientFixture.Until(() => !list.HasTeam);
                Assert.False(list.IsTeamLeader);
                // After leaving, every slot name is an empty string, not null.
                Assert.All(list.ItemList, m => Assert.Equal("", m.Name));
                Assert.False(视图_队员Dock.Instance.HasTeam);
            });
        }

        [Fact]
        public void TeamApplications_TheLeaderIsAlertedListsAcceptsAndClears()
        {
            var applicant = new Dictionary<byte, object> { [1] = Other, [2] = "申请人", [3] = 15, [4] = (byte)1 };
            client.WithEvents(new Dictionary<OperationEventCode, Reply>
            {
                [OperationEventCode.创建队伍] = new Reply { Events = { Sub(SubEventCode.提示是否接受入队, new Dictionary<byte, object>()) } },
                [OperationEventCode.获取申请列表] = new Reply { Events = { Sub(SubEventCode.获取申请列表, new Dictionary<byte, object> { [1] = new[] { applicant } }) } },
                [OperationEventCode.清空申请列表] = new Reply { Events = { Sub(SubEventCode.获取申请列表, new Dictionary<byte, object> { [1] = new Dictionary<byte, object>[0] }) } },
            }, () =>
            {
                client.EnterLevel();
                var list = 视图_组队_队员列表.Instance;
                list.View.Show();
                list.创建队伍();
                ClientFixture.Until(() => list.NewTeamMemberAlert);
                // Clicking the alert clears it straight away, without waiting for the server.
                list.NewTeamMemberAlert_Onclick();
                Assert.False(list.NewTeamMemberAlert);

                var applications = 视图_组队_申请列表.Instance;
                applications.View.Show();
                ClientFixture.Until(() => applications.ItemList.Count == 1);
                Assert.Equal("申请人", applications.ItemList[0].Name);
                Assert.Equal(15, applications.ItemList[0].Level);
                Assert.Equal(Other, Sends(OperationEventCode.接受申请入队, applications.ItemList[0].ClickAcceptCommand.Execute).Parameters[1]);

                applications.清空列表();
                ClientFixture.Until(() => applications.ItemList.Count == 0);
            });
        }
        [Fact]
        public void VoiceMessage_HoldTheMicThenTheRecognisedTextIsSentToTheChosenChannel()
        {
            client.EnterLevel();
            var voice = 视图_语音消息.Instance;
            视图_聊天面板.Instance.按下话筒();
            Assert.True(voice.View.IsVisible);
            Assert.True(voice.Recording);
            视图_聊天面板.Instance.松开话筒();
            Assert.False(voice.Recording);

            // Nothing recognised yet: an empty message is refused.
            voice.发送录音();
            Assert.True(Bubble("不能发送空消息"));

            // The speech service's callback hands in the recognised text.
            视图_语音消息.录音完成("/tmp/voice.amr", "file-1", "晚上打副本");
            voice.OnClickChannelType("当前");
            var sent = Sends(OperationEventCode.发送消息_文字, voice.发送录音);
            Assert.Equal((byte)ChatChannelTypeCode.当前, sent.Parameters[1]);
            Assert.Equal("晚上打副本", sent.Parameters[2]);
            Assert.True(Bubble("发送成功"));
            // A successful send closes the voice view.
            Assert.False(voice.View.IsVisible);
        }

        [Fact]
        public void WorldBell_SendTheTextAndTheBroadcastScrollsAndGoesToTheSystemChannel()
        {
            client.WithEvents(new Dictionary<OperationEventCode, Reply>
            {
                [OperationEventCode.千里传音] = new Reply { Events = { Sub(SubEventCode.千里传音, new Dictionary<byte, object> { [1] = "Hero", [2] = "今晚攻城" }) } },
            }, () =>
            {
                client.EnterLevel();
                var send = global::Components.CommonUi.Scripts.视图_铃铛发送界面.Instance;
                send.View.Show();
                send.Content = "今晚攻城";
                Assert.Equal("今晚攻城", Sends(OperationEventCode.千里传音, send.点击确定发送).Parameters[1]);
                var banner = global::Components.CommonUi.Scripts.视图_铃铛滚动界面.Instance;
                // The banner is checked once the system channel has the line, so both come from
                // the same broadcast.
                ClientFixture.Until(() => 视图_聊天频道.Instance.系统消息列表.Count > 0);
                Assert.True(banner.View.IsVisible);
                // The banner and the system channel show the broadcast as sender, colon, text.
                Assert.Equal("Hero:今晚攻城", banner.MyText.text);
                Assert.Equal("Hero:今晚攻城", 视图_聊天频道.Instance.系统消息列表.Last().Content);
            });
        }
        static readonly ObjectId FactionId = ObjectId.Parse("650000000000000000000006");

        [Fact]
        public void Factions_ListPickApplyOneClickApplyAndCreate()
        {
            // Keys mix ParameterCode values and raw numbers; the status asserted below comes from
            // the joined and maximum counts under 5 and 6.
            var faction = new Dictionary<byte, object>
            {
                [(byte)ParameterCode.Id] = FactionId, [2] = "天下会", [3] = (byte)3, [5] = (byte)24, [6] = (byte)30,
                [12] = "雄霸", [(byte)ParameterCode.Default] = 1, [(byte)ParameterCode.Message] = "欢迎加入",
            };
            client.WithEvents(new Dictionary<OperationEventCode, Reply>
            {
                [OperationEventCode.帮派_列表] = new Reply { Events = { Sub(SubEventCode.帮派_列表, new Dictionary<byte, object> { [(byte)ParameterCode.Default] = new[] { faction } }) } },
            }, () =>
            {
                client.EnterLevel();
                var list = 视图_帮派列表.Instance;
                list.View.Show();
                ClientFixture.Until(() => list.ViewModelList.Count == 1);
                var row = list.ViewModelList[0];
                Assert.Equal("天下会", row.FactionName);
                Assert.Equal("雄霸", row.LeaderName);
                Assert.Equal(视图_帮派列表.FactionMemberAmountStatus.爆满, row.AmountStatus);

                row.ClickCommand.Execute();
                Assert.Equal("欢迎加入", list.Announcement);
                Assert.Equal(FactionId, Sends(OperationEventCode.帮派_申请入帮, list.申请入帮).Parameters[1]);
                // Clicking the picked row again lets it go.
                row.ClickCommand.Execute();
                Assert.Equal("无", list.Announcement);
                Assert.False(row.Selected);
                // One-click apply needs no picked row.
                Sends(OperationEventCode.帮派_申请入帮_列表, list.一键申请);

                list.FactionCreate();
                var create = 视图_帮派_创建帮派.Instance;
                Assert.True(create.View.IsVisible);
                // Gold is the default; the crystal click below switches it, so the create sends
                // false under key 2.
                Assert.True(create.UseGold);
                create.ClickCrystalCommand.Execute();
                create.FactionName = "新帮";
                var sent = Sends(OperationEventCode.进行_创建帮会, create.ClickConfirmCommand.Execute);
                Assert.Equal("新帮", sent.Parameters[1]);
                Assert.Equal(false, sent.Parameters[2]);
                Assert.False(create.View.IsVisible);
            });
        }
        /// <summary>The faction details event: the player's member record under Default, the faction under 2.</summary>
        EventData FactionDetails() => Sub(SubEventCode.帮派_帮派详情, new Dictionary<byte, object>
        {
            [(byte)ParameterCode.Default] = new Dictionary<byte, object>
            {
                [(byte)FactionMemberCode.FactionId] = FactionId, [(byte)FactionMemberCode.Role] = (byte)FactionRoleType.副帮主,
                [(byte)FactionMemberCode.Contribution] = 50, [(byte)FactionMemberCode.CreatedAt] = new DateTime(2026, 1, 1),
            },
            [2] = new Dictionary<byte, object>
            {
                [(byte)FactionEntityCode.Name] = "天下会", [(byte)FactionEntityCode.Level] = (byte)3, [(byte)FactionEntityCode.Announcement] = "欢迎加入",
                [(byte)FactionEntityCode.JoinedAmount] = (byte)24, [(byte)FactionEntityCode.MaxAmount] = (byte)30,
            },
        });

        [Fact]
        public void FactionMembers_ListMemberMenuAndApplications()
        {
            var member = new Dictionary<byte, object>
            {
                [(byte)ParameterCode.Id] = Other, [(byte)ParameterCode.Nickname] = "秦霜", [2] = (byte)FactionRoleType.精英,
                [12] = (byte)30, [5] = 900, [(byte)ParameterCode.LimitDate] = (short)61,
            };
            var applicant = new Dictionary<byte, object> { [0] = Other, [(byte)FactionCandidateCode.PlayerName] = "聂风", [(byte)FactionCandidateCode.PlayerLevel] = (byte)20 };
            var details = new Reply();
            client.WithEvents(new Dictionary<OperationEventCode, Reply>
            {
                [OperationEventCode.帮派_成员信息列表] = new Reply { Events = {
                    Sub(SubEventCode.帮派_成员信息列表, new Dictionary<byte, object> { [(byte)ParameterCode.Default] = new[] { member } }),
                    Sub(SubEventCode.Alert_帮派成员申请列表, new Dictionary<byte, object>()) } },
                [OperationEventCode.帮派_帮派详情] = details,
                [OperationEventCode.帮派_查看成员] = new Reply { Events = { Sub(SubEventCode.BelongFaction_MemberDetail, Menu(Other, "秦霜", OperationMenuCode.好友_申请)) } },
                [OperationEventCode.BelongFaction_ApplyList] = new Reply { Events = { Sub(SubEventCode.BelongFaction_ApplyList, new Dictionary<byte, object> { [(byte)ParameterCode.List] = new[] { applicant } }) } },
            }, () =>
            {
                client.EnterLevel();
                details.Events.Add(FactionDetails());
                var members = 视图_帮派成员列表.Instance;
                members.View.Show();
                // The wait covers the member list and the details, which arrive by separate
                // events.
                ClientFixture.Until(() => members.TotalAmount == 1 && members.Announcement == "欢迎加入");
                Assert.Equal(FactionRoleType.副帮主, members.MyRole);
                Assert.True(members.NewMemberAlert);
                var row = members.ViewModelList[0];
                Assert.Equal("秦霜", row.MemberName);
                Assert.Equal("2小时", row.LastActiveTime);

                Assert.Equal(Other, Sends(OperationEventCode.帮派_查看成员, row.ClickCommand.Execute).Parameters[1]);
                var detail = 视图_帮派成员详情.Instance;
                ClientFixture.Until(() => detail.View.IsVisible);
                Assert.Equal("秦霜", detail.PlayerName);
                Assert.Equal(Other, Sends(OperationEventCode.好友_申请, detail.ItemList.Single().ClickCommand.Execute).Parameters[1]);

                var applications = 视图_帮派申请列表.Instance;
                applications.View.Show();
                ClientFixture.Until(() => applications.ViewModelList.Count == 1);
                Assert.Equal("聂风", applications.ViewModelList[0].MemberName);
                var sent = Sends(OperationEventCode.Faction_GestBook, applications.ViewModelList[0].AcceptCommand.Execute);
                Assert.Equal(Other, sent.Parameters[1]);
                // True under key 2 accepts the applicant.
                Assert.Equal(true, sent.Parameters[2]);
            });
        }

        [Fact]
        public void FactionAffairs_DetailsAndLog_SettingsSaved_Donation_Leaving()
        {
            var details = new Reply();
            client.WithEvents(new Dictionary<OperationEventCode, Reply> { [OperationEventCode.帮派_帮派详情] = details }, () =>
            {
                client.EnterLevel();
                details.Events.Add(FactionDetails());
                // The log lines are joined with a newline after each, the last one included.
                details.Events.Add(Sub(SubEventCode.帮派_事件记录, new Dictionary<byte, object> { [(byte)ParameterCode.Default] = new[] { "秦霜加入了帮派", "聂风捐献了资金" } }));
                var affairs = 视图_帮派内政.Instance;
                affairs.View.Show();
                ClientFixture.Until(() => affairs.EventLog == "秦霜加入了帮派\n聂风捐献了资金\n");
                Assert.Equal("天下会", affairs.FactionName);
                Assert.Equal(24, affairs.JoinedAmount);
                Assert.Equal(FactionRoleType.副帮主, affairs.MyRole);
                Assert.Equal(FactionId, HeroManager.FactionId);

                var settings = 视图_帮派_帮派设置.Instance;
                视图_帮派_帮派设置.Show();
                ClientFixture.Until(() => settings.FactionName == "天下会");
                Assert.Equal("欢迎加入", settings.Announcement);
                settings.Announcement = "今晚攻城";
                var saved = Sends(OperationEventCode.帮派_修改帮派设定, settings.ClickConfirmCommand.Execute);
                // The save sends the name under key 1 and the announcement under key 2.
                Assert.Equal(new object[] { "天下会", "今晚攻城" }, new[] { saved.Parameters[1], saved.Parameters[2] });

                affairs.捐献资金();
                var donate = 视图_帮派_捐献资金.Instance;
                Assert.True(donate.View.IsVisible);
                donate.Gold = 1200;
                donate.Crystal = 3;
                // 1200 gold and 3 crystal count as a contribution of 62.
                Assert.Equal(62, donate.Contribution);
                var given = Sends(OperationEventCode.帮派_捐献资金, donate.ClickConfirmCommand.Execute);
                Assert.Equal(new object[] { 1200, 3 }, new[] { given.Parameters[1], given.Parameters[2] });

                Sends(OperationEventCode.帮派_脱离帮派, affairs.脱离帮派);
            });
        }
        /// <summary>The button carrying T on the view's prefab.</summary>
        static T Button<T>(Component view) where T : Component => view.GetComponentInChildren<T>();

        /// <summary>
        /// Fully qualified because UnityEngine.UI is not imported in this file.
        /// </summary>
        static void Click(Component button) => button.GetComponent<UnityEngine.UI.Button>().onClick.Invoke();

        [Fact]
        public void QQGroupAndShop_TheServerOpensThemAndAPhoneWithoutTheAppIsToldSo()
        {
            client.WithEvents(new Dictionary<OperationEventCode, Reply>
            {
                [OperationEventCode.发送邮件] = new Reply { Events = {
                    Sub(SubEventCode.打开QQ群, new Dictionary<byte, object> { [1] = "group-key" }) } },
                [OperationEventCode.S_TapTapReview] = new Reply { Events = {
                    Sub(SubEventCode.客户端打开浏览器淘宝, new Dictionary<byte, object> { [1] = "https://shop.example/item" }) } },
            }, () =>
            {
                client.EnterLevel();
                var join = Button<JoinQQGroup>(视图_系统设置.Instance);
                Sends(OperationEventCode.发送邮件, () => Click(join));
                // Without the phone app the open fails and the top message says so.
                ClientFixture.Until(() => TopMessageViewModel.Instance.Message != null && TopMessageViewModel.Instance.Message.StartsWith("未安装手机QQ或者版本不支持"));

                var review = Button<TapReviewButton>(视图_系统设置.Instance);
                // The review button sends the TapTap unionid under key 1.
                Assert.Equal(TaptapManager.Unionid, Sends(OperationEventCode.S_TapTapReview, () => Click(review)).Parameters[1]);
                ClientFixture.Until(() => TopMessageViewModel.Instance.Message == "未安装手机淘宝或者版本不支持");

                // A TapTap page button with no page binds the TapTap account instead.
                var tapPage = Button<TapSceneLoader>(视图_TapTap活动.Instance);
                Sends(OperationEventCode.S_TapTapBind, () => Click(tapPage));
            });
        }

        [Fact]
        public void Share_TheServerOpensTheShareView_ShowsTheReferralCodeAndSavesAScreenshotForWeChat()
        {
            // Once the level is loaded the server reminds of low stamina, which opens the share view.
            var saved = client.Replies.Events[(short)OperationEventCode.CliFinishLoad];
            // The empty sub-event ahead of the usual events is what opens the share view.
            client.Replies.Events[(short)OperationEventCode.CliFinishLoad] = new Reply { Events = saved.Events.Prepend(Sub(SubEventCode.SubEvent3436, new Dictionary<byte, object>())).ToList() };
            try
            {
                client.EnterLevel();
                ClientFixture.Until(() => 视图_分享界面.Instance.View.IsVisible);
            }
            finally { client.Replies.Events[(short)OperationEventCode.CliFinishLoad] = saved; }
            var share = 视图_分享界面.Instance;
            // The referral code is the user id as a string.
            Assert.Equal(GameManager.UserId.ToString(), share.RefCode);
            // The same file the capture tests wait on; it is deleted so its existence proves this
            // share wrote it.
            var file = System.IO.Path.Combine(Application.persistentDataPath, "y110share.jpg");
            System.IO.File.Delete(file);
            share.ShareWxFriendCommand.Execute();
            // Capturing is already set when the command returns and clears once the shot is saved.
            Assert.True(share.Capturing);
            ClientFixture.Until(() => !share.Capturing);
            Assert.True(System.IO.File.Exists(file));
        }

        [Fact]
        public void TapTapActivity_ListsThePostsAndALikeSendsThePostId()
        {
            var post = new Dictionary<byte, object> { [1] = 7, [2] = "晒截图", [3] = "post-7", [4] = 12 };
            client.WithEvents(new Dictionary<OperationEventCode, Reply>
            {
                [OperationEventCode.活动_Tap_List] = new Reply { Events = { Sub(SubEventCode.活动_Tap_List, new Dictionary<byte, object> { [1] = new[] { post } }) } },
            }, () =>
            {
                client.EnterLevel();
                var activity = 视图_TapTap活动.Instance;
                activity.View.Show();
                ClientFixture.Until(() => activity.ItemList.Count == 1);
                Assert.Equal("晒截图", activity.ItemList[0].Title);
                Assert.Equal(12, activity.ItemList[0].LikeAmount);
                var like = Sends(OperationEventCode.活动_Tap_点赞, activity.ItemList[0].ClickCommand.Execute);
                // The like sends the post's number from key 1, together with the TapTap unionid.
                Assert.Equal(7, like.Parameters[1]);
                Assert.Equal(TaptapManager.Unionid, like.Parameters[2]);
            });
        }
    }
}
