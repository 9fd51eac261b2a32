/*
 * Displays the full details of one marching formation and sends commands for it. The details are
 * the owner and target positions and names, the status, the remaining time and the animals in the
 * formation. The flow starts when the SLG_行军队列详情 sub-event arrives: OnSLG_队列详情 fills every bound
 * property, rebuilds AnimalList and shows the view. OnFormationUpdated re-requests the same data
 * while the view is open. The countdown follows the same one-second coroutine pattern as
 * 视图_SLG_队列加速, and the 加速, 召回 and 返回 buttons send a request and then hide.
 */
using System.Collections.Generic;
using Peppermint.DataBinding;
using Hope.Common.Code;
using ExitGames.Client.Photon;
using Hope.Common.Model;
using System.Linq;
using Hope.Common.Meta;
using Hope.Common.Meta.Model;
using MongoDB.Bson;
using UnityEngine.Profiling;
using TapTap.Bootstrap;
using TapTap.Login;
using Hope.Common.Protocol;
using System.Collections;
using UnityEngine;
using MEC;

public class 视图_SLG_队列详情 : BaseViewModel<视图_SLG_队列详情>
{
    ObjectId formationId;

    public LandVector TargetLv
    {
        get { return _targetLv; }
        set { SetProperty(ref _targetLv, value); }
    }
    private LandVector _targetLv;

    public string TargetName
    {
        get { return _targetName; }
        set { SetProperty(ref _targetName, value); }
    }
    private string _targetName;

    public string TargetFactionShortName
    {
        get { return _targetFactionShortName; }
        set { SetProperty(ref _targetFactionShortName, value); }
    }
    private string _targetFactionShortName;

    public ObjectId TargetFactionId
    {
        get { return _targetFactionId; }
        set { SetProperty(ref _targetFactionId, value); }
    }
    private ObjectId _targetFactionId;

    public LandVector OwnerLv
    {
        get { return _ownerLv; }
        set { SetProperty(ref _ownerLv, value); }
    }
    private LandVector _ownerLv;

    public string OwnerName
    {
        get { return _ownerName; }
        set { SetProperty(ref _ownerName, value); }
    }
    private string _ownerName;

    public string OwnerFactionShortName
    {
        get { return _ownerFactionShortName; }
        set { SetProperty(ref _ownerFactionShortName, value); }
    }
    private string _ownerFactionShortName;

    public ObjectId OwnerFactionId
    {
        get { return _ownerFactionId; }
        set { SetProperty(ref _ownerFactionId, value); }
    }
    private ObjectId _ownerFactionId;

    public ObservableList<SLGFactionAnimalViewModel> AnimalList { get; set; } = new ObservableList<SLGFactionAnimalViewModel>();

    public string RemainTimeSpan
    {
        get { return _remainTimeSpan; }
        set { SetProperty(ref _remainTimeSpan, value); }
    }
    private string _remainTimeSpan;

    public string FactionTitle
    {
        get { return _factionTitle; }
        set { SetProperty(ref _factionTitle, value); }
    }
    private string _factionTitle;

    public FormationStatus FormationStatus
    {
        get { return _formationStatus; }
        set { SetProperty(ref _formationStatus, value); }
    }
    private FormationStatus _formationStatus;

    private int _remainSecond;
    /// <summary>
    /// _formationId is set only by OnSLG_队列详情. The update check and all command buttons read it, so
    /// they act on the most recently displayed formation.
    /// </summary>
    private ObjectId _formationId;
    private CoroutineHandle _coroutineHandle;

    void OnEnable()
    {
        NetworkFactory.AddSubEventListener(SubEventCode.SLG_行军队列详情, OnSLG_队列详情);
        NetworkFactory.AddSubEventListener(SubEventCode.SLG_城外信息, OnSLG_城外信息);
    }

