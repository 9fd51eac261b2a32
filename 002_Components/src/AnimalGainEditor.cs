/*
 * Point-allocation editor for one pet's gain attributes. Setup loads saved points and base values
 * into each ItemViewModel in ItemList, and OnClickUp and OnClickDown move points one at a time.
 * Every change to an item's CurrentPoint recomputes its displayed value and calls back through the
 * static Instance to refresh all buttons and the save flag. SavePoint sends only the points added
 * since the last Setup, ResetPoint asks the server to reset them, and CancelSavePoint rolls local
 * edits back to the saved state.
 */
using System.Collections.Generic;
using System.Linq;
using Hope.Common;
using Hope.Common.Code;
using Hope.Common.Meta;
using Hope.Common.Meta.Model;
using Hope.Common.Model;
using Peppermint.DataBinding;
using MongoDB.Bson;
using UnityEngine;
using DG.Tweening;

public class AnimalGainEditor : BindableMonoBehaviour
{
    /// <summary>
    /// Bound row for one GainObject: BasePoint and BaseValue are the saved state, and CurrentPoint
    /// is the edited one.
    /// </summary>
    public class ItemViewModel : BindableObject
    {
        public GainObject Meta;
        public ItemViewModel(GainObject meta, int basePoint, float baseValue)
        {
            Meta = meta;
            Name = meta.Name;
            BasePoint = basePoint;
            BaseValue = baseValue;
            ShowUp = false;
            ShowDown = false;
        }

        private string _name;

        public string Name
        {
            get => _name;
            set { SetProperty(ref _name, value); }
        }
        
        private int _basePoint;

        public int BasePoint
        {
            get => _basePoint;
            set { SetProperty(ref _basePoint, value); }
        }

        private float _baseValue;

        public float BaseValue
        {
            get => _baseValue;
            set { SetProperty(ref _baseValue, value); }
        }
        
        private int _currentPoint;

        public int CurrentPoint
        {
            get => _currentPoint;
            set
            {
                SetProperty(ref _currentPoint, value);
                // The setter recomputes even when SetProperty sees an equal value, since its
                // result is not checked. Example: CurrentPoint 5, BasePoint 3 and WorthValue 0.5
                // give valueCurrent 1.
                var valueCurrent = (CurrentPoint - BasePoint) * WorthValue;
                if (Meta.ShowType == "百分比")
                {
                    // Percent display: with valueCurrent 1 and BaseValue 20, per = (100 + 20) /
                    // 100 = 1.2, shown as "1.2%".
                    var per = (valueCurrent * 100 + BaseValue) / 100;
                    CurrentValue = per.ToString() + "%";
                }
                else
                {
                    // Plain display: with the same numbers, 1 + 20 shows "21".
                    CurrentValue = (valueCurrent + BaseValue).ToString();
                }
                
                // Goes through the static Instance, so the editor's Awake must already have run.
                Instance.UpdateAllButton();
            }
        }

        public void UpdateButton()
        {
            // Down is offered only above the saved points, so edits cannot drop below what is
            // stored.
            if ((CurrentPoint - BasePoint) > 0 )
            {
                ShowDown = true;
            }
            else
            {
                ShowDown = false;
            }
        }

        public void Reset()
        {
            CurrentPoint = BasePoint;
        }
        
        private string _currentValue;

        public string CurrentValue
        {
            get => _currentValue;
            set { SetProperty(ref _currentValue, value); }
        }

        private ICommand _upCommand;

        public ICommand UpCommand
        {
            get => _upCommand;
            set { SetProperty(ref _upCommand, value); }
        }
        
        private ICommand _downCommand;

        public ICommand DownCommand
        {
            get => _downCommand;
            set { SetProperty(ref _downCommand, value); }
        }

        private bool _showUp;

        public bool ShowUp
        {
            get => _showUp;
            set { SetProperty(ref _showUp, value); }
        }

        private bool _showDown;

        public bool ShowDown
        {
            get => _showDown;
            set { SetProperty(ref _showDown, value); }
        }
        
        private float _worthValue;

        public float WorthValue
        {
            get => _worthValue;
            set { SetProperty(ref _worthValue, value); }
        }
    }

    public ObservableList<ItemViewModel> 法术属性 { get; set; } = new ObservableList<ItemViewModel>();
    public ObservableList<ItemViewModel> 物理属性 { get; set; } = new ObservableList<ItemViewModel>();

    public List<ItemViewModel> ItemList = new List<ItemViewModel>();

    public static AnimalGainEditor Instance;
    private int _totalPoint;

    public int TotalPoint
    {
        get => _totalPoint;
        set { SetProperty(ref _totalPoint, value); }
    }
    
