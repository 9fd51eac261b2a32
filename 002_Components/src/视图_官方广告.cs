/*
 * Runs the official ad popup. A server push opens it with a ten-second countdown, and when the
 * countdown ends the claim state replaces the timer. Claiming stops the countdown, hides the view
 * and sends two operations in order. 开始下载 shows a bubble message and starts the download through
 * the client-update view's 下载安卓版.
 */
using DG.Tweening;
using MongoDB.Bson;
using ExitGames.Client.Photon;
using System.Collections;
using Hope.Common.Code;
using UnityEngine;

public class 视图_官方广告 : BaseViewModel<视图_官方广告>
{
    private void OnEnable()
    {
        NetworkFactory.AddSubEventListener(SubEventCode.福利_弹出官方广告, 弹出官方广告);
    }

    private void OnDisable()
    {
        NetworkFactory.RemoveSubEventListener(SubEventCode.福利_弹出官方广告, 弹出官方广告);
    }

    private bool _showSecond;
    public bool ShowSecond
    {
        get { return _showSecond; }
        set { SetProperty(ref _showSecond, value); }
    }

    private bool _showReceive;
    public bool ShowReceive
    {
        get { return _showReceive; }
        set { SetProperty(ref _showReceive, value); }
    }

    private byte _second;
    public byte Second
    {
        get { return _second; }
        set { SetProperty(ref _second, value); }
    }

    /// <summary>
    /// The server's 福利_弹出官方广告 opens the ad with its countdown.
    /// </summary>
    private void 弹出官方广告(EventData response)
    {
        Debug.LogFormat("福利_弹出官方广告");
        ShowReceive = false;
        // CountDown lowers this once per second from 10.
        Second = 10;
        ShowSecond = true;
        View.Show();
        // CountDown runs on this component, so StopAllCoroutines in 领取奖励 ends it.
        StartCoroutine(CountDown());
    }

    public void 领取奖励()
    {
        Debug.LogFormat("领取奖励 福利_弹出官方广告");
        ShowReceive = false;
        // Stops a countdown that is still running, so OnAdComplete cannot switch the hidden view
        // into the claim state.
        StopAllCoroutines();
        View.Hide();
        // Two separate operations, sent one after the other with no parameters.
        NetworkFactory.SendOperationEvent(OperationEventCode.弹出官方广告);
        NetworkFactory.SendOperationEvent(OperationEventCode.福利_领取奖励);
    }

    public void 开始下载()
    {
        视图_冒泡消息.ShowMessage("下载中,请保持游戏前台运行");
        BaseViewModel<视图_客户端更新>.Instance.下载安卓版();
    }
    void OnAdComplete()
    {
        ShowReceive = true;
        ShowSecond = false;
    }
    IEnumerator CountDown()
    {
        // Starting at 10, ten one-second waits bring Second to 0 before OnAdComplete runs. The
        // check comes before the decrement, so the byte never wraps below 0.
        while (Second > 0)
        {
            yield return new WaitForSeconds(1);
            Second--;
        }
        OnAdComplete();
    }

    protected override void OnStart()
    {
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
