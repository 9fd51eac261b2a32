/*
 * Lets the player enter a target X/Y pair and asks the server to search that map coordinate. The
 * two bound properties feed 搜索坐标, which packs them into a LandVector. The view listens for the
 * SLG_城外信息 sub-event only while enabled, and it closes itself when that event carries a true flag
 * at key 3. Showing the view clears the shared 视图_攻城战_SLG.EnableDrag flag, and hiding sets it
 * again.
 */
using Peppermint.DataBinding;
using Hope.Common.Code;
using ExitGames.Client.Photon;
using Hope.Common.Model;
using Hope.Common.Meta;
using Hope.Common.Meta.Model;
using MongoDB.Bson;
using UnityEngine.Profiling;
using TapTap.Bootstrap;
using TapTap.Login;
using Hope.Common.Protocol;
using UnityEngine;

public class 视图_SLG_搜索坐标 : BaseViewModel<视图_SLG_搜索坐标>
{
    private int _targetX;
    private int _targetY;
    public int TargetX
    {
        get { return _targetX; }
        set { SetProperty(ref _targetX, value); }
    }

    public int TargetY
    {
        get { return _targetY; }
        set { SetProperty(ref _targetY, value); }
    }

    void OnEnable()
    {
        NetworkFactory.AddSubEventListener(SubEventCode.SLG_城外信息, OnSLG_城外信息);
    }

    void OnDisable()
    {
        NetworkFactory.RemoveSubEventListener(SubEventCode.SLG_城外信息, OnSLG_城外信息);

    }

    void OnSLG_城外信息(EventData response)
    {
        GameUtils.TryReadDic(response.Parameters, 3, out bool anInterval);
        if (anInterval)
        {
            View.Hide();
        }
    }


    public void 搜索坐标()
    {
        // The (short) casts keep only the low 16 bits, so values outside -32768..32767 wrap
        // instead of failing.
        LandVector curVector = new LandVector((short)TargetX, (short)TargetY);
        NetworkFactory.SendOperationEvent(OperationEventCode.SLG_城外_搜索坐标, curVector);
    }

    protected override void OnStart()
    {
        TargetX = 100;
        TargetY = 50;
    }

    protected override void OnShowStart()
    {
        视图_攻城战_SLG.EnableDrag = false;
    }

    protected override void OnShowFinished()
    {

    }

    protected override void OnHideStart()
    {
        视图_攻城战_SLG.EnableDrag = true;
    }

    protected override void OnHideFinished()
    {

    }
}
