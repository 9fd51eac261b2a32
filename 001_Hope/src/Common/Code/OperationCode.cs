namespace Hope.Common.Code
{
    /// <summary>
    /// 操作代码
    /// </summary>
    public enum OperationCode : byte
    {
        //10以内操作留作MMOItem操作用
        Nil = 0,
        /// <summary>
        /// Codes up to 10 are kept for MMO item operations.
        /// </summary>
        OperationEvent= 1,      
        Auth=2,                 //发送用户名和密码
        /// <summary>
        /// Sends the character type, 0 for 逍遥 and 1 for 魔君.
        /// </summary>
        EnterGame=3,            //发送角色类型：0：逍遥 1：魔君
        Logout=4,               //离开游戏
        MouseClickMap=5,        //鼠标点击
        PathFindingOperation=6,
        TriggerTeleport=7,
        ClickedMapFromWorldMap=8, //从世界地图点击某个地点进行传送
        StartWork=9,          //前台开始调用工作
        EndWork=10,              //工作结束     

        PlayerCreate=11,         //创建角色
        PlayerDelete=12,          //删除角色

        PlayerSavePoint=13,  //保存角色属性点数
        PlayerImproveSkill=14,   //角色提升技能

        WorkerEndOperation=15,    //服务器、髻发给工作人的事件
        PropList=16,              //请求道具列表
        PropDetail=17,              //请求道具详情

        /// <summary>
        /// 进行道具操作，比如使用
        /// </summary>
        PropAction=18,             //道具操作:装备、使用
        GetPropListByCategory=19,   //获取道具列表

        ShopListItem=20,           //获取商店物品列表
        ShopBuy=21,            //购买物件
        StoryPlayFinishedOperation=22,//剧情播放完成
        AnimalList=23,        //伙伴列表
        AnimalDetail=24,      //伙伴详情
        AnimalAddExp=25,         //给伙伴加经验
        AnimalSetActive=26,      //设置伙伴为出战
        AnimalDelete=27,         //删除伙伴
        AnimalSavePoint=28,      //伙伴属性点
        AnimalRename=29,      //伙伴改名
        AnimalTestAdd=30,          //伙伴测试增加
        AnimalPropList=31,          //伙伴背包物品列表

        /// <summary>
        /// 宠物使用道具（仅使用经验丹）
        /// </summary>
        AnimalPropUse=32,             //伙伴使用经验丹
        AnimalChangeStunt=33,
        AnimalLevelUpStunt=34,
        AnimalLearnSkill = 35,
        AnimalDropSkill = 36,
        AnimalSaveGains=37,     //保存增益
        AnimalResetGainPoint=38, //重置属性

        CreateBattle=39, //创建战斗
        DeleteBattle=40,//删除战斗
        SetBattleAction=41,//设置战斗动作
        AskBattleInput=42,//询问战斗动作
        SetBattleVideoDone=43,
        GetBattleUnits=44,//获取战斗单位列表
        GetBattleVideo=45,//获取战斗录像

        BattleClientReady=46,//战斗客户端表演Ready

        LoadBattleSkill = 47,//获取战斗相关技能
        LoadBattleProps = 48,//获取战斗相关道具
        LoadBattleAnimals = 49,//获取战斗相关宠物

        ActivityList=50,//获取日周常没有完成的活动列表
        ActivityDetail=51,//活动详情，可以包括一些额外限制信息
        ActivityInvoke=52,//执行任务

        SetDestination=53,//服务器端一般不处理，通知客户端的（实体？）
        MapUpdatePosition=54,//更新位置
        MapDebug=55,//用于调试

        GetPlayerMenu=56,//获取常用菜单（暂未使用）
        PlayerMenuItemOperation=57,//菜单操作项
        ConfirmOperation=58,//确认界面操作

        任务栏_立即完成=59,//任务栏：立即完成任务

        /// <summary>
        /// Codes 60 to 88 are unused. World and interest-area operations start at 89.
        /// </summary>
        ChangeWorld=89,
        CreateWorld=90,
        EnterMap=91,
        ExitWorld=92,
        Move=93,
        RaiseGenericEvent=94,
        SetProperties=95,
        SpawnItem=96,
        DestroyItem=97,
        SubscribeItem=98,   //通过点击模型订阅该模型
        UnsubscribeItem=99,
        SetViewDistance=100,
        AttachInterestArea=101,
        DetachInterestArea=102,
        AddInterestArea=103,
        RemoveInterestArea=104,
        GetProperties=105,
        MoveInterestArea=106,
        RadarSubscribe=107,
        UnsubscribeCounter=108,
        SubscribeCounter=109,
        /// <summary>
        /// 110 to 115, 117 and 126 to 187 are unused codes.
        /// </summary>
        ReachedTarget=116,
        DebugTest=118,
        ConnectFight=119,
        SetInstruction=120,
        SetPlayComplete=121,
        DisconnectFight=122,
        UpdatePosition=123,
        MapUnitEvent=124,
        NetworkOperation=125,

        

        /// <summary>
        /// The work-man and enter-world operations sit at the top of the byte range.
        /// </summary>
        WorkManOperation=188,
        EnterWorld=189,

        /// <summary>
        /// Other names the client sends or listens under. Each is set to the member it stands for,
        /// so both names share one code.
        /// </summary>
        Event=OperationEvent,
        SelectServer=EnterGame,            //重新选服后的进入游戏回复
        CreatePlayer=PlayerCreate,
        CommitPlayerAttribute=PlayerSavePoint,
        Team_SceneProcess=TriggerTeleport,
        PackageAction=PropAction,
        Prop=PropAction,
        购买=ShopBuy,
        购买店铺道具=ShopBuy,
        购买道具=ShopBuy,
        获取武将详情=AnimalDetail,
        设置武将参战=AnimalSetActive,
        Code_30_TestTriggerDay=AnimalTestAdd,
        EndBattle=DeleteBattle,
        播放录像完成=SetBattleVideoDone,
        开始播放战斗录像=BattleClientReady,
        读取战斗技能条件=LoadBattleSkill,
        日常活动_获取所有活动=ActivityList,
        日常活动_执行日常活动=ActivityInvoke,
        MoveToRandom=SetDestination,
        周期性通告位移=MapUpdatePosition,
        确认框=ConfirmOperation,
        记录用户选择=ConfirmOperation,
        移动请求=Move
    }
}
