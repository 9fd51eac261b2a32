/*
 * Shows the detail panel for one SLG building and keeps its upgrade countdown current. A detail
 * event finds the static table row whose building id and level match the server data, copies it
 * and the server status into bound properties, and then shows the view. An update event refreshes
 * only the status, remaining seconds and level. A coroutine started in OnStart calls Tick once a
 * second, and both handlers call Tick themselves right after setting RemainSecond. The action
 * methods send operation events carrying _meta.BuildingId, so they need a detail event to have set
 * _meta first.
 */
using System.Collections;
using System.Linq;
using MEC;
using Hope.Common;
using Hope.Common.Code;
using Hope.Common.Meta;
using Hope.Common.Meta.Model;
using Hope.Common.Model;
using Hope.Common.Protocol;
using Peppermint.DataBinding;

public class 视图_SLG_建筑物详情 : BaseViewModel<视图_SLG_建筑物详情>
{
    /// <summary>
    /// Seconds left on the countdown, taken from UpgradeTotalSecond and lowered by Tick. Because
    /// each handler calls Tick straight away, a server value of 90 is shown as 89.
    /// </summary>
    public int RemainSecond;
    private bool _hasWork;
    private bool _hasAward;
    private bool _isFree;
    private string _remainTimeSpan;
    private ICommand _clickCommand;
    private string _workingContent;
    private SLGWorkingStatus _workingStatus;
    private string _sprite;
    private byte _nextLevel;
    private byte _level;

    private CoroutineHandle _coroutineHandle;
    /// <summary>
    /// Table row from the last detail event. It is null until the first detail event and whenever
    /// the lookup finds no row.
    /// </summary>
    private SLGBuildingObject _meta;

    /// <summary>
    /// Both server events are handled only while the component is enabled. OnDisable removes the
    /// same two handlers.
    /// </summary>
    private void OnEnable()
    {
        NetworkFactory.AddSubEventListener(SubEventCode.SLG_BuildingDetail, OnSLG_建筑物详情);
        NetworkFactory.AddSubEventListener(SubEventCode.SLG_BuildingUpdate, OnSLG_建筑物更新);
    }

    private void OnDisable()
    {
        NetworkFactory.RemoveSubEventListener(SubEventCode.SLG_BuildingDetail, OnSLG_建筑物详情);
        NetworkFactory.RemoveSubEventListener(SubEventCode.SLG_BuildingUpdate, OnSLG_建筑物更新);
    }

    /// <summary>
    /// Leaves _meta, name, sprite and NextLevel as the last detail event set them, so only status,
    /// countdown and Level change here.
    /// </summary>
    private void OnSLG_建筑物更新(ExitGames.Client.Photon.EventData response)
        {
            BuildingInfo info = new BuildingInfo();
            NetworkDataContract<BuildingInfo>.Deserialize(response.Parameters,info);
            
            WorkingStatus = info.WorkingStatus;
            RemainSecond = info.UpgradeTotalSecond;
            Level = info.Level;
            Tick();
        }

        private void OnSLG_建筑物详情(ExitGames.Client.Photon.EventData response)
        {
            BuildingInfo info = new BuildingInfo();
            NetworkDataContract<BuildingInfo>.Deserialize(response.Parameters,info);

            // Takes the first table row where both building id and level match.
            _meta = MetaTable<SLGBuildingObject>.ItemList.FirstOrDefault(p => p.BuildingId == info.BuildingId && p.Level == info.Level);

            // If no row matches, the method returns before touching the bound properties or
            // showing the view, so the previous values stay.
            if (_meta == null)
            {
                return;
            }

            BuildingName = _meta.Name;
            Level = _meta.Level;
            // The byte cast wraps, so a row at level 255 gives NextLevel 0.
            NextLevel = (byte) (_meta.Level + 1);
            Sprite = _meta.Sprite;
            BuildingContent = _meta.Desc;
            BuildingGain = _meta.GainDesc;
            WorkingStatus = info.WorkingStatus;
            MakeButtonName = _meta.MakePropButtonName;
            RemainSecond = info.UpgradeTotalSecond;
            UnityEngine.Debug.LogFormat($"WorkingStatus is {info.UpgradeTotalSecond}");
            // Runs before Show so the countdown text is already set when the view appears.
            Tick();
            View.Show();
        }

