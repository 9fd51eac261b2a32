/*
 * Backs a data-bound panel that shows the player's current level and lets them browse other
 * levels. It also sends donate, receive and return requests to the server. Showing the panel sends
 * VIP_CURRENT_INFO. Its reply fills the progress values, records the player's own level and then
 * requests VIP_ANY_INFO for that level, whose reply fills the detail text and ActiveLevel. The
 * previous and next commands move levelIndex and request the same detail reply, so all displayed
 * data arrives through the listeners registered in OnEnable. Action commands only send operation
 * codes, so the panel's values change only when one of the listened replies arrives.
 */
using ExitGames.Client.Photon;
using Hope.Common;
using Hope.Common.Code;
using Peppermint.DataBinding;
using UnityEngine;

public class 视图_官职系统: BaseViewModel<视图_官职系统>
{
    /// <summary>
    /// The player's own level, set from key 1 of the current-info reply and compared with each
    /// detail reply to decide ActiveLevel.
    /// </summary>
    byte myLevel;
    /// <summary>
    /// Upper bound for browsing; it starts at 12 and is replaced by whatever key 8 of each
    /// current-info reply yields through the out argument.
    /// </summary>
    byte levelMax = 12;
    byte levelMin = 1;
    /// <summary>
    /// Level whose details are shown. The previous and next commands keep it within
    /// levelMin..levelMax, and it is reset to myLevel on each current-info reply.
    /// </summary>
    byte levelIndex;

    string _vipName;
    string _vipNeed;
    string _vipDesc;
    string _activeVipName;
    int _sliverAmount;
    int _crystalAmount;
    string _nextNeed;
    bool _activeLevel;
    ICommand _lastCommand;
    ICommand _nextCommand;
    ICommand _receiveSliverCommand;
    ICommand _receiveCrystalCommand;
    ICommand _donateCommand;
    ICommand _donate1WCommand;
    ICommand _donate100Command;
    ICommand _donate1000Command;
    ICommand _returnCommand;
    int _sliverDayAmount;
    int _crystalDayAmount;
    int _payAmount;
    int _payMaxAmount;
    float _payBar;
    int _donateAmount;
    int _donateMaxAmount;
    float _donateBar;
    int _dayPower;
    int _dayBd;

    //Binding
    public string VipName { get => _vipName; set => SetProperty(ref _vipName, value); }
    public string VipNeed { get => _vipNeed; set => SetProperty(ref _vipNeed, value); }
    public string VipDesc { get => _vipDesc; set => SetProperty(ref _vipDesc, value); }
    public string ActiveVipName { get => _activeVipName; set => SetProperty(ref _activeVipName, value); }
    public int SliverAmount { get => _sliverAmount; set => SetProperty(ref _sliverAmount, value); }
    public int CrystalAmount { get => _crystalAmount; set => SetProperty(ref _crystalAmount, value); }
    public string NextNeed { get => _nextNeed; set => SetProperty(ref _nextNeed, value); }
    public bool ActiveLevel { get => _activeLevel; set => SetProperty(ref _activeLevel, value); }

    public ICommand LastCommand { get => _lastCommand; set => SetProperty(ref _lastCommand, value); }
    public ICommand NextCommand { get => _nextCommand; set => SetProperty(ref _nextCommand, value); }
    public ICommand ReceiveSliverCommand { get => _receiveSliverCommand; set => SetProperty(ref _receiveSliverCommand, value); }
    public ICommand ReceiveCrystalCommand { get => _receiveCrystalCommand; set => SetProperty(ref _receiveCrystalCommand, value); }
    public ICommand DonateCommand { get => _donateCommand; set => SetProperty(ref _donateCommand, value); }
    public ICommand Donate1WCommand { get => _donate1WCommand; set => SetProperty(ref _donate1WCommand, value); }
    public ICommand Donate100Command { get => _donate100Command; set => SetProperty(ref _donate100Command, value); }
    public ICommand Donate1000Command { get => _donate1000Command; set => SetProperty(ref _donate1000Command, value); }
    public ICommand ReturnCommand { get => _returnCommand; set => SetProperty(ref _returnCommand, value); }


