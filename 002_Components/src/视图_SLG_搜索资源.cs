/*
 * Lets the player pick an SLGResourceType by tab and asks the server to search for that resource
 * type. ClickPageTab sets ResourceType, and 搜索资源 sends it as one byte. Like the coordinate search,
 * the view closes on a true key-3 flag in SLG_城外信息 and turns 视图_攻城战_SLG.EnableDrag off while
 * shown.
 */
using System;
using Peppermint.DataBinding;
using Hope.Common.Code;
using ExitGames.Client.Photon;
using Hope.Common.Meta;
using Hope.Common.Meta.Model;
using MEC;
using UnityEngine.Timeline;
using Hope.Common.Model;

public class 视图_SLG_搜索资源 : BaseViewModel<视图_SLG_搜索资源>
{
    private SLGResourceType _resourceType;
    public SLGResourceType ResourceType
    {
        get { return _resourceType; }
        set { SetProperty(ref _resourceType, value); }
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

    public void 搜索资源()
    {
        NetworkFactory.SendOperationEvent(OperationEventCode.SLG_城外_搜索资源, (byte)ResourceType);
    }


    protected override void OnStart()
    {
        ResourceType = SLGResourceType.Food;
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

    public void ClickPageTab(string tabName)
    {
        // Enum.TryParse is case-sensitive here and also accepts numeric strings such as "2". A
        // null or unmatched name falls back to Food, the same default that OnStart sets.
        if (Enum.TryParse<SLGResourceType>(tabName, out SLGResourceType resourceType))
        {
            ResourceType = resourceType;
        }
        else
        {
            ResourceType = SLGResourceType.Food;
        }
    }
}
