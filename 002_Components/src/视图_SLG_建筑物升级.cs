/*
 * Shows what a building needs for its next level. An upgrade-requirements event is deserialized
 * from all of its parameters into BuildingInfo. The handler looks up the meta rows for the current
 * and the next level, fills the header from the next-level row and rebuilds ResourceList. The list
 * holds one building-level row followed by rows for any of the four base resources the next level
 * needs. Each row compares the current stock in 视图_攻城战_SLG with the requirement. 立即完成 and 正常升级
 * send the building id from _meta and hide the panel, so they depend on a handled event. A
 * once-per-second coroutine counts RemainSecond down while WorkingStatus is one of the two
 * upgrading values.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Hope.Common;
using Hope.Common.Code;
using Hope.Common.Meta;
using Hope.Common.Meta.Model;
using Hope.Common.Model;
using Hope.Common.Protocol;
using MEC;
using Peppermint.DataBinding;
using UnityEngine;




  public class 视图_SLG_建筑物升级 : BaseViewModel<视图_SLG_建筑物升级>
  {
    /// <summary>
    /// Seconds left, taken from UpgradeTotalSecond and lowered by Tick.
    /// </summary>
    public int RemainSecond;
    public ObservableList<ItemViewModel> ResourceList { get; set; } = new ObservableList<ItemViewModel>();

    /// <summary>
    /// One requirement row. IsMeet marks whether the current value reaches the requirement, and
    /// ShowSprite is true only when a sprite name was given.
    /// </summary>
    public class ItemViewModel : BindableObject
    {
      private bool _showSprite;

      public bool ShowSprite
      {
        get { return _showSprite; }
        set { this.SetProperty<bool>(ref _showSprite, value, "ShowSprite",false); }
      }

      private bool _isMeet;

      public bool IsMeet
      {
        get { return _isMeet; }
        set { this.SetProperty<bool>(ref _isMeet, value, "IsMeet",false); }
      }

      private string _content;

      public string Content
      {
        get { return _content; }
        set { this.SetProperty<string>(ref _content, value, "Content",false); }
      }

      private ICommand _clickCommand;

      public ICommand ClickCommand
      {
        get { return _clickCommand; }
        set { this.SetProperty<ICommand>(ref _clickCommand, value, "ClickCommand",false); }
      }

      private string _sprite;

      public string Sprite
      {
        get { return _sprite; }
        set { this.SetProperty<string>(ref _sprite, value, "Sprite",false); }
      }

      private string _resourceName;

      public string ResourceName
      {
        get { return _resourceName; }
        set { this.SetProperty<string>(ref _resourceName, value, "ResourceName",false); }
      }

      public ItemViewModel(string content, bool isMeet, string sprite, string resourceName)
      {
        Content = content;
        IsMeet = isMeet;
        Sprite = sprite;
        ResourceName = resourceName;
        if (!string.IsNullOrEmpty(Sprite))
        {
          ShowSprite = true;
        }
        else
        {
          ShowSprite = false;
        }
      }
    }


    private CoroutineHandle _coroutineHandle;

    /// <summary>
    /// Meta row for the current level; it supplies the building id sent by the two action methods.
    /// </summary>
    private SLGBuildingObject _meta;

    /// <summary>
    /// Meta row for the level being upgraded to; it supplies the header text, the duration and
    /// every requirement.
    /// </summary>
    private SLGBuildingObject _nextMeta;

    private string _remainTimeSpan;

    public string RemainTimeSpan
    {
      get { return _remainTimeSpan; }
      set { this.SetProperty<string>(ref _remainTimeSpan, value, "RemainTimeSpan"); }
    }
    private ICommand _clickCommand;

    public ICommand ClickCommand
    {
      get { return _clickCommand; }
      set { this.SetProperty<ICommand>(ref _clickCommand, value, "ClickCommand"); }
    }
    
    private string _workingContent;

    public string WorkingContent
    {
      get { return _workingContent; }
      set { this.SetProperty<string>(ref _workingContent, value, "WorkingContent"); }
    }

    private SLGWorkingStatus _workingStatus;

    public SLGWorkingStatus WorkingStatus
    {
      get { return _workingStatus; }
      set { this.SetProperty<SLGWorkingStatus>(ref _workingStatus, value, "WorkingStatus"); }
    }
    
    private string _sprite;

    public string Sprite
    {
      get { return _sprite; }
      set { this.SetProperty<string>(ref _sprite, value, "Sprite"); }
    }
    
    private byte _nextLevel;

    public byte NextLevel
    {
      get { return _nextLevel; }
      set { this.SetProperty<byte>(ref _nextLevel, value, "NextLevel"); }
    }

    private byte _level;

    public byte Level
    {
      get { return _level; }
      set { this.SetProperty<byte>(ref _level, value, "Level"); }
    }

    private string _buildingName;

    public string BuildingName
    {
      get { return _buildingName; }
      set { this.SetProperty<string>(ref _buildingName, value, "BuildingName"); }
    }

    private string _buildingContent;

    public string BuildingContent
    {
      get { return _buildingContent; }
      set { this.SetProperty<string>(ref _buildingContent, value, "BuildingContent"); }
    }

    private string _buildingGain;

    public string BuildingGain
    {
      get { return _buildingGain; }
      set { this.SetProperty<string>(ref _buildingGain, value, "BuildingGain"); }
    }
    
    /// <summary>
    /// Listener is paired with OnDisable.
    /// </summary>
    private void OnEnable()
    {
      NetworkFactory.AddSubEventListener((SubEventCode) SubEventCode.SLG_建筑物升级需求, OnSLG_建筑物升级需求);
    }

    private void OnDisable()
    {
      NetworkFactory.RemoveSubEventListener((SubEventCode) SubEventCode.SLG_建筑物升级需求, OnSLG_建筑物升级需求);
    }

    private void OnSLG_建筑物升级需求(ExitGames.Client.Photon.EventData response)
    {
      BuildingInfo buildingInfo = new BuildingInfo();
      NetworkDataContract<BuildingInfo>.Deserialize(response.Parameters, buildingInfo);

      if (buildingInfo.WorkingStatus != SLGWorkingStatus.空闲)
      {
        视图_冒泡消息.ShowMessage("该建筑物不可升级");
      }
      
      // _meta is replaced before the next-level check, so a failed next-level lookup still changes
      // the row the action methods send.
      _meta = MetaTable<SLGBuildingObject>.ItemList.FirstOrDefault(p =>
        p.BuildingId == buildingInfo.BuildingId && p.Level == buildingInfo.Level);

      // If either level has no meta row, the handler returns without touching the list or showing
      // the panel.
      if (_meta == null)
      {
        return;
      }

      _nextMeta = MetaTable<SLGBuildingObject>.ItemList.FirstOrDefault(p =>
        p.BuildingId == buildingInfo.BuildingId && p.Level == buildingInfo.Level + 1);

      if (_nextMeta == null)
      {
        return;
      }

      BuildingName = _meta.Name;
      Level = _meta.Level;
      NextLevel = _nextMeta.Level;
      Sprite = _nextMeta.Sprite;
      
      BuildingContent = _nextMeta.Desc;
      BuildingGain = _nextMeta.GainDesc;

      RemainSecond = buildingInfo.UpgradeTotalSecond;
      // The text first shows the next level's Duration; Tick overwrites it from RemainSecond only
      // while WorkingStatus is an upgrading value.
      RemainTimeSpan = GameUtils.SecondFormat(_nextMeta.Duration);

      // Cleared before rebuilding, so the building row always comes first and rows do not pile up
      // across events.
      ResourceList.Clear();
      //检查建筑物等级
      处理建筑物();

      // Each call passes the resource name, the current stock and the next level's need. Needs of
      // 0 or less add no row.
      处理基础资源("木材", 视图_攻城战_SLG.WoodValue, _nextMeta.RequireWood);
      处理基础资源("粮食", 视图_攻城战_SLG.GrainValue, _nextMeta.RequireGrain);
      处理基础资源("矿石", 视图_攻城战_SLG.MineValue, _nextMeta.RequireMine);
      处理基础资源("精铁", 视图_攻城战_SLG.IronValue, _nextMeta.RequireIron);
      
      View.Show();
    }
    
    

    /// <summary>
    /// Compares this building's own current level with RequireBuildingLevel. For example, level 3
    /// against 5 gives "Lv.3/Lv.5", not met. The empty sprite hides the icon, and RequireBuilding
    /// fills the name.
    /// </summary>
    private void 处理建筑物()
    {
      var level = _meta.Level;
      var requireLevel = _nextMeta.RequireBuildingLevel;

      ItemViewModel tempVm = new ItemViewModel("Lv."+level+"/Lv."+requireLevel,level >= requireLevel,"",
        _nextMeta.RequireBuilding);
      
      ResourceList.Add(tempVm);
    }

    /// <summary>
    /// a is the stock and b is the need. For example, 1200 against 800 gives "1200/800", met, with
    /// sprite "攻城战_" followed by the resource name.
    /// </summary>
    private void 处理基础资源(string resourceName,int a, int b)
    {
      if (b <= 0)
      {
        return;
      }
      ItemViewModel tempVm = new ItemViewModel(a + "/" + b, a >= b,"攻城战_"+resourceName, resourceName);
      ResourceList.Add(tempVm);
    }

    protected override void OnStart()
    {
      // Unity coroutine started once; OnDestroy stops it.
      StartCoroutine(CountDown());
    }

    private void OnDestroy()
    {
      StopAllCoroutines();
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

    IEnumerator CountDown()
    {
      while (true)
      {
        yield return new WaitForSeconds(1f);
        Tick();
      }
    }

    /// <summary>
    /// Lowers RemainSecond by 1 each second in either upgrading status and reformats the text.
    /// Nothing here stops at 0.
    /// </summary>
    private void Tick()
    {
      if (WorkingStatus == SLGWorkingStatus.被升级中||WorkingStatus == SLGWorkingStatus.升级中)
      {
        RemainSecond = RemainSecond - 1;
        RemainTimeSpan = GameUtils.SecondFormat(RemainSecond);
      }
    }

    /// <summary>
    /// Requires _meta from a handled event; before one arrives _meta is null and this throws
    /// NullReferenceException.
    /// </summary>
    public void 立即完成()
    {
      NetworkFactory.SendOperationEvent(OperationEventCode.SLG_建筑物升级便捷, _meta.BuildingId);
      View.Hide();
    }

    /// <summary>
    /// Sends the normal upgrade request for the same building id and hides the panel; it has the
    /// same need for _meta as 立即完成.
    /// </summary>
    public void 正常升级()
    {
      NetworkFactory.SendOperationEvent(OperationEventCode.SLG_建筑物升级, _meta.BuildingId);
      View.Hide();
    }
  }
