using UnityEngine;
using UnityEngine.UI;
using ByteDance.Union;
using Hope.Common.Code;
using ExitGames.Client.Photon;

/// <summary>
/// 穿山甲总管理
/// </summary>
public sealed class PangleManager : MonoBehaviour
{
    public static PangleManager Instance;
    public static string UnitId;
    public static string PlayerId;

    private void Awake()
    {
        Instance = this;
    }

    // Start is called before the first frame update
    void Start()
    {

    }

    /// <summary>
    /// Listeners follow the enabled state; OnDisable removes these same handlers, so none fire
    /// while disabled.
    /// </summary>
    private void OnEnable()
    {
        NetworkFactory.AddSubEventListener(SubEventCode.福利_加载聚合广告, On福利_加载聚合广告);
        NetworkFactory.AddSubEventListener(SubEventCode.福利_展示聚合广告, On福利_展示聚合广告);
    }
    private void OnDisable()
    {
        NetworkFactory.RemoveSubEventListener(SubEventCode.福利_加载聚合广告, On福利_加载聚合广告);
        NetworkFactory.RemoveSubEventListener(SubEventCode.福利_展示聚合广告, On福利_展示聚合广告);
    }
    private void On福利_展示聚合广告(EventData response)
    {
        AdFunctionScriptOld.Instance.ShowRewardAd();
    }
    private void On福利_加载聚合广告(EventData response)
    {
        // The ad unit id comes from response parameter key 1.
        GameUtils.TryReadDic(response.Parameters, 1, out string str穿山甲广告);
        UnitId = str穿山甲广告;
        Debug.LogFormat("On福利_加载聚合广告 " + UnitId);

        // Both statics are set before the load is requested.
        PlayerId = HeroManager.PlayerId.ToString();
        AdFunctionScriptOld.Instance.LoadExpressRewardAdH();
    }


    /// <summary>
    /// 看广告     
    /// </summary>
    public void 看广告()
    {
        // This only sends the request; the ad is shown in On福利_展示聚合广告 when that event arrives.
        NetworkFactory.SendOperationEvent(OperationEventCode.福利_看广告);
    }

  
}
