/*
 * Holds the bindable state behind the game's leaderboard, guide, comment, update and ad-loading
 * screens, and runs the network calls that fill it. Once TTTapManager reports a login, OnUserReady
 * loads the ranking and the configured texts and opens the guide. An ad finish or ad error is sent
 * to the ad server over HTTP. A score the server returns is written to the leaderboard statistics
 * through TTTapManager, which then reloads the ranking here. MyScore and MyRank are static and are
 * set only while the ranking is built; screenshot sharing reads them. A coroutine started in
 * OnStart counts AdLoadingSecond down once per second.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ByteDance.Union;
using Hope.Common;
using Hope.Common.Protocol;
using LeanCloud;
using LeanCloud.Storage;
using Peppermint.DataBinding;
using TapTap.Achievement;
using UnityEngine;
using UnityEngine.Networking;

// 排行榜
public class TTGameManager : BaseViewModel<TTGameManager>
{
    /// <summary>
    /// Score and 1-based rank of the logged-in user, copied from the matching leaderboard row when
    /// the ranking is loaded; they keep their previous value, 0 at start, when the user is not
    /// among the returned rows.
    /// </summary>
    public static long MyScore;
    public static long MyRank;
    
    #region 排行榜

    /// <summary>
    /// One leaderboard row for binding; each setter goes through SetProperty so the bound view sees
    /// the change.
    /// </summary>
    public class RankItemViewModel : BindableObject
    {
        private bool _isMe;
        private int _rank;
        private long _score;
        private string _username;

        public bool IsMe
        {
            get { return _isMe; }
            set { SetProperty(ref _isMe, value); }
        }

        /// <summary>
        /// 排名
        /// </summary>
        public int Rank
        {
            get { return _rank; }
            set { SetProperty(ref _rank, value); }
        }

        public long Score
        {
            get { return _score; }
            set { SetProperty(ref _score, value); }
        }

        /// <summary>
        /// 名字
        /// </summary>
        public string Username
        {
            get { return _username; }
            set { SetProperty(ref _username, value); }
        }
    }

    #endregion

    #region 视图属性

    private bool _isLogin;

    public bool IsLogin
    {
        get { return _isLogin; }
        set { SetProperty(ref _isLogin, value); }
    }

    /// <summary>
    /// Rows shown in the ranking view; 获取排行榜数据 clears and refills it on each load.
    /// </summary>
    public ObservableList<RankItemViewModel> ItemList { get; set; } = new ObservableList<RankItemViewModel>();

    private bool _capturing;

    public bool Capturing
    {
        get { return _capturing; }
        set { SetProperty(ref _capturing, value, "Capturing"); }
    }
    

    #endregion

    #region 打开界面
    
    /// <summary>
    /// 游戏介绍
    /// </summary>
    private bool _showGuide;
    
    /// <summary>
    /// 是否展示游戏介绍
    /// </summary>
    public bool ShowGuide
    {
        get { return _showGuide; }
        set { SetProperty(ref _showGuide, value); }
    }

    /// <summary>
    /// 打开介绍
    /// </summary>
    public void 打开介绍(bool open)
    {
        ShowGuide = open;
    }

    /// <summary>
    /// 评论
    /// </summary>
    private bool _showComment;

    /// <summary>
    /// 是否展示评论
    /// </summary>
    public bool ShowComment
    {
        get { return _showComment; }
        set { SetProperty(ref _showComment, value); }
    }
    
    public void 打开评论(bool open)
    {
        ShowComment = open;
    }
    
    /// <summary>
    /// 更新
    /// </summary>
    private bool _showUpdate;

    /// <summary>
    /// 是否展示更新
    /// </summary>
    public bool ShowUpdate
    {
        get { return _showUpdate; }
        set { SetProperty(ref _showUpdate, value); }
    }
    
    
    public void 打开更新(bool open)
    {
        ShowUpdate = open;
    }

    /// <summary>
    /// 是否展示广告加载界面
    /// </summary>
    private bool _loadingAd;

    public bool LoadingAd
    {
        get { return _loadingAd; }
        set { SetProperty(ref _loadingAd, value, "LoadingAd"); }
    }

    /// <summary>
    /// Shows or hides the ad-loading view and sets TTAdManager.UserStop to the opposite value, so
    /// closing the view marks the ad as stopped by the user.
    /// </summary>
    public void 打开广告加载页面(bool ok)
    {
        LoadingAd = ok;
        TTAdManager.UserStop = !ok;
    }
    
    /// <summary>
    /// 结束倒计时
    /// </summary>
    private byte _adLoadingSecond;

    /// <summary>
    /// Seconds left on the ad-loading countdown; the CountDown coroutine lowers it by one each
    /// second and stops at 0.
    /// </summary>
    public byte AdLoadingSecond
    {
        get { return _adLoadingSecond; }
        set { SetProperty(ref _adLoadingSecond, value, "AdLoadingSecond"); }
    }
    
    /// <summary>
    /// 评论提示
    /// </summary>
    private string _commentConfirmContent;

    public string CommentConfirmContent
    {
        get { return _commentConfirmContent; }
        set { SetProperty(ref _commentConfirmContent, value, "CommentConfirmContent"); }
    }
    
    /// <summary>
    /// 更新提示
    /// </summary>
    private string _updateConfirmContent;

    public string UpdateConfirmContent
    {
        get { return _updateConfirmContent; }
        set { SetProperty(ref _updateConfirmContent, value, "UpdateConfirmContent"); }
    }

    /// <summary>
    /// 玩法介绍
    /// </summary>
    private string _guideContent;

    public string GuideContent
    {
        get { return _guideContent; }
        set { SetProperty(ref _guideContent, value, "GuideContent"); }
    }

    /// <summary>
    /// 用户登陆后
    /// </summary>
    public void OnUserReady()
    {
        // The three loads are started without awaiting, so the guide opens at once and its text
        // may arrive afterwards.
        获取排行榜数据();
        获取玩法介绍();
        获取评论提示();
        ShowGuide = true;
    }

    #endregion

    #region 广告接口

    /// <summary>
    /// 广告结算
    /// </summary>
    public async Task Test(string rid)
    {
        // Builds an ad-value request from the app id, last slot id, device id, escaped player id
        // and rid, and sends it as a blocking GET. On success the body is parsed as a whole number
        // of points and passed to 更新积分测试; on failure the returned text is shown as a bubble
        // message. Only LCException is caught here.
        LCCloud.IsProduction = true;
        Debug.LogFormat("**********------ test?" + rid);
        try
        {
            string url = TTTapManager.Instance.AdServer + "/api/ask/advalue?app_id="+TTTapManager.Instance.AppId +
                         "&last_slot_id=" + PangleManager.UnitId+"&device_id="+SystemInfo.deviceUniqueIdentifier+"&union_id="+UnityWebRequest.EscapeURL(PangleManager.PlayerId)+"&rid="+rid;
            Debug.LogFormat("-----ask for ad value url="+url);
            string result;
            if (CommonTools.SendGet(url, out result))
            {
                // Example: a body of "1000" becomes 1000, which is written to all four leaderboard
                // statistics and then shown as a gift message.
                long v = Convert.ToInt64(result);
                Debug.LogFormat("**********------ test result?" + v.ToString());
                更新积分测试(v);
            }
            else
            {
                Debug.LogFormat("获取分数出错:" + result);
                视图_冒泡消息.ShowMessage("{0}", result);
            }
        }
        catch (LCException exception)
        {
            Debug.LogFormat("Test Error:" + exception.Message);
        }
    }

    /// <summary>
    /// 广告完成
    /// </summary>
    public void OnVideoComplete(string rid)
    {
        TTAdManager.LastShowAt = DateTime.Now;
        // LastShowAt is stamped first; Test is not awaited, so this returns before the ad-value
        // request finishes.
        Test(rid);
    }

    /// <summary>
    /// 广告错误
    /// </summary>
    /// <param name="code"></param>
    public void OnAdError(int code)
    {
        Debug.LogFormat("OnAdError : " + PangleManager.UnitId);
        // On an ad error the server is asked for another slot id for this device and player. If it
        // answers, loading is retried with that id and a value of 5; otherwise LastShowAt is set,
        // the loading view is closed and a message is shown.
        string url = TTTapManager.Instance.AdServer + "/api/ask/adid?app_id="+TTTapManager.Instance.AppId +
                     "&last_slot_id=" + PangleManager.UnitId+"&device_id="+SystemInfo.deviceUniqueIdentifier+"&union_id="+UnityWebRequest.EscapeURL(PangleManager.PlayerId);
        Debug.LogFormat("-----error url="+url);
        string result;
        if (CommonTools.SendGet(url, out result))
        {
            Debug.LogFormat("继续尝试加载:"+result);
            TTAdManager.Instance.LoadAd(5f,result);
        }
        else
        {
            Debug.LogFormat("终止加载:" + result);
            TTAdManager.LastShowAt = DateTime.Now;
            Instance.LoadingAd = false;
            // Error code 40042 selects the too-frequent message; every other code gets the
            // not-found message.
            if (code == 40042)
            {
                视图_冒泡消息.ShowMessage("请求太频繁,请稍后再试");
            }
            else
            {
                视图_冒泡消息.ShowMessage("未找到广告,请稍后再试");
            }
        }
        
    }

    #endregion
    
    #region 更新数据

    /// <summary>
    /// 排行榜数据
    /// </summary>
    public async Task 获取排行榜数据()
    {
        // ItemList is cleared only after the await, so the old rows stay visible until new data
        // arrives; nickname and username are requested so each row can show a name and be matched
        // to the current user.
        var result = await LCLeaderboard.CreateWithoutData("world", "_User")
            .GetResults(TTTapManager.User, -1, 0, 10, new List<string>{"nickname","username"}, null, null);
        ItemList.Clear();
        try
        {
            // Rows are added highest rank number first, and the 0-based rank from the service is
            // shown 1-based, e.g. service rank 0 becomes Rank 1.
            foreach (var r in result.OrderByDescending(p => p.Rank))
            {
                var username = (string)r.User["nickname"];
                var rankVM = new TTGameManager.RankItemViewModel();
                rankVM.Score = (long)r.Value;
                rankVM.Username = username;
                rankVM.Rank = r.Rank + 1;
                if (string.IsNullOrEmpty(rankVM.Username))
                {
                    rankVM.Username = "匿名玩家";
                }
                // The current user's row is flagged and its values copied into MyScore and MyRank,
                // which the share text later reads.
                if (r.User.Username == TTTapManager.User.Username)
                {
                    rankVM.IsMe = true;
                    MyScore = rankVM.Score;
                    MyRank = rankVM.Rank;
                    // Achievements unlock cumulatively against the world statistic: a score of
                    // 12000 passes the 100, 1000 and 10000 thresholds and reaches ach001 to
                    // ach003.
                    if (r.StatisticName == "world")
                    {
                        if (MyScore >= 100)
                        {
                            TapAchievement.Reach("ach001");
                        }
                        if (MyScore >= 1000)
                        {
                            TapAchievement.Reach("ach002");
                        }
                        if (MyScore >= 10000)
                        {
                            TapAchievement.Reach("ach003");
                        }
                        if (MyScore >= 50000)
                        {
                            TapAchievement.Reach("ach004");

                        }
                        if (MyScore >= 200000)
                        {
                            TapAchievement.Reach("ach005");
                        }
                    }
                }
                ItemList.Add(rankVM);
            }

            // Iterates over a copy so rows can be removed while looping. Rows more than 5 ranks
            // below the user's are dropped: with MyRank 3, Rank 8 stays (8-3=5) and Rank 9 goes
            // (6); rows above the user are kept.
            foreach (var vm in ItemList.ToArray())
            {
                if (vm.Rank - MyRank  > 5)
                {
                    ItemList.Remove(vm);
                }
            }
        }
        catch (Exception exception)
        {
            Debug.LogFormat("------- error = " + exception.Message);
        }
        
    }
    

    /// <summary>
    /// 获取玩法介绍
    /// </summary>
    public async Task 获取玩法介绍()
    {
        // Reads the guide text from the app_config record whose key is guide_content; when no
        // record comes back the current text is left unchanged.
        LCQuery<LCObject> query = new LCQuery<LCObject>("app_config");
        query.WhereEqualTo("key", "guide_content");
        LCObject v = await query.First();
        if (v != null && v != null)
        {
            GuideContent = v["value"].ToString();
        }
    }
    /// <summary>
    /// 评论提示
    /// </summary>
    public async Task 获取评论提示()
    {
        // Same lookup as the guide text, using the comment_content key.
        LCQuery<LCObject> query = new LCQuery<LCObject>("app_config");
        query.WhereEqualTo("key", "comment_content");
        LCObject v = await query.First();
        if (v != null && v != null)
        {
            CommentConfirmContent = v["value"].ToString();
        }
    }
    
    /// <summary>
    /// 更新提示
    /// </summary>
    public async Task 获取更新提示()
    {
        // Same lookup with the update_content key; CheckUserStatus awaits this before showing the
        // update view.
        LCQuery<LCObject> query = new LCQuery<LCObject>("app_config");
        query.WhereEqualTo("key", "update_content");
        LCObject v = await query.First();
        if (v != null && v != null)
        {
            UpdateConfirmContent = v["value"].ToString();
        }
    }

    public void 更新积分测试(long v)
    {
        // Not awaited; the statistics write, ranking reload and gift message run on their own.
        TTTapManager.Instance.StartUpdateStatisticsAsync(v);
    }
    
    public void 测试提示()
    {
        Components.CommonUi.Scripts.视图_礼物提示框.Instance.Show("价值不错", "积分+1000");
    }
    
    #endregion


    protected override void OnStart()
    {
        // The countdown loop runs for the lifetime of this component.
        StartCoroutine(CountDown());
    }

    IEnumerator CountDown()
    {
        while (true)
        {
            yield return new WaitForSeconds(1);
            // The check keeps the byte from wrapping from 0 to 255.
            if (AdLoadingSecond > 0)
            {
                AdLoadingSecond -= 1;
            }
        }
    }
    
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
