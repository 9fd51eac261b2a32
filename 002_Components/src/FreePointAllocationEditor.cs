/*
 * Drives a panel that spends a pool of free points on four stats (Hp, Mp, Ap, Sp), each with its
 * own nested view model bound through the data-binding library. Every add or reduce moves one
 * point between the pool and a stat, then refreshes the buttons of all four items and recomputes
 * their displayed values. Awake must create the four view models before Setup or Start use them,
 * and Start registers this component as a binding source. Long-touch handlers repeat an add or
 * reduce in a coroutine that speeds up, and the next click ends it.
 */
using UnityEngine;
using Peppermint.DataBinding;
using System;
using Hope.Common.Code;
using System.Collections;
using Components.Player.Scripts;

public class FreePointAllocationEditor : BindableMonoBehaviour
{
    public string DataContextName;

    public ICommand SavePointCommand { get ; set ; }

    /// <summary>
    /// Pool shared by all four items: each Add takes one point and each Reduce returns one, so
    /// between Setup calls the pool plus all points above InitPoint stays constant.
    /// </summary>
    private int freePoint = 100;

    public EditorItemViewModel HpViewModel {get;set;}
    public EditorItemViewModel MpViewModel {get;set;}
    public EditorItemViewModel ApViewModel {get;set;}
    public EditorItemViewModel SpViewModel {get;set;}
    /// <summary>
    /// Seconds of auto-repeat added up by the running coroutine; a positive value tells the click
    /// handlers that the click ends a long touch.
    /// </summary>
    public float LongTouchTime;
    public int FreePoint {
        get { return freePoint; }
        set {
            this.SetProperty(ref freePoint, value);
        }
    }

    /// <summary>
    /// Repeat rate for long touches; it rises by 5 on every repeated step and is kept across
    /// touches, so later touches start faster.
    /// </summary>
    private int AddedCountPerSecond = 10;
    /// <summary>
    /// Per-stat view model: InitPoint is the floor Reduce cannot go below, CurrentPoint is the
    /// allocated total, CurrentValue is the computed stat shown, and the Show flags drive button
    /// visibility.
    /// </summary>
    public class EditorItemViewModel: BindableObject {
        private FreePointAllocationEditor _editor;
        public ICommand AddPoint{
            get {return _addPoint;}
            set{ SetProperty(ref _addPoint, value);}
        }
        public ICommand ReducePoint{
            get {return _reducePoint;}
            set{ SetProperty(ref _reducePoint, value);}
        }
        /// <summary>
        /// These point at the private Add and Reduce so the editor's long-touch coroutine can
        /// repeat them.
        /// </summary>
        public Action AddAction;
        public Action ReduceAction;
        private ICommand _addPoint;
        private ICommand _reducePoint;
        public EditorItemViewModel(FreePointAllocationEditor editor)
        {
            _editor = editor;
            AddPoint = new DelegateCommand(OnClickAddButton);
            ReducePoint = new DelegateCommand(OnClickReduceButton);
            AddAction = Add;
            ReduceAction = Reduce;
        }

        /// <summary>
        /// Makes the given point count the new floor for Reduce, so points held before Setup cannot
        /// be returned to the pool.
        /// </summary>
        public void Setup(int initPoint, int initValue)
        {
            InitValue = initValue;
            CurrentValue = initValue;
            InitPoint = initPoint;
            CurrentPoint = initPoint;
            RefreshBotton();
        }
        private void OnClickAddButton()
        {
            // A positive LongTouchTime means a long touch has just run; the release click stops
            // the repeat and clears the timer instead of adding one more point.
            if (_editor.LongTouchTime > 0)
            {
                _editor.StopAllCoroutines();
                _editor.LongTouchTime = 0;
                return;
            }
            Add();
        }
        private void OnClickReduceButton()
        {
            Debug.LogFormat("{0}", "on click reduce button");
            if (_editor.LongTouchTime > 0)
            {
                _editor.StopAllCoroutines();
                _editor.LongTouchTime = 0;
                return;
            }
            Reduce();
        }
        private bool _showAddButton;
        private bool _showReduceButton;
        

        private void Add()
        {
            // The pool caps allocation; with FreePoint at 0 nothing changes.
            if (_editor.FreePoint > 0)
            {
                CurrentPoint += 1;
                _editor.FreePoint -= 1;
                // All four items are refreshed because a change to the pool can show or hide every
                // Add button.
                _editor.RefreshAllButton();
                _editor.UpdateValue();
            }
        }

        private void Reduce()
        {
            // Points can only be taken back down to InitPoint; for example, InitPoint 5 and
            // CurrentPoint 7 allow two Reduce calls.
            if (CurrentPoint > InitPoint)
            {
                CurrentPoint -= 1;
                _editor.FreePoint += 1;
                _editor.RefreshAllButton();
                _editor.UpdateValue();
            }
        }
        public void RefreshBotton()
        {
            if (_editor.FreePoint > 0)
            {
                ShowAddButton = true;
            }
            else
            {
                ShowAddButton = false;
            }
            if (CurrentPoint > InitPoint)
            {
                ShowReduceButton = true;
            }
            else
            {
                ShowReduceButton = false;
            }
        }

