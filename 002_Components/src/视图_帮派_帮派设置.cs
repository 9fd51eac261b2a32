/*
 * Form for editing a faction's name and announcement. On each show it clears the name and requests
 * the faction details. The reply, handled by 帮派_帮派详情 while the component is enabled, fills
 * FactionName and Announcement. Confirm sends both values with 帮派_修改帮派设定 and hides the form;
 * cancel only hides it.
 */
using Hope.Common.Code;
using Hope.Common.Model;
using Hope.Common.Protocol;
using Peppermint.DataBinding;
using UnityEngine;

public class 视图_帮派_帮派设置 : BaseViewModel<视图_帮派_帮派设置>
{
    private string _factionName;

    [Bindable]
    public string FactionName
    {
        get { return _factionName; }
        set
        {
            SetProperty(ref _factionName, value);
        }
    }

    private string _announcement;

    [Bindable]
    public string Announcement
    {
        get { return _announcement; }
        set
        {
            SetProperty(ref _announcement, value);
        }
    }


    private ICommand _clickCancelCommand;

    [Bindable]
    public ICommand ClickCancelCommand
    {
        get { return _clickCancelCommand; }
        set
        {
            SetProperty(ref _clickCancelCommand, value);
        }
    }

    private ICommand _clickConfirmCommand;

    [Bindable]
    public ICommand ClickConfirmCommand
    {
        get { return _clickConfirmCommand; }
        set
        {
            SetProperty(ref _clickConfirmCommand, value);
        }
    }




    /// <summary>
    /// The listener is registered only while enabled, so a details reply that arrives while the
    /// component is disabled is not handled.
    /// </summary>
    private void OnEnable()
    {
        NetworkFactory.AddSubEventListener(SubEventCode.帮派_帮派详情, 帮派_帮派详情);
    }
    private void OnDisable()
    {
        NetworkFactory.RemoveSubEventListener(SubEventCode.帮派_帮派详情, 帮派_帮派详情);
    }

    /// <summary>
    /// Reads the member and faction dictionaries from the event parameters and deserializes them.
    /// Only the faction's name and announcement are copied into the bound fields.
    /// </summary>
    private void 帮派_帮派详情(ExitGames.Client.Photon.EventData response)
    {
        Debug.LogFormat("收到了帮派详情");

        GameUtils.TryReadDic<System.Collections.Generic.Dictionary<byte, object>>(response.Parameters, (byte)ParameterCode.成员信息, out System.Collections.Generic.Dictionary<byte, object> aDic);

        GameUtils.TryReadDic<System.Collections.Generic.Dictionary<byte, object>>(response.Parameters, (byte)ParameterCode.帮派信息, out System.Collections.Generic.Dictionary<byte, object> bDic);

        var member_entity = new FactionMemberEntity();
        NetworkDataContract<FactionMemberEntity>.Deserialize(aDic, member_entity);
        var faction_entity = new FactionEntity();

        NetworkDataContract<FactionEntity>.Deserialize(bDic, faction_entity);

        FactionName = faction_entity.Name;
        Announcement = faction_entity.Announcement;

    }

    protected override void OnStart()
    {
        ClickConfirmCommand = new DelegateCommand(OnClickConfirmCommand);
        ClickCancelCommand = new DelegateCommand(OnClickCancelCommand);
    }

    private void OnClickCancelCommand()
    {
        View.Hide();
    }

    private void OnClickConfirmCommand()
    {
        NetworkFactory.SendOperationEvent(OperationEventCode.帮派_修改帮派设定, FactionName, Announcement);
        View.Hide();
    }

    protected override void OnShowStart()
    {
        // The request goes out before the fields are touched. Announcement is not reset here, so
        // it keeps its previous value until the reply arrives.
        NetworkFactory.SendOperationEvent(OperationEventCode.帮派_帮派详情);
        FactionName = "";
    }

    protected override void OnShowFinished()
    {

    }

    protected override void OnHideStart()
    {
       
    }
    protected override void OnHideFinished() { }

    public static void Show() {


        Instance.View.Show();
    }
}
