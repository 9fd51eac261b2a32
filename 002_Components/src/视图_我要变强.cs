/*
 * Sets ShowQQ on each show from the HUD view's PlayerLevel: level 30 or higher gives true, so 29
 * gives false and 30 gives true.
 */
using Hope.Common.Code;
using Peppermint.DataBinding;
using UnityEngine;
using UnityEngine.UI;

public class 视图_我要变强 : BaseViewModel<视图_我要变强>
{
    private bool _showQQ;

    public bool ShowQQ
    {
        get { return _showQQ; }
        set { SetProperty(ref _showQQ, value); }
    }

    protected override void OnStart()
    {
    }

    protected override void OnShowStart()
    {
        if (视图_HUD.Instance.PlayerLevel >= 30)
        {
            ShowQQ = true;
        }
        else
        {
            ShowQQ = false;
        }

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
