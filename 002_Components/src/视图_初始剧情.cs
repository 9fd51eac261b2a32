/*
 * Runs a two-step intro sequence driven by screen taps. Each showing starts at Step1. The first
 * tap switches to Step2, and the next sends Op3457 and loads the default node of the 其他 graph.
 */
using ExitGames.Client.Photon;
using Hope.Common.Code;
using Hope.Common.Model;
using Peppermint.DataBinding;
using UnityEngine;

public class 视图_初始剧情 : BaseViewModel<视图_初始剧情>
{
    private bool _step1;

    private bool _step2;

    private void On显示初始剧情(EventData response)
    {
    }

    public bool Step1
    {
        get { return _step1;} 
        set { SetProperty(ref _step1, value); }
    }
    
    public bool Step2
    {
        get { return _step2;} 
        set { SetProperty(ref _step2, value); }
    }

    /// <summary>
    /// With both flags false a tap does nothing. The second branch leaves Step2 set, so every
    /// further tap sends Op3457 again.
    /// </summary>
    public void 点击屏幕()
    {
        if (Step1)
        {
            Step1 = false;
            Step2 = true;
        }
        else if (Step2)
        {
            NetworkFactory.SendOperationEvent(OperationEventCode.Op3457);
            GraphNodeLoader.LoadNode("其他", "default");
        }
    }

    protected override void OnStart()
    {
        
    }

    protected override void OnShowStart()
    {
        Step1 = true;
        Step2 = false;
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
