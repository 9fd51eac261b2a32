/*
 * Shows the details of one land tile and simulates its resource collection between server updates.
 * A details event carries the LandInfo dictionary at key 1, the menu ids at key 2 and the distance
 * seconds at key 3. Its handler rebuilds MenuList, copies the tile fields through UpdateLandInfo
 * and shows the view. CountDown, started in OnStart and running for the life of the object, moves
 * a fixed amount from remaining to collected every 1/每秒更新频次 seconds while the tile has a master. A
 * tile-update event for the tile on screen triggers a new details query, and the reply resets the
 * counters through the same path. Clicking a menu entry sends the chosen menu type and Lv, then
 * hides the panel.
 */
using System.Collections;
using System.Collections.Generic;
using Hope.Common;
using Hope.Common.Code;
using Hope.Common.Meta;
using Hope.Common.Meta.Model;
using Hope.Common.Model;
using Hope.Common.Protocol;
using MEC;
using MongoDB.Bson;
using Peppermint.DataBinding;
using UnityEngine;




  public class 视图_SLG_地块详情 : BaseViewModel<视图_SLG_地块详情>
  {
    /// <summary>
    /// Number of CountDown ticks per second. It must be above zero, because at 0 both 1f/0 and the
    /// division in UpdateLandInfo give infinity.
    /// </summary>
    public int 每秒更新频次 = 5;
    public ObservableList<SLGMenuItemViewModel> MenuList { get; set; } = new ObservableList<SLGMenuItemViewModel>();

    private CoroutineHandle _coroutineHandle;

    /// <summary>
    /// One menu button. Its name is shown only for types that have no icon of their own, as decided
    /// in AddMenu.
    /// </summary>
    public class SLGMenuItemViewModel : BindableObject
    {
      public SLGMenuType MenuType;

      private string _sprite = "圆形深色背景";

      public string Sprite
      {
        get { return _sprite; }
        set { this.SetProperty<string>(ref _sprite, value, "Sprite",false); }
      }

      private string _name;

      public string Name
      {
        get { return _name; }
        set { this.SetProperty<string>(ref _name, value, "Name",false); }
      }

      private ICommand _clickCommand;

      public ICommand ClickCommand
      {
        get { return _clickCommand; }
        set { this.SetProperty<ICommand>(ref _clickCommand, value, "ClickCommand",false); }
      }

      private bool _showName;

      public bool ShowName
      {
        get { return _showName; }
        set { this.SetProperty<bool>(ref _showName, value, "ShowName",false); }
      }
    }

    private int _baseSpeed;
    private int _extraSpeed;
    private int _totalSpeed;

    /// <summary>
    /// Float copies of the server totals, changed a little on each tick; RemainAmount and
    /// CollectedAmount show them truncated to int.
    /// </summary>
    private float _totalRemain;
    private float _totalCollected;

    /// <summary>
    /// Amount moved per tick, worked out in UpdateLandInfo.
    /// </summary>
    private float _addedAmount;

    private string _distanceInfo;

    public string DistanceInfo
    {
      get { return _distanceInfo; }
      set { this.SetProperty<string>(ref _distanceInfo, value, "DistanceInfo"); }
    }

    private int _remainAmount;

    public int RemainAmount
    {
      get { return _remainAmount; }
      set { this.SetProperty<int>(ref _remainAmount, value, "RemainAmount"); }
    }

    private int _collectedAmount;

    public int CollectedAmount
    {
      get { return _collectedAmount; }
      set { this.SetProperty<int>(ref _collectedAmount, value, "CollectedAmount"); }
    }

    private string _sprite;

    public string Sprite
    {
      get { return _sprite; }
      set { this.SetProperty<string>(ref _sprite, value, "Sprite"); }
    }

    private SLGResourceType _resourceType;

    public SLGResourceType ResourceType
    {
      get { return _resourceType; }
      set { this.SetProperty<SLGResourceType>(ref _resourceType, value, "ResourceType"); }
    }

    private byte _resourceLevel;

    public byte ResourceLevel
    {
      get { return _resourceLevel; }
      set { this.SetProperty<byte>(ref _resourceLevel, value, "ResourceLevel"); }
    }

    private string _masterName;

    public string MasterName
    {
      get { return _masterName; }
      set { this.SetProperty<string>(ref _masterName, value, "MasterName"); }
    }

    private ObjectId _masterId;

    public ObjectId MasterId
    {
      get { return _masterId; }
      set { this.SetProperty<ObjectId>(ref _masterId, value, "MasterId"); }
    }

    private bool _hasMaster;

    public bool HasMaster
    {
      get { return _hasMaster; }
      set { this.SetProperty<bool>(ref _hasMaster, value, "HasMaster"); }
    }

    private string _shortName;

    public string ShortName
    {
      get { return _shortName; }
      set { this.SetProperty<string>(ref _shortName, value, "ShortName"); }
    }

    private Hope.Common.Model.LandVector _lv;

    public Hope.Common.Model.LandVector Lv
    {
      get { return _lv; }
      set { this.SetProperty<Hope.Common.Model.LandVector>(ref _lv, value, "Lv"); }
    }

    /// <summary>
    /// Listeners are paired with OnDisable.
    /// </summary>
    private void OnEnable()
    {
      NetworkFactory.AddSubEventListener((SubEventCode) SubEventCode.SLG_地块详情, OnSLG_地块详情);
      NetworkFactory.AddSubEventListener((SubEventCode) SubEventCode.SLG_地块更新, OnSLG_地块更新);
    }

    /// <summary>
    /// Updates are ignored while the panel is hidden. For the tile on screen, a details query is
    /// sent instead of applying the update directly, so fresh data arrives through OnSLG_地块详情.
    /// </summary>
    private void OnSLG_地块更新(ExitGames.Client.Photon.EventData response)
    {
      if (!View.IsHidden)
      {
        GameUtils.TryReadDic(response.Parameters, 1, out Dictionary<byte, object> dic);

        LandInfo landInfo = new LandInfo();
        NetworkDataContract<LandInfo>.Deserialize(dic, landInfo);
        // Compares with LandVector's == against the tile now shown in Lv.
        if (landInfo.Lv == Lv)
        {
          NetworkFactory.SendOperationEvent(OperationEventCode.SLG_查询地块详情, Lv);
        }
      }
    }

    private void OnDisable()
    {
      NetworkFactory.RemoveSubEventListener((SubEventCode) SubEventCode.SLG_地块详情, OnSLG_地块详情);
      NetworkFactory.RemoveSubEventListener((SubEventCode) SubEventCode.SLG_地块更新, OnSLG_地块更新);
    }

    private void OnSLG_地块详情(ExitGames.Client.Photon.EventData response)
    {
      GameUtils.TryReadDic(response.Parameters, 1, out Dictionary<byte, object> dic);
      GameUtils.TryReadDic(response.Parameters, 2, out IList menuList);
      GameUtils.TryReadDic(response.Parameters, 3, out int second);

      LandInfo landInfo = new LandInfo();
      NetworkDataContract<LandInfo>.Deserialize(dic, landInfo);

      MenuList.Clear();
      // Each element is unboxed as byte; a different boxed type throws InvalidCastException.
      foreach (byte menuId in menuList)
      {
        AddMenu(menuId);
      }

      UpdateLandInfo(landInfo, second);
      
      View.Show();
    }

    /// <summary>
    /// Resets the display from server data. CollectedAmount reads 0 until a CountDown tick with a
    /// master and remaining stock recomputes it from _totalCollected.
    /// </summary>
    private void UpdateLandInfo(LandInfo landInfo,int second)
    {
      CollectedAmount = 0;
      MasterName = landInfo.MasterName;
      ResourceType = landInfo.ResourceType;
      MasterId = landInfo.MasterId;
      // The tile counts as owned when MasterId is not ObjectId.Empty; CountDown only advances
      // owned tiles.
      HasMaster = MasterId!=ObjectId.Empty;
      ResourceLevel = landInfo.Level;

      _baseSpeed = landInfo.BaseSpeed;
      _extraSpeed = landInfo.ExtraSpeed;
      _totalRemain = landInfo.TotalRemain;
      RemainAmount = (int) _totalRemain;
      _totalCollected = landInfo.TotalCollected;
      _totalSpeed = _baseSpeed + _extraSpeed;
      // Converts the hourly rate to an amount per tick. For example, base 3000 plus extra 600
      // gives 3600 per hour; with 5 ticks per second that is 3600 / 3600 / 5 = 0.2 per tick, or 1
      // per second. The f suffix makes this a float division.
      _addedAmount = _totalSpeed / 3600f / 每秒更新频次;
      Lv = landInfo.Lv;
      DistanceInfo = GameUtils.SecondFormat(second);
      
      ShortName = landInfo.FactionShortName;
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

    IEnumerator CountDown()
    {
      while (true)
      {
        yield return new WaitForSeconds(1f / 每秒更新频次);
        if (HasMaster)
        {
          // Remaining stock can drop just below zero on the last step. For example, 0.1 - 0.2 =
          // -0.1, and the int cast truncates that to 0. After that the else branch keeps
          // RemainAmount at 0.
          if (_totalRemain > 0f)
          {
            _totalRemain = _totalRemain - _addedAmount;
            _totalCollected = _totalCollected + _addedAmount;

            RemainAmount = (int) _totalRemain;
            CollectedAmount = (int) _totalCollected;
          }
          else
          {
            RemainAmount = 0;
          }
        }
      }
    }

    private void AddMenu(byte menuId)
    {
      // The menu id is cast straight to SLGMenuType, and the enum member's name is used as both
      // sprite and label.
      SLGMenuType type = (SLGMenuType)menuId;
      
      SLGMenuItemViewModel vm = new SLGMenuItemViewModel()
      {
        Sprite = type.ToString(),
        Name = type.ToString(),
      };
      // The lambda captures this button's vm, so the click sends that button's MenuType.
      vm.ClickCommand = new DelegateCommand(() => { OnClickMenu(vm); });
      vm.MenuType = type;

      // These four types show an icon named after the type and hide the label. Every other type
      // shows its label on the default round background.
      if (type == SLGMenuType.采矿 || 
          type == SLGMenuType.驻防 || 
          type == SLGMenuType.攻击 ||
          type == SLGMenuType.伐木)
      {
        vm.ShowName = false;
        vm.Sprite = type.ToString();
        Debug.LogFormat("vm.Sprite is " + vm.Sprite);
      }
      else
      {
        vm.ShowName = true;
        vm.Sprite = "圆形深色背景";
        Debug.LogFormat("vm.Sprite is 圆形深色背景");
      }
      
      MenuList.Add(vm);
    }

    private void OnClickMenu(SLGMenuItemViewModel vm)
    {
      Debug.LogFormat("你点击了SLG菜单:" + vm.Name);
      // Sends the current Lv and the menu type as a byte, then hides the panel.
      NetworkFactory.SendOperationEvent(OperationEventCode.SLG_出征配置, Lv, (byte)vm.MenuType);
      View.Hide();
    }
  }