        protected override void OnStart()
        {
            // The countdown loop runs until OnDestroy stops all coroutines on this component.
            StartCoroutine(CountDown());
        }

        private void OnDestroy()
        {
            StopAllCoroutines();
        }

        #region BaseView override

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

        #endregion

        #region 命令

        /// <summary>
        /// Never ends on its own. WaitForSeconds uses Unity's scaled time, so a Tick falls about
        /// once per scaled second.
        /// </summary>
        private IEnumerator CountDown()
        {
            while (true)
            {
                yield return new UnityEngine.WaitForSeconds(1f);
                Tick();
            }
        }
        

        public void 升级建筑物()
        {
            NetworkFactory.SendOperationEvent(OperationEventCode.SLG_BuildingUpgrade, _meta.BuildingId);
            View.Hide();
        }

        /// <summary>
        /// The speed-up calls leave the view open, unlike upgrade, start and collect. The panel can
        /// then pick up the resulting update event.
        /// </summary>
        public void 加速完成()
        {
            NetworkFactory.SendOperationEvent(OperationEventCode.SLG_BuildingUpgradeQuick, _meta.BuildingId);
        }
        public void 加速1小时()
        {
            NetworkFactory.SendOperationEvent(OperationEventCode.SLG_BuildingUpgradeQuick1hour, _meta.BuildingId);
        }

        public void 开始生产()
        {
            NetworkFactory.SendOperationEvent(OperationEventCode.SLG_BuildingStart, _meta.BuildingId);
            View.Hide();
        }

        public void 领取产出物品()
        {
            NetworkFactory.SendOperationEvent(OperationEventCode.SLG_BuildingAward, _meta.BuildingId);
            View.Hide();
        }

        #endregion

        #region UI 绑定

        /// <summary>
        /// Does nothing once RemainSecond is 0 or less, so RemainTimeSpan keeps its last text. A
        /// countdown from 1 ends by showing the format of 0. A server value of 0 leaves whatever
        /// text was there before.
        /// </summary>
        public void Tick()
        {
            if (RemainSecond > 0)
            {
                RemainSecond--;
                RemainTimeSpan = GameUtils.SecondFormat(RemainSecond);
            }
        }

        /// <summary>
        /// Every bindable property here stores its value through SetProperty from the base class,
        /// so bound UI is notified of changes.
        /// </summary>
        public bool HasWork
        {
            get => _hasWork;
            set => SetProperty(ref _hasWork, value);
        }

        public bool HasAward
        {
            get => _hasAward;
            set => SetProperty(ref _hasAward, value);
        }

        public bool IsFree
        {
            get => _isFree;
            set => SetProperty(ref _isFree, value);
        }

        public string RemainTimeSpan
        {
            get => _remainTimeSpan;
            set => SetProperty(ref _remainTimeSpan, value);
        }

        public ICommand ClickCommand
        {
            get => _clickCommand;
            set => SetProperty(ref _clickCommand, value);
        }

        public string WorkingContent
        {
            get => _workingContent;
            set => SetProperty(ref _workingContent, value);
        }

        public SLGWorkingStatus WorkingStatus
        {
            get => _workingStatus;
            set => SetProperty(ref _workingStatus, value);
        }

        public string Sprite
        {
            get => _sprite;
            set => SetProperty(ref _sprite, value);
        }

        public byte NextLevel
        {
            get => _nextLevel;
            set => SetProperty(ref _nextLevel, value);
        }

        public byte Level
        {
            get => _level;
            set => SetProperty(ref _level, value);
        }

        #endregion

        /// <summary>
        /// Filled only by the detail handler from the table row.
        /// </summary>
        public string BuildingName
        {
            get => _buildingName;
            set => SetProperty(ref _buildingName, value);
        }

        public string BuildingContent
        {
            get => _buildingContent;
            set => SetProperty(ref _buildingContent, value);
        }

        public string BuildingGain
        {
            get => _buildingGain;
            set => SetProperty(ref _buildingGain, value);
        }

        public string MakeButtonName
        {
            get => _makeButtonName;
            set => SetProperty(ref _makeButtonName, value);
        }

        private string _buildingName;
        private string _buildingContent;
        private string _buildingGain;
        private string _makeButtonName;
}
