/*
 * Asks the ad server for a slot id, then waits until WaitSecond seconds have passed since
 * LastShowAt. It then sets PangleManager.UnitId and asks the reward-ad script to load. When
 * OnAdLoad fires, the ad is shown unless 停止加载 was called in between. LoadingAd on TTGameManager
 * tracks whether a load is in progress.
 */
using System.Collections;
using System.Collections.Generic;
using Bright;
using ByteDance.Union;
using DG.Tweening;
using Hope.Common.Protocol;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class TTAdManager : MonoBehaviour
{
    public static TTAdManager Instance;

    /// <summary>
    /// Starts ten minutes in the past, so the first request is not delayed when WaitSecond is 600
    /// or less.
    /// </summary>
    public static System.DateTime LastShowAt = System.DateTime.Now.AddMinutes(-10);

    public static bool UserStop = false;
    public int WaitSecond;

    void Awake()
    {
        Instance = this;
    }

    public void 加载广告()
    {
        string adId = "";

        string adResult = "";
        // On success the response body becomes the slot id. On failure the body is shown as a
        // bubble message and nothing is loaded.
        if (CommonTools.SendGet($"{TTTapManager.Instance.AdServer}/api/ask/adid?app_id={TTTapManager.Instance.AppId}&last_slot_id={adId}&device_id={SystemInfo.deviceUniqueIdentifier}&union_id={UnityWebRequest.EscapeURL(PangleManager.PlayerId)}", out adResult, ""))
        {
            Debug.LogFormat("请求成功:" + adResult);
            adId = adResult;
        }
        else
        {
            Debug.LogFormat("请求失败:" + adResult);
            视图_冒泡消息.ShowMessage("{0}", adResult);

            return;
        }

        BaseViewModel<TTGameManager>.Instance.LoadingAd = true;
        BaseViewModel<TTGameManager>.Instance.AdLoadingSecond = 60;
        // Cancels any pending delayed load so repeated calls do not stack.
        StopAllCoroutines();
        Debug.LogFormat("LastShowAt = " + LastShowAt.ToString());
        System.DateTime now = System.DateTime.Now;
        Debug.LogFormat("now = " + now.ToString());
        System.TimeSpan span = now - LastShowAt;
        // For example, with WaitSecond 30 and the last show 12 s ago, the delay is 18 s; at 45 s
        // ago it is −15, clamped to 0.
        float cha = (float)(WaitSecond - span.TotalSeconds);
        Debug.LogFormat("span.TotalSeconds = " + span.TotalSeconds.ToString());
        Debug.LogFormat("cha = " + cha.ToString());
        if (cha < 0) cha = 0;
        Debug.LogFormat("延迟{0}秒加载广告:", cha);
        LoadAd(cha, adId);
    }

    //加载广告
    public void LoadAd(float second, string uid)
    {
        Debug.LogFormat("start to load " + uid);
        StartCoroutine(LoadAdAsync(second, uid));

    }

    private IEnumerator LoadAdAsync(float second, string uid)
    {
        Debug.LogFormat("LoadAdAsync ... " + uid);

        yield return new WaitForSeconds(second);
        // Cleared only after the wait, so a stop requested during the wait still cancels through
        // StopAllCoroutines.
        UserStop = false;
        PangleManager.UnitId = uid;
        Debug.LogFormat("PangleManager.UnitId = ... " + PangleManager.UnitId);

        Singeton<AdFunctionScriptOld>.Instance.LoadExpressRewardAdV();
    }

    //停止加载广告
    public void 停止加载()
    {

        // Also covers a load already handed to the ad script: OnAdLoad checks this flag and skips
        // showing.
        UserStop = true;
        BaseViewModel<TTGameManager>.Instance.LoadingAd = false;
        this.StopAllCoroutines();
    }

    //广告加载成功回调
    public void OnAdLoad()
    {
        if (UserStop)
        {
            return;
        }
        Singeton<AdFunctionScriptOld>.Instance.ShowRewardAd();
        BaseViewModel<TTGameManager>.Instance.LoadingAd = false;
    }
}
