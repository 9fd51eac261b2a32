/*
 * A lottery wheel screen view model that talks to the server through NetworkFactory operation
 * events and sub-event listeners, which are added in OnEnable and removed in OnDisable. Each time
 * the view starts showing, it asks for the prize list and the win log. The prize-list reply
 * rebuilds the wheel slots, and the buy buttons send a draw request carrying the AutoBuy flag. A
 * draw result stores the winning slot Id, props and animals, then runs the ShowRing coroutine
 * chain, which steps a highlight around the slots and shows the prizes only when it lands on the
 * winning slot. A separate request and reply pair builds the cumulative-pay award list, and each
 * award's button sends its own claim request.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ExitGames.Client.Photon;
using Hope.Common.Code;
using Hope.Common.Meta;
using Hope.Common.Meta.Model;
using Hope.Common.Model;
using Peppermint.DataBinding;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;

// ReSharper disable once CheckNamespace
public class
    视图_福利抽奖 : BaseViewModel<
    视图_福利抽奖>
{
    /// <summary>
    /// Wheel slots in the order the server listed them; ShowRing indexes this list directly through
    /// nextOne.
    /// </summary>
    public ObservableList<LotteryItemViewModel> LotteryItemList { get; set; } = new ObservableList<LotteryItemViewModel>();

    public ObservableList<ExchangeItemViewModel> ExchangeItemList { get; set; } =
        new ObservableList<ExchangeItemViewModel>();

    /// <summary>
    /// Filled only when a spin stops on the winning slot, with one entry per animal from the last
    /// draw result.
    /// </summary>
    public ObservableList<AnimalItemViewModel> AnimalItemList { get; set; } = new ObservableList<AnimalItemViewModel>();
    /// <summary>
    /// Win log kept newest first by descending Index, in both the full-list handler and the
    /// single-entry handler.
    /// </summary>
    public ObservableList<LotteryLogViewModel> LogList { get; set; } = new ObservableList<LotteryLogViewModel>();

    /// <summary>
    /// Rebuilt from scratch on every cumulative-pay list reply, so it always mirrors the last reply
    /// received.
    /// </summary>
    public ObservableList<视图_充值.TotalPayItemViewModel> TotalPayItemList { get; set; } =
        new ObservableList<视图_充值.TotalPayItemViewModel>();

    private int _totalPay;

    public int TotalPay
    {
        get => _totalPay;
        set => SetProperty(ref _totalPay, value);
    }

    public void 查看累充()
    {
        // Sends no parameters; the reply arrives through On充值_发送抽奖累充列表, which is registered only
        // while the component is enabled.
        NetworkFactory.SendOperationEvent(OperationEventCode.福利_抽奖_累充列表);
    }

    private void On福利_奖池刷新(EventData response)
    {
        // Parameter key 1 holds the pool value that is shown through TotalBonus.
        GameUtils.TryReadDic(response.Parameters, 1, out int bonus);
        TotalBonus = bonus;
    }

    private void On充值_发送抽奖累充列表(EventData response)
    {
        // Reply layout: key 1 is the list of award entries and key 2 is the player's cumulative
        // pay total.
        GameUtils.TryReadDic(response.Parameters, 1, out IList awardNoteList);
        GameUtils.TryReadDic(response.Parameters, 2, out int totalPay);

        TotalPay = totalPay;
        TotalPayItemList.Clear();

        // Each award entry is a byte-keyed dictionary: 1 is the award id, 2 the name, 3 the list
        // of prop id and amount pairs, and 4 the claim status.
        foreach (Dictionary<byte, object> o in awardNoteList)
        {
            GameUtils.TryReadDic(o, 1, out byte awardId);
            GameUtils.TryReadDic(o, 2, out string awardName);
            GameUtils.TryReadDic(o, 3, out IList awardProps);
            GameUtils.TryReadDic(o, 4, out TotalPayItemStatus status);

            var vm = new 视图_充值.TotalPayItemViewModel();
            vm.AwardId = awardId;
            vm.Status = status;
            vm.AwardName = awardName;

            foreach (IntIntItem item in awardProps)
            {
                var itemViewModel = new 视图_充值.PropItemViewModel();
                // Looks up the prop's metadata by Id with a linear scan of the metadata table; a
                // pair whose Id has no metadata is dropped from the award's prop list.
                var meta = MetaTable<PropObject>.ItemList.FirstOrDefault(p => p.Id == item.Id);

                if (meta == null) continue;

                itemViewModel.Sprite = meta.Icon;
                itemViewModel.Amount = item.V;
                // The lambda captures this iteration's meta, so each icon opens the detail view
                // for its own prop.
                itemViewModel.ClickCommand = new DelegateCommand(() =>
                {
                    视图_道具静态详情.Show(meta);
                });
                vm.PropList.Add(itemViewModel);
            }

            // The lambda captures this entry's vm, so each award button claims its own AwardId.
            vm.ClickCommand = new DelegateCommand(() =>
            {
                OnClickReceiveCommand(vm);
            });
            TotalPayItemList.Add(vm);
        }
    }

    private void OnClickReceiveCommand(视图_充值.TotalPayItemViewModel vm)
    {
        Debug.LogFormat("点击领取:"+vm.AwardName);
        // Sends only the award id; the client does not check Status here.
        NetworkFactory.SendOperationEvent(OperationEventCode.福利_抽奖_累充领取, vm.AwardId);
    }
    
    private int _totalBonus;

    public int TotalBonus
    {
        get => _totalBonus;
        set => SetProperty(ref _totalBonus, value);
    }

    private bool _hasPendingItem;

    public bool HasPendingItem
    {
        get => _hasPendingItem;
        set => SetProperty(ref _hasPendingItem, value);
    }

    private bool _free;

    public bool Free
    {
        get => _free;
        set => SetProperty(ref _free, value);
    }

    private int _todayAmount;

    public int TodayAmount
    {
        get => _todayAmount;
        set => SetProperty(ref _todayAmount, value);
    }

    private int _price;

    public int Price
    {
        get => _price;
        set => SetProperty(ref _price, value);
    }

    private int _score;

    public int Score
    {
        get => _score;
        set => SetProperty(ref _score, value);
    }

    private bool _autoBuy;

    public bool AutoBuy
    {
        get => _autoBuy;
        set => SetProperty(ref _autoBuy, value);
    }

    private int _lotteryTokenAmount;

    public int LotteryTokenAmount
    {
        get => _lotteryTokenAmount;
        set => SetProperty(ref _lotteryTokenAmount, value);
    }

    private ICommand _autoBuyCommand;

    public ICommand AutoBuyCommand
    {
        get => _autoBuyCommand;
        set => SetProperty(ref _autoBuyCommand, value);
    }

    private ICommand _buySingleCommand;

    public ICommand BuySingleCommand
    {
        get => _buySingleCommand;
        set => SetProperty(ref _buySingleCommand, value);
    }

    private ICommand _buyTenCommand;

    public ICommand BuyTenCommand
    {
        get => _buyTenCommand;
        set => SetProperty(ref _buyTenCommand, value);
    }


    /// <summary>
    /// Id of the slot the current spin must stop on, taken from the latest draw result; ShowRing
    /// compares it with each slot's Id.
    /// </summary>
    private int _finalLotteryId;

    /// <summary>
    /// Props and animals from the latest draw result, held until ShowRing reaches the winning slot
    /// and reveals them.
    /// </summary>
    List<IntIntItem> _finalProps = new List<IntIntItem>();
    List<IntIntItem> _finalAnimals = new List<IntIntItem>();

    private Stack<short> _animalList = new Stack<short>();

    public ObservableList<AnimalPropItemViewModel> PropListViewModel { get; set; } =
        new ObservableList<AnimalPropItemViewModel>();


    void OnEnable()
    {
        // Single and ten-draw results share one handler because both replies use the same
        // parameter layout. OnDisable removes exactly these delegate pairs, so the two lists must
        // be kept in step.
        NetworkFactory.AddSubEventListener(SubEventCode.福利_抽奖_奖品列表, 福利_抽奖_奖品列表);
        NetworkFactory.AddSubEventListener(SubEventCode.福利_抽奖, 抽奖结果);
        NetworkFactory.AddSubEventListener(SubEventCode.福利_抽奖_十连抽, 抽奖结果);
        NetworkFactory.AddSubEventListener(SubEventCode.福利_抽奖_累充列表, On充值_发送抽奖累充列表);
        NetworkFactory.AddSubEventListener(SubEventCode.福利_抽奖_奖池刷新, On福利_奖池刷新);
        NetworkFactory.AddSubEventListener(SubEventCode.福利_抽奖_中奖记录, On福利_抽奖_中奖记录);
        NetworkFactory.AddSubEventListener(SubEventCode.福利_抽奖_中奖记录_添加, On福利_抽奖_中奖记录_添加);
    }

    void OnDisable()
    {
        NetworkFactory.RemoveSubEventListener(SubEventCode.福利_抽奖_奖品列表, 福利_抽奖_奖品列表);
        NetworkFactory.RemoveSubEventListener(SubEventCode.福利_抽奖, 抽奖结果);
        NetworkFactory.RemoveSubEventListener(SubEventCode.福利_抽奖_十连抽, 抽奖结果);
        NetworkFactory.RemoveSubEventListener(SubEventCode.福利_抽奖_累充列表, On充值_发送抽奖累充列表);
        NetworkFactory.RemoveSubEventListener(SubEventCode.福利_抽奖_奖池刷新, On福利_奖池刷新);
        NetworkFactory.RemoveSubEventListener(SubEventCode.福利_抽奖_中奖记录, On福利_抽奖_中奖记录);
        NetworkFactory.RemoveSubEventListener(SubEventCode.福利_抽奖_中奖记录_添加, On福利_抽奖_中奖记录_添加);
    }


    private void On福利_抽奖_中奖记录_添加(EventData response)
    {
        // Index is the count before the add, so the new line gets the highest index. Example: with
        // indexes 0, 1 and 2 present, the new line gets 3, and the sort orders the list 3, 2, 1,
        // 0, which puts it on top.
        GameUtils.TryReadDic(response.Parameters, 1, out string log);
        var logVM = new LotteryLogViewModel();
        logVM.Log = log;
        logVM.Index = LogList.Count;
        LogList.Add(logVM);
        LogList.Sort((x, y) => y.Index.CompareTo(x.Index));
    }

    private void On福利_抽奖_中奖记录(EventData response)
    {
        LogList.Clear();
        // A missing or null list is replaced by an empty one, so the log is simply left cleared.
        if (!GameUtils.TryReadDic(response.Parameters, 1, out IList log) || log == null)
            log = new List<object>();
        // Inserting each line at position 0 reverses the server's order, so the server's last line
        // ends up first. The first line gets Index 0 and the last gets n-1, which matches the
        // descending sort used when single lines are added.
        foreach (string newLog in log)
        {
            var logVM = new LotteryLogViewModel();
            logVM.Log = newLog;
            logVM.Index = LogList.Count;
            LogList.Insert(0, logVM);
        }
    }

    private void 抽奖结果(EventData response)
    {
        // Reply layout: key 1 is the winning slot Id, key 2 the prop pairs, and key 3 the animal
        // pairs, whose Id is the animal type id.
        GameUtils.TryReadDic(response.Parameters, 1, out int lotteryId);
        GameUtils.TryReadDic(response.Parameters, 2, out IList props);
        GameUtils.TryReadDic(response.Parameters, 3, out IList animalTypeIdList);

        _finalLotteryId = lotteryId;
        Debug.LogFormat("_finalLotteryId is " + _finalLotteryId);

        // Both lists are cleared first so that prizes from an earlier draw are never shown again
        // with this one.
        _finalProps.Clear();
        foreach (IntIntItem item in props)
        {
            Debug.LogFormat("add prop {0},{1}",item.Id,item.V);
            _finalProps.Add(item);
        }

        _finalAnimals.Clear();
        foreach (IntIntItem item in animalTypeIdList)
        {
            _finalAnimals.Add(item);
        }

        // If a new result arrives while a spin is already running, the running chain reveals it
        // instead of a second chain being started.
        if (!lotterying)
        {
            StartCoroutine(ShowRing());
        }
    }

    private void 福利_抽奖_奖品列表(EventData response)
    {
        // Reply layout: 1 price, 2 today's amount, 3 the slot list, 4 the pending-item flag, 5 the
        // free flag.
        GameUtils.TryReadDic(response.Parameters, 1, out int price);
        GameUtils.TryReadDic(response.Parameters, 2, out int todayAmount);
        GameUtils.TryReadDic(response.Parameters, 3, out IList lotteries);
        GameUtils.TryReadDic(response.Parameters, 4, out bool hasPendingItem);
        GameUtils.TryReadDic(response.Parameters, 5, out bool free);

        TodayAmount = todayAmount;
        Price = price;
        // SetProperty reports whether the value changed, as RotationZ relies on. Assigning false
        // first means that a true arriving twice in a row is still applied as a change.
        HasPendingItem = false;
        HasPendingItem = hasPendingItem;
        Free = free;
        
        LotteryItemList.Clear();
        // index is 1-based and still advances for slots that AddLotteryItem drops, so each slot's
        // angle stays tied to its position in the server's list.
        int index = 1;

        foreach (Dictionary<byte, object> o in lotteries)
        {
            GameUtils.TryReadDic(o, 1, out int id);
            GameUtils.TryReadDic(o, 2, out short propTypeId);
            // The angle falls by 36 degrees per slot, starting at 60. Example: index 1 gives 60,
            // index 2 gives 24, index 3 gives -12. Odd and even positions alternate through IsOdd.
            AddLotteryItem(id, propTypeId, GameUtils.IsOdd(index), 60 - 36 * (index - 1));
            index++;
        }
    }


    protected override void OnStart()
    {
        // The commands are created once here, and the buttons bind to these properties.
        AutoBuyCommand = new DelegateCommand(OnClickAutoBuy);
        BuySingleCommand = new DelegateCommand(OnClickBuySingle);
        BuyTenCommand = new DelegateCommand(OnClickTen);
    }

    private void OnClickTen()
    {
        // Ignored while a spin is running, so a second request cannot arrive while a result is
        // still being revealed.
        if (lotterying)
        {
            return;
        }

        // The AutoBuy flag travels as the request parameter; the result comes back through 抽奖结果.
        NetworkFactory.SendOperationEvent(OperationEventCode.福利_抽奖_十连抽, AutoBuy);
    }

    private void OnClickBuySingle()
    {
        if (lotterying)
        {
            return;
        }

        NetworkFactory.SendOperationEvent(OperationEventCode.福利_抽奖, AutoBuy);
    }

    private void OnClickAutoBuy()
    {
        Debug.LogFormat("点击了自动购买 {0}", AutoBuy);
        // Toggles the flag. The new value only takes effect with the next draw request, because it
        // is sent as a parameter.
        if (AutoBuy)
        {
            AutoBuy = false;
        }
        else
        {
            AutoBuy = true;
        }
    }


    protected override void OnShowStart()
    {
        // Both lists are requested again on every show, so stale data from an earlier visit is
        // replaced once the replies arrive.
        NetworkFactory.SendOperationEvent(OperationEventCode.福利_抽奖_奖品列表);
        NetworkFactory.SendOperationEvent(OperationEventCode.福利_抽奖_中奖记录);
    }

    private void AddLotteryItem(int id, int propTypeId, bool isOdd, float rotationZ)
    {
        // A slot whose prop type has no metadata is not added at all, so LotteryItemList can be
        // shorter than the server's list.
        var meta = MetaTable<PropObject>.ItemList
            .FirstOrDefault(p => p.Id == propTypeId);
        if (meta == null) return;
        var itemVM = new LotteryItemViewModel(id, meta, isOdd, rotationZ);
        itemVM.ClickCommand = new DelegateCommand(() =>
        {
            视图_道具静态详情.Show(meta);
        });
        LotteryItemList.Add(itemVM);
    }

    private void AddExchangeItem(int id, int propTypeId, int propAmount, int price, int amount, int totalAmount)
    {
        // Built the same way as a lottery slot: entries without metadata are dropped, the icon
        // opens the prop detail, and the exchange button sends the entry's Id.
        var meta = MetaTable<PropObject>.ItemList
            .FirstOrDefault(p => p.Id == propTypeId);
        if (meta == null) return;

        var vm = new ExchangeItemViewModel(id, meta, propAmount, price, amount, totalAmount);

        vm.ClickCommand = new DelegateCommand(() =>
        {
            视图_道具静态详情.Show(meta);
        });

        vm.ExchangeCommand = new DelegateCommand(() =>
        {
            ClickExchangeItemButton(vm);
        });
        ExchangeItemList.Add(vm);
    }

    private void ClickExchangeItemButton(ExchangeItemViewModel vm)
    {
        // Sends only the exchange entry id; prices and amounts shown on the entry are not sent.
        NetworkFactory.SendOperationEvent(OperationEventCode.福利_抽奖_兑换, vm.Id);
    }


    // ~ OnShowFinished() 在每次对象显示之后完成后执行  Move动画播放完成之后  
    protected override void OnShowFinished()
    {
    }

    // ~ OnHideStart() 在每次对象隐藏之前执行              Move渐隐动画开始播放  
    protected override void OnHideStart()
    {
    }

    // ~ OnHideFinished() 在每次对象隐藏之后在执行        渐隐动画播放完成之后  
    protected override void OnHideFinished()
    {
    }

    private bool _isShowing;

    public bool IsShowing
    {
        get => _isShowing;
        set => SetProperty(ref _isShowing, value);
    }


    /// <summary>
    /// This is the slot index the next spin step will highlight. It is kept within the list's range.
    /// </summary>
    short nextOne = 0; // 接下来停留在第几个位置 

    /// <summary>
    /// Number of steps taken in the current spin. It is reset to 0 when the spin stops, whether it
    /// stops on a match or at the step cap.
    /// </summary>
    int totalCount = 0;

    /// <summary>
    /// Set at the start of every step and cleared only when a spin stops. The buy commands and 抽奖结果
    /// read it to avoid running two chains at once.
    /// </summary>
    private bool lotterying;

    /// <summary>
    /// Spins the highlight one slot every 0.1 s until it stops on the slot whose Id matches the
    /// server's result. Slots are visited from the last index down to 0 and then wrap back to the
    /// last. Only one spin chain runs at a time; the buy
    /// buttons are ignored while lotterying is true.
    /// </summary>
    System.Collections.IEnumerator ShowRing()
    {
        // Each step is its own coroutine started by the previous one, so the flag is set again on
        // every step.
        lotterying = true;
        yield return new WaitForSeconds(0.1f);
        // Only the slot at nextOne stays highlighted; every other slot is cleared first.
        LotteryItemViewModel old = LotteryItemList[nextOne];
        foreach (LotteryItemViewModel lotteryItemViewModel in LotteryItemList)
        {
            lotteryItemViewModel.Selected = false;
        }

        if (old != null)
        {
            old.Selected = true;
        }

        totalCount++;
        // The highlight moves backwards through the slots. Example: from slot 0 the next step goes
        // to the last slot, then the one before it, and so on.
        nextOne--;
        if (nextOne < 0)
        {
            nextOne = (short)(LotteryItemList.Count - 1);
        }

        // The first four steps always continue, so a spin lasts at least five steps before the
        // winning slot is checked.
        if (totalCount < 5)
        {
            StartCoroutine(ShowRing());
        }
        else
        {
            // The check looks at the slot the next step would reach, and that slot is highlighted
            // at once if it matches. Example with 10 slots: steps highlight 0, 9, 8, 7 and 6;
            // after step 5 nextOne is 5, so if slot 5 has the winning Id the spin stops there.
            var cur = LotteryItemList[nextOne];

            if (cur.Id == _finalLotteryId)
            {
                Debug.LogFormat("抽奖结束了 " + nextOne);
                // Resetting to 0 makes every spin start from slot 0, whichever slot the previous
                // spin ended on.
                nextOne = 0;
                totalCount = 0;
                lotterying = false;
                if (old != null)
                {
                    old.Selected = false;
                }

                cur.Selected = true;

                // Props and animals are revealed only in this branch, after the highlight has
                // landed on the winning slot.
                视图_获得道具提示.ShowProps(_finalProps);
                AnimalItemList.Clear();
                foreach (IntIntItem item in _finalAnimals)
                {
                    AnimalItemList.Add(new AnimalItemViewModel(item.Id));
                }
            }
            else if (totalCount >= 100)
            {
                Debug.LogFormat("抽奖结束了");
                nextOne = 0;
                totalCount = 0;
                lotterying = false;
            }
            else
            {
                StartCoroutine(ShowRing());
            }
        }
    }

    /// <summary>
    /// Bindable row for an exchange entry. Name, Desc and Sprite are copied from the prop metadata
    /// once, in the constructor, so later changes to the metadata are not reflected.
    /// </summary>
    public class ExchangeItemViewModel : BindableObject
    {
        public PropObject Meta;

        private string _name;

        private string _desc;

        public int Id;

        private int _exchangePrice;

        private int _propAmount;

        private int _exchangeAmount;

        private int _exchangeTotalAmount;

        private ICommand _clickCommand;

        private ICommand _exchangeCommand;

        private string _sprite;

        public ExchangeItemViewModel(int id, PropObject meta, int propAmount, int price, int amount, int totalAmount)
        {
            Id = id;
            Meta = meta;
            Name = meta.Name;
            Desc = meta.Desc;
            Sprite = meta.Icon;

            ExchangePrice = price;
            ExchangeAmount = amount;
            ExchangeTotalAmount = totalAmount;
            PropAmount = propAmount;
        }

        public String Name
        {
            get => _name;
            set => SetProperty(ref _name, value);
        }

        public String Desc
        {
            get => _desc;
            set => SetProperty(ref _desc, value);
        }

        public int ExchangePrice
        {
            get => _exchangePrice;
            set => SetProperty(ref _exchangePrice, value);
        }

        public int PropAmount
        {
            get => _propAmount;
            set => SetProperty(ref _propAmount, value);
        }

        public int ExchangeAmount
        {
            get => _exchangeAmount;
            set => SetProperty(ref _exchangeAmount, value);
        }

        public int ExchangeTotalAmount
        {
            get => _exchangeTotalAmount;
            set => SetProperty(ref _exchangeTotalAmount, value);
        }

        public ICommand ClickCommand
        {
            get => _clickCommand;
            set => SetProperty(ref _clickCommand, value);
        }

        public ICommand ExchangeCommand
        {
            get => _exchangeCommand;
            set => SetProperty(ref _exchangeCommand, value);
        }

        public string Sprite
        {
            get => _sprite;
            set => SetProperty(ref _sprite, value);
        }
    }

    public class LotteryLogViewModel : BindableObject
    {
        /// <summary>
        /// Sort key for LogList: a higher value means a newer line, as assigned by the log
        /// handlers.
        /// </summary>
        public int Index;
        private string _log;

        public String Log
        {
            get => _log;
            set => SetProperty(ref _log, value);
        }
    }

    /// <summary>
    /// Bindable wheel slot. Id is the server's slot id that ShowRing matches against, and Selected
    /// drives the highlight.
    /// </summary>
    public class LotteryItemViewModel : BindableObject
    {
        public PropObject Meta;
        private string _name;
        private string _desc;
        public int Id;
        public float rotationZ;
        private Quaternion rotation;
        private bool _selected;
        private bool _isOdd;
        private ICommand _clickCommand;
        private string _sprite;

        public LotteryItemViewModel(int id, PropObject meta, bool isOdd, float rotationZ)
        {
            Id = id;
            Meta = meta;
            Name = meta.Name;
            Sprite = meta.Icon;
            IsOdd = isOdd;
            RotationZ = rotationZ;
        }

        public String Name
        {
            get => _name;
            set => SetProperty(ref _name, value);
        }

        public String Desc
        {
            get => _desc;
            set => SetProperty(ref _desc, value);
        }

        public float RotationZ
        {
            get => rotationZ;
            set
            {
                // Rotation is recomputed only when the angle actually changes. Quaternion.Euler(0,
                // 0, z) turns the slot about the Z axis, so setting the same angle again raises no
                // Rotation change.
                if (SetProperty(ref rotationZ, value))
                {
                    var rotation = Quaternion.Euler(0, 0, rotationZ);
                    Rotation = rotation;
                }
            }
        }

        public Quaternion Rotation
        {
            get => rotation;
            set => SetProperty(ref rotation, value);
        }

        public bool Selected
        {
            get => _selected;
            set => SetProperty(ref _selected, value);
        }

        public bool IsOdd
        {
            get => _isOdd;
            set => SetProperty(ref _isOdd, value);
        }

        public ICommand ClickCommand
        {
            get => _clickCommand;
            set => SetProperty(ref _clickCommand, value);
        }

        public string Sprite
        {
            get => _sprite;
            set => SetProperty(ref _sprite, value);
        }
    }

    /// <summary>
    /// Bindable animal reward. If the type id has no metadata, Meta is null and Sprite stays unset.
    /// </summary>
    public class AnimalItemViewModel : BindableObject
    {
        public int Id;
        private string _sprite;
        private int _level;
        public AnimalObject Meta;

        public AnimalItemViewModel(int id)
        {
            Id = id;
            Meta = MetaTable<AnimalObject>.ItemList
                .FirstOrDefault(p => p.Id == id);

            if (Meta != null)
            {
                // The icon comes from the animal's prefab model entry, not from an icon field on
                // the animal itself.
                Sprite = Meta.PrefabModel.IconPrefab;
            }
        }

        public string Sprite
        {
            get => _sprite;
            set => SetProperty(ref _sprite, value);
        }
    }


    private string _animalName;

    public string AnimalName
    {
        get => _animalName;
        set => SetProperty(ref _animalName, value);
    }

    private string _animalDesc;

    public string AnimalDesc
    {
        get => _animalDesc;
        set => SetProperty(ref _animalDesc, value);
    }

    private string _modelName;

    public string ModelName
    {
        get => _modelName;
        set => SetProperty(ref _modelName, value);
    }

    /// <summary>
    /// Metadata from the last SetupAnimal call that found a match; a failed lookup sets it to null.
    /// </summary>
    private AnimalObject _animalMeta;

    public class AnimalPropItemViewModel : BindableObject
    {
        private PropObject _meta;

        /// <summary>
        /// Returns the same instance so a caller can build and set it up in one expression. When
        /// the prop id has no metadata, Name, Amount and Sprite are all left unchanged, including
        /// the passed amount.
        /// </summary>
        public AnimalPropItemViewModel Setup(short propTypeId,int amount)
        {
            _meta = MetaTable<PropObject>.ItemList
                .FirstOrDefault(p => p.Id == propTypeId);
            if(_meta!=null)
            {
                Name = _meta.Name;
                Amount = amount;
                Sprite = _meta.Icon;
            }

            return this;
        }

        private string _sprite;
        private string _name;
        private int _amount;

        public string Sprite
        {
            get => _sprite;
            set => SetProperty(ref _sprite, value);
        }

        public string Name
        {
            get => _name;
            set => SetProperty(ref _name, value);
        }

        public int Amount
        {
            get => _amount;
            set => SetProperty(ref _amount, value);
        }
    }

    public void SetupAnimal(short animalTypeId)
    {
        // On a failed lookup, ModelName, AnimalDesc and AnimalName keep their previous values, but
        // _animalMeta becomes null.
        _animalMeta = MetaTable<AnimalObject>.ItemList.FirstOrDefault(p => p.Id == animalTypeId);
        if (_animalMeta != null)
        {
            ModelName = _animalMeta.PrefabModel.Name;
            // The description shown is the animal's quality value converted to text, not a written
            // description.
            AnimalDesc = _animalMeta.Quality.ToString();
            AnimalName = _animalMeta.AnimalName;
        }
    }
}
