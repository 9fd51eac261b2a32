/*
 * Shows a per-second countdown for one marching formation and offers a 元宝加速 request for it. The
 * SLG_队列加速 sub-event supplies the formation id and the remaining seconds, and it opens the view.
 * OnFormationUpdated can later reset the remaining time from TotalSecond minus PastSecond, but
 * only for the same formation id. A coroutine started in OnStart calls UpdateTimeSpan once a
 * second for the object's whole life, visible or not, and OnDestroy stops it.
 */
using System.Collections.Generic;
using Peppermint.DataBinding;
using Hope.Common.Code;
using ExitGames.Client.Photon;
using Hope.Common.Meta;
using Hope.Common.Meta.Model;
using MEC;
using UnityEngine.Timeline;
using Hope.Common.Model;
using Peppermint.DataBinding.UnityPersistence;
using MongoDB.Bson;
using UnityEngine;
using Hope.Common.Protocol;

public class 视图_SLG_队列加速 : BaseViewModel<视图_SLG_队列加速>
{
    ObjectId formationId;
    private int _remainSecond;
    private CoroutineHandle _coroutineHandle;
    private string _remainTimeSpan;
    public string RemainTimeSpan
    {
        get { return _remainTimeSpan; }
        set { SetProperty(ref _remainTimeSpan, value); }
    }

    void OnEnable()
    {
        NetworkFactory.AddSubEventListener(SubEventCode.SLG_队列加速, OnSLG_队列加速);
    }

    void OnDisable()
    {
        NetworkFactory.RemoveSubEventListener(SubEventCode.SLG_队列加速, OnSLG_队列加速);

    }

    public void OnFormationUpdated(FormationHeaderInfo info)
    {
        if (formationId != info.FormationId)
        {
            //不是当前打开的队列
            return;
        }

        _remainSecond = info.TotalSecond - info.PastSecond;
        UpdateTimeSpan();
    }

    /// <summary>
    /// Decrements before formatting, so the shown value is one second below what was received: a
    /// remaining 100 displays SecondFormat(99). Once the count reaches 0 or below, the text is
    /// emptied.
    /// </summary>
    private void UpdateTimeSpan()
    {
        if (_remainSecond > 0)
        {
            _remainSecond--;
            RemainTimeSpan = GameUtils.SecondFormat(_remainSecond);
        }
        else
        {
            RemainTimeSpan = "";
        }
    }


    void OnSLG_队列加速(EventData response)
    {
        GameUtils.TryReadDic(response.Parameters, 1, out formationId);
        GameUtils.TryReadDic(response.Parameters, 2, out _remainSecond);

        //开始倒计时
        UpdateTimeSpan();

        //开始元宝加速倒计时打开
        View.Show();
    }

    public void 元宝加速()
    {
        // Sends the id last stored by OnSLG_队列加速, so it targets whichever formation this view was
        // most recently opened for.
        NetworkFactory.SendOperationEvent(OperationEventCode.SLG_行军队列_元宝加速, formationId);
    }

    protected override void OnStart()
    {
        StartCoroutine(CountDown());
    }
    
    void OnDestroy()
    {
        StopAllCoroutines();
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

    private System.Collections.IEnumerator CountDown()
    {
        while (true)
        {
            yield return new WaitForSeconds(1);
            UpdateTimeSpan();
        }
    }
}
