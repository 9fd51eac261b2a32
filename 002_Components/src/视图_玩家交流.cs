/*
 * Decides each time the view is shown whether the QQ contact entry is visible. It appears only
 * when the HUD's player level is above 30, so level 30 itself keeps it hidden.
 */
using ExitGames.Client.Photon;
using Hope.Common.Code;
using TapTap.Common;
using TapTap.Moment.Internal;
using UnityEngine;
using Peppermint.DataBinding;
using Components.IPL.Scripts;

public class 视图_玩家交流 : BaseViewModel<视图_玩家交流>
{
    public bool ShowQQ { get => _showQQ; set => this.SetProperty(ref _showQQ, value); }

    protected override void OnStart()
    {
    }

    protected override void OnShowStart()
    {
        if (视图_HUD.Instance.PlayerLevel > 30)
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

    private bool _showQQ;
}