    public int SliverDayAmount { get => _sliverDayAmount; set => SetProperty(ref _sliverDayAmount, value); }
    public int CrystalDayAmount { get => _crystalDayAmount; set => SetProperty(ref _crystalDayAmount, value); }
    public int PayAmount { get => _payAmount; set => SetProperty(ref _payAmount, value); }
    public int PayMaxAmount { get => _payMaxAmount; set => SetProperty(ref _payMaxAmount, value); }
    public float PayBar { get => _payBar; set => SetProperty(ref _payBar, value); }
    public int DonateAmount { get => _donateAmount; set => SetProperty(ref _donateAmount, value); }
    public int DonateMaxAmount { get => _donateMaxAmount; set => SetProperty(ref _donateMaxAmount, value); }
    public float DonateBar { get => _donateBar; set => SetProperty(ref _donateBar, value); }

    public int DayPower { get => _dayPower; set => SetProperty(ref _dayPower, value); }
    public int DayBd { get => _dayBd; set => SetProperty(ref _dayBd, value); }
    /// <summary>
    /// Listeners are added here and removed in OnDisable, so the reply handlers run only while the
    /// component is enabled.
    /// </summary>
    private void OnEnable()
    {
        NetworkFactory.AddSubEventListener(SubEventCode.GET_VIP_INFO, OnVIP_获取基本信息);
        NetworkFactory.AddSubEventListener(SubEventCode.VIP_CURRENT_INFO, OnVIP_当前官职信息);
        NetworkFactory.AddSubEventListener(SubEventCode.VIP_ANY_INFO, OnVIP_指定官职信息);
    }

    private void OnDisable()
    {
        NetworkFactory.RemoveSubEventListener(SubEventCode.GET_VIP_INFO, OnVIP_获取基本信息);
        NetworkFactory.RemoveSubEventListener(SubEventCode.VIP_CURRENT_INFO, OnVIP_当前官职信息);
        NetworkFactory.RemoveSubEventListener(SubEventCode.VIP_ANY_INFO, OnVIP_指定官职信息);
    }

    /// <summary>
    /// Handles the reply to VIP_CURRENT_INFO, reading keys 1 to 10 by position. It overwrites
    /// levelMax directly before levelIndex is reset, then requests the details of the player's own
    /// level.
    /// </summary>
    private void OnVIP_当前官职信息(EventData response)
    {
        GameUtils.TryReadDic(response.Parameters, 1, out byte type);
        GameUtils.TryReadDic(response.Parameters, 2, out string name);
        GameUtils.TryReadDic(response.Parameters, 3, out int payAmount);
        GameUtils.TryReadDic(response.Parameters, 4, out int donateAmount);
        GameUtils.TryReadDic(response.Parameters, 5, out string desc);
        GameUtils.TryReadDic(response.Parameters, 6, out int payMaxAmount);
        GameUtils.TryReadDic(response.Parameters, 7, out int donateMaxAmount);
        GameUtils.TryReadDic(response.Parameters, 8, out levelMax);
        GameUtils.TryReadDic(response.Parameters, 9, out int power);
        GameUtils.TryReadDic(response.Parameters, 10, out int bd);
        DayPower = power;
        DayBd = bd;
        this.myLevel = type;
        NextNeed = desc;
        PayMaxAmount = payMaxAmount;
        DonateMaxAmount = donateMaxAmount;
        ActiveVipName = name;
        PayAmount = payAmount;
        // Gives a fraction of the maximum, e.g. a pay amount of 300 with a maximum of 1200 gives
        // 0.25. With a maximum of 0 the float division yields Infinity or NaN rather than
        // throwing.
        PayBar = (float)PayAmount / PayMaxAmount;
        DonateAmount = donateAmount;
        DonateBar = (float)DonateAmount / DonateMaxAmount;
        // Browsing restarts from the player's own level every time current info arrives, dropping
        // any level the user had stepped to.
        levelIndex = myLevel;
        展示官职信息(levelIndex);
    }

    /// <summary>
    /// Registered for GET_VIP_INFO but reads nothing from the reply.
    /// </summary>
    private void OnVIP_获取基本信息(EventData response)
    {

    }

