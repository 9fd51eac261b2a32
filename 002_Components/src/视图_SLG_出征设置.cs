/*
 * Drives the panel where the player sets up a march toward a land tile. The server sends a
 * settings event that carries the target, the travel seconds, the formation action, the unit list
 * and the soldier total. Its handler rebuilds AnimalList, sets the slider range, fills
 * TargetLandVm and shows the view. The player toggles non-busy units through their ClickCommand,
 * and OnSoldierBarChanged turns the slider value into realSoldier. 出征 sends back the stored target
 * and formation action, the selected unit ids and realSoldier, then hides the panel. Showing the
 * panel turns off map dragging on 视图_攻城战_SLG, and hiding it turns dragging back on.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using Hope.Common;
using Hope.Common.Code;
using Hope.Common.Meta;
using Hope.Common.Meta.Model;
using Hope.Common.Model;
using MongoDB.Bson;
using Peppermint.DataBinding;
using UnityEngine;



  public class 视图_SLG_出征设置 : BaseViewModel<视图_SLG_出征设置>
  {
    /// <summary>
    /// One shared instance; each settings event overwrites its fields rather than replacing it.
    /// </summary>
    public 视图_攻城战_SLG.LandVectorViewModel TargetLandVm { get; set; } = new 视图_攻城战_SLG.LandVectorViewModel();
    public ObservableList<SLGAnimalItemViewModel> AnimalList { get; set; } = new ObservableList<SLGAnimalItemViewModel>();
    /// <summary>
    /// One row per unit in the list. Every property except Id raises a change through SetProperty,
    /// so bound widgets follow edits made after the row is added.
    /// </summary>
    public class SLGAnimalItemViewModel : BindableObject
    {
      /// <summary>
      /// Plain field with no change notification; it is the value 出征 sends for a selected row.
      /// </summary>
      public ObjectId Id;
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

      private int _level;

      public int Level
      {
        get { return _level; }
        set { this.SetProperty<int>(ref _level, value, "Level",false); }
      }

      private bool _selected;

      public bool Selected
      {
        get { return _selected; }
        set { this.SetProperty<bool>(ref _selected, value, "Selected",false); }
      }

      private string _sprite;

      public string Sprite
      {
        get { return _sprite; }
        set { this.SetProperty<string>(ref _sprite, value, "Sprite",false); }
      }

      private int _power;

      public int Power
      {
        get { return _power; }
        set { this.SetProperty<int>(ref _power, value, "Power",false); }
      }

      /// <summary>
      /// Busy rows get no ClickCommand and are skipped by both OnClickAnimal and 出征, so they can
      /// never be part of a march.
      /// </summary>
      private bool _busy;

      public bool Busy
      {
        get { return _busy; }
        set { this.SetProperty<bool>(ref _busy, value, "Busy",false); }
      }
    }

    /// <summary>
    /// Filled from keys 1 and 3 of the settings event and sent back unchanged by 出征, so a march
    /// needs a settings event to have arrived first.
    /// </summary>
    private LandVector targetLv;

    private FormationAction formationAction;
    /// <summary>
    /// Listeners are paired with OnDisable, so a disabled panel reacts to neither event.
    /// </summary>
    private void OnEnable()
    {
      NetworkFactory.AddSubEventListener((SubEventCode) SubEventCode.SLG_确认出征设置, OnSLG_出征设置);
      NetworkFactory.AddSubEventListener((SubEventCode) SubEventCode.SLG_城外信息, OnSLG_城外信息);

    }
    private void OnDisable()
    {
      NetworkFactory.RemoveSubEventListener((SubEventCode) SubEventCode.SLG_确认出征设置, OnSLG_出征设置);
      NetworkFactory.RemoveSubEventListener((SubEventCode) SubEventCode.SLG_城外信息, OnSLG_城外信息);
    }

    /// <summary>
    /// Only a true bool at key 3 hides the panel; other values leave it as it is.
    /// </summary>
    private void OnSLG_城外信息(ExitGames.Client.Photon.EventData response)
    {
      GameUtils.TryReadDic(response.Parameters, 3,out bool isLand);
      if (isLand)
      {
        View.Hide();
      }
    }

    /// <summary>
    /// Reads keys 1–5, 7 and 8 of the event; key 6 is not used here.
    /// </summary>
    private void OnSLG_出征设置(ExitGames.Client.Photon.EventData response)
    {
      GameUtils.TryReadDic(response.Parameters, 1,out targetLv);
      GameUtils.TryReadDic(response.Parameters, 2,out int totalSecond);
      GameUtils.TryReadDic(response.Parameters, 3,out formationAction);
      GameUtils.TryReadDic(response.Parameters, 4,out IList animalList);
      GameUtils.TryReadDic(response.Parameters, 5,out int totalSoldier);
      GameUtils.TryReadDic(response.Parameters, 7,out string factionName);
      GameUtils.TryReadDic(response.Parameters, 8,out string shortName);

      // Cleared before rebuilding, so repeated events replace the list instead of adding to it.
      AnimalList.Clear();

      // The foreach casts each element to Dictionary<byte, object>; an element of any other type
      // throws InvalidCastException.
      foreach (Dictionary<byte, object> dic in animalList)
      {
        AddAnimal(dic);
      }

      // The slider runs from 0 to the server's total and starts full. For example, totalSoldier
      // 500 gives a bar of 0..500 set at 500.
      SoldierBarMin = 0;
      SoldierBarMax = totalSoldier;
      SoldierBar = SoldierBarMax;

      TargetLandVm.Name = factionName;
      // Level and IsFriend are set to constants, not read from the event.
      TargetLandVm.Level = 10;
      TargetLandVm.Lv = targetLv;
      TargetLandVm.IsFriend =true;
      TargetLandVm.FactionShortName = shortName;

      RemainTimeSpan = GameUtils.SecondFormat(totalSecond);
      
      View.Show();
    }

    public string RemainTimeSpan
    {
      get { return _remainTimeSpan; }
      set { this.SetProperty<string>(ref _remainTimeSpan, value, "RemainTimeSpan"); }
    }

    public void 出征()
    {
      var selectedAnimalList = new List<ObjectId>();
      foreach (SLGAnimalItemViewModel vm in AnimalList)
      {
        if (vm.Selected && !vm.Busy)
        {
          selectedAnimalList.Add(vm.Id);
        }
      }
      
      // Logs each selected id and then the soldier count before anything is checked.
      selectedAnimalList.ForEach(p => { Debug.LogFormat("武将:" + p.ToString());});

      Debug.LogFormat("士兵:" + realSoldier.ToString());

      // With nothing selected, a message is shown and no request is sent.
      if (selectedAnimalList.Count <= 0)
      {
        视图_冒泡消息.ShowMessage("请至少选择一个武将");
        return;
      }

      ObjectId[] animalIds = selectedAnimalList.ToArray();


      // Arguments go in this order: target, formation action, unit ids, soldier count. realSoldier
      // is the value last passed to OnSoldierBarChanged, not SoldierBar itself.
      NetworkFactory.SendOperationEvent(OperationEventCode.SLG_确认出征设置, targetLv, formationAction,
        animalIds, realSoldier
      );

      View.Hide();
    }

    public void 点击目标坐标()
    {
    }

    protected override void OnStart()
    {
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
    /// <summary>
    /// Changed only in OnSoldierBarChanged; it holds the whole-number soldier count sent by 出征.
    /// </summary>
    private int realSoldier;

    private string _remainTimeSpan;
    private string _soldierSelected;

    public string SoldierSelected
    {
      get { return _soldierSelected; }
      set { this.SetProperty<string>(ref _soldierSelected, value, "SoldierSelected"); }
    }

    private float _soldierBar;

    public float SoldierBar
    {
      get { return _soldierBar; }
      set { this.SetProperty<float>(ref _soldierBar, value, "SoldierBar"); }
    }

    private int _soldierBarMin;

    public int SoldierBarMin
    {
      get { return _soldierBarMin; }
      set { this.SetProperty<int>(ref _soldierBarMin, value, "SoldierBarMin"); }
    }

    private int _soldierBarMax;

    public int SoldierBarMax
    {
      get { return _soldierBarMax; }
      set { this.SetProperty<int>(ref _soldierBarMax, value, "SoldierBarMax"); }
    }

    /// <summary>
    /// Floors the slider value and rebuilds the label. For example, v = 123.7 with SoldierBarMax
    /// 500 gives realSoldier 123 and the label "123/500".
    /// </summary>
    public void OnSoldierBarChanged(float v)
    {
      realSoldier = (int) Math.Floor(v);
      SoldierSelected = realSoldier.ToString() + "/" + SoldierBarMax.ToString();
    }

    /// <summary>
    /// Reads id, type, power, name, busy flag and level from keys 1–6 of one unit entry.
    /// </summary>
    private void AddAnimal(Dictionary<byte, object> dic)
    {
      GameUtils.TryReadDic<ObjectId>(dic, 1, out ObjectId id);
      GameUtils.TryReadDic<short>(dic, 2, out short animalTypeId);
      GameUtils.TryReadDic<int>(dic, 3, out int power);
      GameUtils.TryReadDic<string>(dic, 4, out string name);
      GameUtils.TryReadDic<bool>(dic, 5, out bool isBusy);
      GameUtils.TryReadDic<int>(dic, 6, out int level);

      // Takes the first meta row with a matching type id. If no row matches, the unit is dropped
      // and gets no row.
      AnimalObject animalObject = MetaTable<AnimalObject>.ItemList.FirstOrDefault(p => p.Id == animalTypeId);

      if (animalObject == null)
      {
        return;
      }

      SLGAnimalItemViewModel vm = new SLGAnimalItemViewModel();
      vm.Id = id;
      vm.Name = name;
      vm.Power = power;
      vm.Busy = isBusy;
      vm.Level = level;
      vm.Sprite = animalObject.PrefabModel.IconPrefab;

      if (!vm.Busy)
      {
        // The lambda captures this row's vm, so each command toggles only its own row.
        vm.ClickCommand = new DelegateCommand(() =>
        {
          OnClickAnimal(vm);
        });
      }

      AnimalList.Add(vm);
    }

    private void OnClickAnimal(SLGAnimalItemViewModel vm)
    {
      if (vm.Busy)
      {
        return;
      }

      // Flips the selection. A second click deselects, and 出征 reads the current state.
      vm.Selected = !vm.Selected;
    }
  }
