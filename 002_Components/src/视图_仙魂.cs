/*
 * Shows a level, experience and description panel. Listeners added in OnEnable copy the 炼仙将_基础信息
 * reply into bindable properties, and each show sends that same code as a request. 重置仙将 and 增加经验值
 * send their operations with no parameters and handle no reply themselves.
 */
using ExitGames.Client.Photon;
using Hope.Common.Code;
using Peppermint.DataBinding;

public class 视图_仙魂 : BaseViewModel<视图_仙魂>
{
    private void OnEnable()
    {
        // Paired with the removal in OnDisable, so the reply is handled only while the component
        // is enabled.
        NetworkFactory.AddSubEventListener(SubEventCode.炼仙将_基础信息, On仙魂_基础信息);
    }

    private void OnDisable()
    {
        NetworkFactory.RemoveSubEventListener(SubEventCode.炼仙将_基础信息, On仙魂_基础信息);
    }

    private int _level;

    private int _huangJinAmount;
    private long _exp;

    private long _expMax;

    private float _expBar;

    private string _desc;

    private void On仙魂_基础信息( EventData response)
    {
        UnityEngine.Debug.LogFormat("On仙魂_基础信息 收到了");
        // Reply keys: 1 is the level, 2 the experience, 3 the experience cap, 4 the description
        // text and 5 HuangJinAmount.
        GameUtils.TryReadDic(response.Parameters, 1, out int lvl);
        GameUtils.TryReadDic(response.Parameters, 2, out long exp);
        GameUtils.TryReadDic(response.Parameters, 3, out long expMax);
        GameUtils.TryReadDic(response.Parameters, 4, out string desc);
        GameUtils.TryReadDic(response.Parameters, 5, out int huangJinAmount);

        Level = lvl;
        Exp = exp;
        ExpMax = expMax;

        // Exp is cast to float before dividing, so 30 of 120 gives 0.25 rather than the integer 0.
        // An ExpMax of 0 gives infinity, or NaN when Exp is also 0, because float division does
        // not throw.
        ExpBar = (float)Exp / ExpMax;

        Desc = desc;
        HuangJinAmount = huangJinAmount;
    }

    public int Level
    {
        get { return _level; }
        set { SetProperty(ref _level, value, "Level"); }
    }

    public int HuangJinAmount
    {
        get { return _huangJinAmount; }
        set { SetProperty(ref _huangJinAmount, value, "HuangJinAmount"); }
    }

    public long Exp
    {
        get { return _exp; }
        set { SetProperty(ref _exp, value, "Exp"); }
    }

    public long ExpMax
    {
        get { return _expMax; }
        set { SetProperty(ref _expMax, value, "ExpMax"); }
    }

    public float ExpBar
    {
        get { return _expBar; }
        set { SetProperty(ref _expBar, value, "ExpBar"); }
    }

    public string Desc
    {
        get { return _desc; }
        set { SetProperty(ref _desc, value, "Desc"); }
    }

    public void 重置仙将()
    {
        NetworkFactory.SendOperationEvent(OperationEventCode.仙魂_重置);
    }

    public void 增加经验值()
    {
        NetworkFactory.SendOperationEvent(OperationEventCode.仙魂_增加经验);
    }

    protected override void OnStart()
    {
    }


    protected override void OnShowStart()
    {
        NetworkFactory.SendOperationEvent(OperationEventCode.炼仙将_基础信息);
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