    void OnDisable()
    {
        NetworkFactory.RemoveSubEventListener(SubEventCode.SLG_行军队列详情, OnSLG_队列详情);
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

    /// <summary>
    /// 通知本界面更新数据
    /// </summary>
    /// <param name="fid"></param>
    public void OnFormationUpdated(ObjectId fid)
    {
        if (fid != _formationId)
        {
            //不是当前打开的队列
            return;
        }

        //已打开本界面，更新其中数据
        if (View.IsHidden)
        {
            return;
        }

        // Rather than patching fields locally, it re-requests the details. The reply arrives as
        // SLG_行军队列详情, and OnSLG_队列详情 rebuilds everything.
        NetworkFactory.SendOperationEvent(OperationEventCode.SLG_行军队列详情, _formationId);
    }

    /// <summary>
    /// 更新界面数据
    /// </summary>
    private void UpdateTimeSpan()
    {
        // Uses the same one-step-ahead countdown as 视图_SLG_队列加速: the value is decremented before
        // formatting, and zero or less clears the text.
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

    void OnSLG_队列详情(EventData response)
    {
        // Key 1 holds the formation as a byte-keyed dictionary, which is deserialized into
        // FormationFullInfo. Key 2 holds one byte-keyed dictionary per animal.
        GameUtils.TryReadDic(response.Parameters, 1, out Dictionary<byte, object> dic);
        GameUtils.TryReadDic(response.Parameters, 2, out IList factionAnimals);

        FormationFullInfo info = new FormationFullInfo();
        NetworkDataContract<FormationFullInfo>.Deserialize(dic, info);

        _formationId = info.FormationId;
        FormationStatus = info.FormationStatus;
        OwnerLv = info.OwnerVector;
        OwnerName = info.OwnerName;
        OwnerFactionShortName = info.OwnerFactionShortName;
        Debug.LogFormat("------ OwnerFactionShortName is " + OwnerFactionShortName );
        TargetLv = info.TargetVector;
        TargetName = info.TargetName;
        TargetFactionShortName = info.TargetFactionShortName;
        // Concatenates the FormationAction name with the string form of FormationStatus, with no
        // separator.
        FactionTitle = info.FormationAction.ToString() + info.FormationStatus;
        // Example: TotalSecond 300 and PastSecond 120 leave 180, and the immediate UpdateTimeSpan
        // call below shows 179.
        _remainSecond = info.TotalSecond - info.PastSecond;

        //开始倒计时
        UpdateTimeSpan();

        // Cleared first so that a repeated response replaces the rows instead of appending to
        // them.
        AnimalList.Clear();
        // Integer division splits the total evenly and drops the remainder: 1000 soldiers over 3
        // animals gives 333 each.
        var soldierAmount = info.TotalSoldierAmount / factionAnimals.Count;
        foreach (Dictionary<byte, object> each in factionAnimals)
        {
            AddFactionAnimal(each, soldierAmount);
        }

        View.Show();
    }

    public void 加速()
    {
        // The server's answer is the SLG_队列加速 sub-event, which 视图_SLG_队列加速 listens for to open its
        // own countdown. This view hides immediately without waiting.
        NetworkFactory.SendOperationEvent(OperationEventCode.SLG_队列加速, _formationId);
        View.Hide();
    }

    public void 召回()
    {
        // Sends the formation id plus the FormationAction.Relocate code as a byte. 返回 below
        // differs only in sending FormationAction.Return.
        NetworkFactory.SendOperationEvent(OperationEventCode.SLG_行军队列指令, _formationId, (byte)FormationAction.Relocate);
        View.Hide();
    }

    public void 返回()
    {
        NetworkFactory.SendOperationEvent(OperationEventCode.SLG_行军队列指令, _formationId, (byte)FormationAction.Return);
        View.Hide();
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

    public void 点击起始点()
    {
        // Reuses the coordinate-search operation that 视图_SLG_搜索坐标 sends, passing the owner
        // position. 点击目标点 does the same with the target position.
        NetworkFactory.SendOperationEvent(OperationEventCode.SLG_城外_搜索坐标, OwnerLv);
    }

    public void 点击目标点()
    {
        NetworkFactory.SendOperationEvent(OperationEventCode.SLG_城外_搜索坐标, TargetLv);
    }

    private void AddFactionAnimal(Dictionary<byte, object> dic, int soldierAmount)
    {
        GameUtils.TryReadDic(dic, 1, out short animalTypeId);
        GameUtils.TryReadDic(dic, 2, out string playerName);
        GameUtils.TryReadDic(dic, 3, out int power);

        // Does a linear scan of the AnimalObject meta table by id, and an entry whose type id has
        // no row is skipped. As a result, AnimalList can hold fewer rows than the server sent,
        // while every row still shows the per-animal share computed from the full count.
        AnimalObject animalObject = MetaTable<AnimalObject>.ItemList.FirstOrDefault(p => p.Id == animalTypeId);

        if (animalObject == null)
        {
            return;
        }

        SLGFactionAnimalViewModel model = new SLGFactionAnimalViewModel
        {
            Sprite = animalObject.PrefabModel.IconPrefab,
            Name = playerName,
            Power = power,
            SoldierAmount = soldierAmount,
        };

        AnimalList.Add(model);
    }

    /// <summary>
    /// One bound row of AnimalList. Sprite holds the icon prefab value taken from the animal's meta
    /// entry.
    /// </summary>
    public class SLGFactionAnimalViewModel:BindableObject
    {
        public string Sprite
        {
            get { return _sprite; }
            set { SetProperty(ref _sprite, value); }
        }
        private string _sprite;

        public string Name
        {
            get { return _name; }
            set { SetProperty(ref _name, value); }
        }
        private string _name;

        public int Power
        {
            get { return _power; }
            set { SetProperty(ref _power, value); }
        }
        private int _power;

        public int SoldierAmount
        {
            get { return _soldierAmount; }
            set { SetProperty(ref _soldierAmount, value); }
        }
        private int _soldierAmount;
    }
}