        public bool ShowAddButton
        {
            get { return _showAddButton; }
            set { SetProperty(ref _showAddButton, value); }
        }
        public bool ShowReduceButton
        {
            get { return _showReduceButton; }
            set { SetProperty(ref _showReduceButton, value); }
        }
        private int initValue;
        private int initPoint;
        private int currentValue;
        private int currentPoint;
        public int InitValue
        {
            get { return initValue; }
            set { SetProperty(ref initValue, value); }
        }
        public int InitPoint
        {
            get { return initPoint; }
            set { SetProperty(ref initPoint, value); }
        }
        public int CurrentValue
        {
            get { return currentValue; }
            set { SetProperty(ref currentValue, value); }
        }
        public int CurrentPoint
        {
            get { return currentPoint; }
            set { SetProperty(ref currentPoint, value); }
        }
    }
    void Awake()
    {
        // Created here, before Start and any Setup call, because both dereference all four view
        // models.
        HpViewModel = new EditorItemViewModel(this);
        MpViewModel = new EditorItemViewModel(this);
        ApViewModel = new EditorItemViewModel(this);
        SpViewModel = new EditorItemViewModel(this);
    }
    void Start()
    {
        RefreshAllButton();
        SavePointCommand = new DelegateCommand(SavePoint);
        // Runs after SavePointCommand is assigned, so the command exists when the binding source
        // is added.
        BindingHelper.AddSource(DataContextName, this);
    }
    private void SavePoint()
    {
        // Sends the four CurrentPoint totals, not the amounts added since Setup.
        NetworkFactory.SendOperation(OperationCode.CommitPlayerAttribute, new object[] { HpViewModel.CurrentPoint, MpViewModel.CurrentPoint, ApViewModel.CurrentPoint, SpViewModel.CurrentPoint });
        PlayerViewModel.Instance.Panel.OpenPageByName("属性");
    }
    public void UpdateValue()
    {
        int hp, mp, ap, sp;
        // All four displayed values are recomputed together from the four point totals.
        Hope.Common.Meta.Model.CharacterObject.CalculateAttribute(HpViewModel.CurrentPoint, MpViewModel.CurrentPoint, ApViewModel.CurrentPoint, SpViewModel.CurrentPoint, out hp, out mp, out ap, out sp);
        HpViewModel.CurrentValue = hp;
        MpViewModel.CurrentValue = mp;
        ApViewModel.CurrentValue = ap;
        SpViewModel.CurrentValue = sp;
    }
    public void Setup(int hpPoint, int hpValue, int mpPoint, int mpValue, int apPoint, int apValue, int spPoint, int spValue, int freePoint)
    {
        // FreePoint is set before each item's Setup so RefreshBotton sees the new pool when it
        // decides ShowAddButton.
        FreePoint = freePoint;
        HpViewModel.Setup(hpPoint, hpValue);
        MpViewModel.Setup(mpPoint, mpValue);
        ApViewModel.Setup(apPoint, apValue);
        SpViewModel.Setup(spPoint, spValue);
    }
    public void RefreshAllButton()
    {
        HpViewModel.RefreshBotton();
        MpViewModel.RefreshBotton();
        ApViewModel.RefreshBotton();
        SpViewModel.RefreshBotton();
    }

    IEnumerator UpdateItemViewModel(Action action)
    {
        // Each step raises the rate: 10 becomes 15 for a 1/15 s wait, then 20 for 1/20 s, so
        // holding accelerates. The wait is added to LongTouchTime before yielding, so a click
        // during the first wait already sees a positive time.
        if (AddedCountPerSecond < 2)
        {
            AddedCountPerSecond = 10;
        }
        else
        {
            AddedCountPerSecond += 5;
        }
        float timeSpan = 1f / AddedCountPerSecond;
        LongTouchTime += timeSpan;
        yield return new WaitForSeconds(timeSpan);
        action();
        // The chain restarts itself while the pool has points; once FreePoint reaches 0 it stops
        // and clears LongTouchTime.
        if (FreePoint > 0)
        {
            StartCoroutine(UpdateItemViewModel(action));
        }
        else
        {
            LongTouchTime = 0;
        }
    }
    public void OnLongTouchHpAdd()
    {
        // Stops any repeat already running so that only one long touch drives points at a time.
        StopAllCoroutines();
        StartCoroutine(UpdateItemViewModel(HpViewModel.AddAction));
    }
    public void OnLongTouchHpReduce()
    {
        StopAllCoroutines();
        StartCoroutine(UpdateItemViewModel(HpViewModel.ReduceAction));
    }
    public void OnLongTouchMpAdd()
    {
        StopAllCoroutines();
        StartCoroutine(UpdateItemViewModel(MpViewModel.AddAction));
    }
    public void OnLongTouchMpReduce()
    {
        StopAllCoroutines();
        StartCoroutine(UpdateItemViewModel(MpViewModel.ReduceAction));
    }
    public void OnLongTouchApAdd()
    {
        StopAllCoroutines();
        StartCoroutine(UpdateItemViewModel(ApViewModel.AddAction));
    }
    public void OnLongTouchApReduce()
    {
        StopAllCoroutines();
        StartCoroutine(UpdateItemViewModel(ApViewModel.ReduceAction));
    }
    public void OnLongTouchSpAdd()
    {
        StopAllCoroutines();
        StartCoroutine(UpdateItemViewModel(SpViewModel.AddAction));
    }
    public void OnLongTouchSpReduce()
    {
        StopAllCoroutines();
        StartCoroutine(UpdateItemViewModel(SpViewModel.ReduceAction));
    }
}