    private int _usedPoint;

    public int UsedPoint
    {
        get => _usedPoint;
        set { SetProperty(ref _usedPoint, value); }
    }
    
    private int _currentPoint;

    public int CurrentPoint
    {
        get => _currentPoint;
        set
        {
            SetProperty(ref _currentPoint, value);
        }
    }
    
    private bool _showSaveButton;

    public bool ShowSaveButton
    {
        get => _showSaveButton;
        set { SetProperty(ref _showSaveButton, value); }
    }
    
    Dictionary<byte,byte> ChangedDic = new Dictionary<byte, byte>();
    public ObjectId AnimalId = ObjectId.Empty;
    void Awake()
    {
        Instance = this;
        SetUpByCategory(物理属性,"物理属性");
        SetUpByCategory(法术属性,"法术属性");
    }

    void Start()
    {
        BindingHelper.AddSource("AnimalGainEditor", this);
    }
    
    public void Setup(ObjectId id,int totalPoint,Dictionary<byte,byte> pointDic,List<IntItem> gains)
    {
        AnimalId = id;
        foreach (var item in ItemList)
        {
            // Every row is zeroed first so rows missing from the new data do not keep the previous
            // pet's values.
            item.BasePoint = 0;
            item.BaseValue = 0;
            item.CurrentPoint = 0;
        }

        TotalPoint = totalPoint;
        UsedPoint = 0;
        CurrentPoint = 0;
        // Example: pointDic {1:3, 2:2} gives UsedPoint = CurrentPoint = 5, so the save button
        // starts hidden.
        foreach (var item in pointDic)
        {
            UsedPoint += item.Value;
            CurrentPoint += item.Value;
        }

        foreach(var item in gains)
        {
            var old = ItemList.FirstOrDefault(p => p.Meta.Id == item.Id);
            if (old != null)
            {
                old.BaseValue = item.V;
                old.CurrentPoint = 0;
            }
        }
        
        foreach (var item in pointDic)
        {
            var old = ItemList.FirstOrDefault(p => p.Meta.Id == item.Key);
            if (old != null)
            {
                old.BasePoint = item.Value;
                // Setting CurrentPoint equal to BasePoint leaves zero pending points, so row 1
                // shows its base value with Down hidden.
                old.CurrentPoint = old.BasePoint;
            }
        }
        UpdateAllButton();
    }
    
    public void ResetPoint()
    {
        // Only sends the request; local points are left unchanged.
        NetworkFactory.SendOperation(OperationCode.AnimalResetGainPoint,AnimalId);
    }
    public void SavePoint()
    {
        ChangedDic.Clear();
        foreach (var item in ItemList)
        {
             var dif = item.CurrentPoint - item.BasePoint;
             if (dif > 0)
             {
                 // Only positive differences are sent. Each Meta.Id must be unique in ItemList,
                 // because Dictionary.Add throws on a repeated key.
                 ChangedDic.Add(item.Meta.Id,(byte)dif);
             }
        }

        foreach (var item in ChangedDic)
        {
            UnityEngine.Debug.LogFormat("key={0},v={1}",item.Key,item.Value);
        }
        
        // Local state is not changed here; BasePoint stays as it is until Setup runs again.
        NetworkFactory.SendOperation(OperationCode.AnimalSavePoint,AnimalId,ChangedDic);
    }

    public void CancelSavePoint()
    {
        foreach (var item in ItemList)
        {
            // Each Reset sets CurrentPoint back to BasePoint, which refreshes all buttons once per
            // row.
            item.Reset();
        }
        
        // The editor total is restored separately, then buttons are refreshed once more with the
        // matching totals.
        CurrentPoint = UsedPoint;
        UpdateAllButton();
    }
    
    void SetUpByCategory(ObservableList<ItemViewModel> vmlist, string category)
    {
        vmlist.Clear();
        Debug.LogFormat("=== set category for {0}",category);
    }

    void UpdateAllButton()
    {
        foreach (var item in ItemList)
        {
            item.UpdateButton();
        }

        // Example: UsedPoint 5 and CurrentPoint 6 mean one unsaved point, so Save is shown.
        if (CurrentPoint > UsedPoint)
        {
            ShowSaveButton = true;
        }
        else
        {
            ShowSaveButton = false;
        }
    }
    void OnClickUp(ItemViewModel vm)
    {
        // The editor total changes first because the row setter calls UpdateAllButton, which
        // compares this total with UsedPoint.
        CurrentPoint++;
        vm.CurrentPoint ++;
    }

    public void OnClickDown(ItemViewModel vm)
    {
        // Same order as OnClickUp, for the same reason.
        CurrentPoint--;
        vm.CurrentPoint--;
    }
}