    /// <summary>
    /// Commands are created once and assigned through the properties so the bound buttons receive
    /// them.
    /// </summary>
    protected override void OnStart()
    {
        ReceiveCrystalCommand = new DelegateCommand(OnReceiveCrystalCommand);
        ReceiveSliverCommand = new DelegateCommand(OnReceiveSliverCommand);
        DonateCommand = new DelegateCommand(OnDonateCommand);
        Donate1WCommand = new DelegateCommand(OnDonate1WCommand);
        Donate100Command = new DelegateCommand(OnDonate100Command);
        Donate1000Command = new DelegateCommand(OnDonate1000Command);
        ReturnCommand = new DelegateCommand(OnReturnCommand);
        LastCommand = new DelegateCommand(OnLastCommand);
        NextCommand = new DelegateCommand(OnNextCommand);
    }

    /// <summary>
    /// Opens the ranking view with this system's rank type; it is public and not tied to any of the
    /// commands here.
    /// </summary>
    public void 官职排行榜()
    {
        视图_排行榜.Show(视图_排行榜.RankTypeCode.官职排行榜);
    }

    /// <summary>
    /// Steps up by one unless already at levelMax, e.g. at 12 with levelMax 12 it stays at 12. The
    /// detail request is sent either way, so pressing at the bound refreshes the same level.
    /// </summary>
    private void OnNextCommand()
    {
        if (levelIndex < levelMax)
        {
            levelIndex++;
        }
        展示官职信息(levelIndex);
    }

    /// <summary>
    /// Mirrors OnNextCommand with levelMin 1 as the floor. Because levelIndex is a byte, the check
    /// also keeps a value of 0 from wrapping to 255.
    /// </summary>
    private void OnLastCommand()
    {
        if (levelIndex > levelMin)
        {
            levelIndex--;
        }
        展示官职信息(levelIndex);
    }

    /// <summary>
    /// Return, donate and receive commands each send a single operation code with no parameters and
    /// change no local state themselves.
    /// </summary>
    private void OnReturnCommand()
    {
        NetworkFactory.SendOperationEvent(OperationEventCode.VIP_RESTORE);
    }

    private void OnDonateCommand()
    {
        NetworkFactory.SendOperationEvent(OperationEventCode.VIP_DONATE);
    }

    private void OnDonate1WCommand()
    {
        NetworkFactory.SendOperationEvent(OperationEventCode.VIP_DONATE_1W);
    }

    private void OnDonate100Command()
    {
        NetworkFactory.SendOperationEvent(OperationEventCode.VIP_DONATE_100);
    }

    private void OnDonate1000Command()
    {
        NetworkFactory.SendOperationEvent(OperationEventCode.VIP_DONATE_1000);
    }

    private void OnReceiveSliverCommand()
    {
        NetworkFactory.SendOperationEvent(OperationEventCode.VIP_RECEIVE_SILVER);
    }

    private void OnReceiveCrystalCommand()
    {
        NetworkFactory.SendOperationEvent(OperationEventCode.VIP_RECEIVE_CRYSTAL);
    }

    /// <summary>
    /// Each show fetches fresh current info, which starts the chain of requests that fills the
    /// whole panel.
    /// </summary>
    protected override void OnShowStart()
    {
        NetworkFactory.SendOperationEvent(OperationEventCode.VIP_CURRENT_INFO);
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

    /// <summary>
    /// Sends the level as the request parameter; the shown details come only from the reply handled
    /// by OnVIP_指定官职信息, not from this call.
    /// </summary>
    private void 展示官职信息(byte level)
    {
        NetworkFactory.SendOperationEvent(OperationEventCode.VIP_ANY_INFO, level);
    }

    /// <summary>
    /// Handles the reply to VIP_ANY_INFO, where key 1 is the level the details belong to.
    /// ActiveLevel is true only when that equals myLevel, e.g. myLevel 3 with type 3 gives true,
    /// while type 4 gives false.
    /// </summary>
    private void OnVIP_指定官职信息(EventData response)
    {
        GameUtils.TryReadDic(response.Parameters, 1, out byte type);
        GameUtils.TryReadDic(response.Parameters, 2, out string name);
        GameUtils.TryReadDic(response.Parameters, 3, out string need);
        GameUtils.TryReadDic(response.Parameters, 4, out string desc);
        GameUtils.TryReadDic(response.Parameters, 5, out int silver);
        GameUtils.TryReadDic(response.Parameters, 6, out int crystal);
        VipName = name;
        VipNeed = need;
        VipDesc = desc;
        SliverDayAmount = silver;
        CrystalDayAmount = crystal;
        if (myLevel == type)
        {
            ActiveLevel = true;
        }
        else
        {
            ActiveLevel = false;
        }
    }
}
