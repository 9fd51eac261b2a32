namespace Hope.Common.Code
{
    /// <summary>
    /// 事件代码
    /// </summary>
    public enum EventCode : byte
    {
        /// <summary>
        /// Event codes. From ItemMoved to TeamSubscribed the values are implicit, 13 to 19, which
        /// leads into the explicit 20. Adding a member in that run would collide with
        /// ItemProperties. All the later explicit values must stay unique within the byte range.
        /// </summary>
        SubEvent = 0,//子事件
        LoadLevelEvent=1,//载入关卡代码
        GameInitializationEvent=2,
        InventorySlotUpdate=3,//更新道具槽
        ShowSingleEquipmentEvent=4,

        /// <summary>
        /// 显示道具操作功能菜单
        /// </summary>
        ShowPropActionListEvent=5,//显示设备的操作菜单
        DbEvent=6,
        ModelListEvent=7,
        ModelSingleEvent=8,
        ModelRemoveEvent=9,
        FightChanelEvent=10,
        WorkerStartEvent=11,//工作人启动完成
        ItemDestroyed = 12,
        ItemMoved,
        ItemPropertiesSet,
        WorldExited,
        ItemSubscribed,
        ItemUnsubscribed,
        ItemPositionChanged,
        TeamSubscribed,//订阅团体频道

        ItemProperties=20,//游戏可视化相关实体变化
        RadarUpdate=21,//小地图信息变化
        CounterData=22,//计数信息变化
        ItemGeneric=23,//通用事件变化
        OnBattleStarted=24,
        BattleInfo=25,
        BattleUnitInfo=26,
        BattleVideoInfo=27,
        UpdateProp=28,//更新道具状态
        SetTargetMap=29,//更新目标地图代码
        SetDestination=30,//更新目的地代码
        TeleportToTargetPosition=31,

        OpenDialog = 32,//打开对话窗口
        OpenStoryDialog = 33,//打开剧情对话窗口
        OpenMessagePop=34,//打开弹出窗口
        OpenUiNode=35,//打开界面节点
        OpenNpcMenu=36,//打开NPC菜单按钮
        OpenPlayerMenuEvent=37,//打开玩家菜单按钮
        OpenConfirmPanelEvent=38,//打开确认菜单
        TeamUpdatedEvent=39,//更新组队
        MoveTo=40,
        SelectProp=41,//选择道具
        OpenMainMessage=42,//打开主信息面板

        GameStateChanged=43,
        FightUnitsRefreshed=44,//战斗单位列表已更新

        GameEvent=45,//前端事件
        MmoItemEvent=46,//MMO游戏世界（MMO物体）事件
        NetworkEvent=47,//网络事件
        ForcePlayerReady=48,
        OpenScene=49,//打开场景

        CurrencyUpdated=50,
        SendFriendMessage=51,//发送好友消息
        ReceiveChannelChatMessageEvent=52,//接收频道聊天事件

        ReliableEvent=53,
        UnreliableEvent=54,
        OpenAlertPanelEvent=55,

        /// <summary>
        /// Other names the client listens under. Each is set to the member it stands for, so both
        /// names share one code.
        /// </summary>
        战斗=FightChanelEvent,
        Event34=OpenMessagePop,
        打开NPC菜单=OpenNpcMenu,
        英雄操作=SetDestination,
        Self_OpenConfirmPanel=OpenConfirmPanelEvent,
        充值消息=CurrencyUpdated,
        Self_OpenAlertPanel=OpenAlertPanelEvent
    }
}
