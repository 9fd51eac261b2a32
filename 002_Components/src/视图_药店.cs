/*
 * Runs a shop screen for one seller. On start it builds one list entry for each shop metadata row
 * whose SellerName matches, and it looks up the NPC with that name. Clicking an entry selects only
 * that entry and copies its fields into the detail properties. It then sets the quantity to 1 and
 * loads the entry's unit price. The add and reduce commands and the text field change the
 * quantity, which is clamped to 1..Amount, and each change recomputes TotalPrice. While enabled,
 * the view listens for a map event and for hero movement, and it loads the "其他"/"default" graph
 * node if it is visible and the hero leaves the seller's map or moves too far away.
 */
using System;
using System.Linq;
using ExitGames.Client.Photon;
using Hope.Common.Code;
using Hope.Common.Meta;
using Hope.Common.Meta.Model;
using Hope.Common.Model;
using Peppermint.DataBinding;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;


    public class 视图_药店 : BaseViewModel<视图_药店>
    {
        /// <summary>
        /// Each subscription here has a matching removal in OnDisable, so both handlers fire only
        /// while the component is enabled.
        /// </summary>
        void OnEnable()
        {
            NetworkFactory.AddSubEventListener(SubEventCode.提示_打开药店, On加载地图);
            HeroManager.OnHeroPositionChanged += OnHeroPositionChanged;
        }
        void OnDisable()
        {
            NetworkFactory.RemoveSubEventListener(SubEventCode.提示_打开药店, On加载地图);
            HeroManager.OnHeroPositionChanged -= OnHeroPositionChanged;
        }
        void OnHeroPositionChanged(Hope.Common.Model.Vector p)
        {
            // The test is per axis, so the allowed area is a square rather than a circle. With the
            // seller at (100,100), a hero at (104,100) stays, while a hero at (105,100) or
            // (100,95) triggers the node load. It reads the seller found in OnStart.
            if (Math.Abs(p.X - seller.Position.X) >= 5 || Math.Abs(p.Y - seller.Position.Y) >= 5)
            {
                if (View.IsVisible)
                {
                    GraphNodeLoader.LoadNode("其他", "default");
                }
            }
        }
        private void On加载地图(EventData response)
        {
            byte mapId;
            GameUtils.TryReadDic(response.Parameters, 1, out mapId);
            // Any map id other than the seller's map counts as leaving, and even then the node
            // loads only while the view is visible.
            if (mapId != seller.Map.Id)
            {
                if (View.IsVisible)
                {
                    GraphNodeLoader.LoadNode("其他", "default");
                }
            }
        }

        /// <summary>
        /// Matches on PropId rather than the shop row Id, then selects the match exactly as a click
        /// would. If no entry has that PropId, nothing changes.
        /// </summary>
        private void On选中道具_药店(EventData response)
        {
            short propId;
            GameUtils.TryReadDic(response.Parameters, 1, out propId);
            int shopId;
            GameUtils.TryReadDic(response.Parameters, 2, out shopId);
            
            var itemVM = ViewModelList.FirstOrDefault(p => p.PropId == propId);
            if (itemVM != null)
            {
                OnClickItem(itemVM);
            }
        }

        /// <summary>
        /// The shop rows and the seller are both filtered by this name in OnStart, so it must be
        /// set before OnStart runs.
        /// </summary>
        public string SellerName;
        private NpcObject seller;
        /// <summary>
        /// This stays false until an entry is selected. SetTotalAmount returns early while it is
        /// false, so the quantity controls do nothing before a selection.
        /// </summary>
        private bool _showRightDetail;

        public bool ShowRightDetail
        {
            get => _showRightDetail;
            set => SetProperty(ref _showRightDetail, value);
        }

        protected void AddOne(ItemViewModel vm)
        {
            // The lambda captures this particular vm, so each entry's click command selects that
            // entry.
            vm.ClickCommand = new DelegateCommand(() => OnClickItem(vm));
            ViewModelList.Add(vm);
        }

        protected void OnClickItem(ItemViewModel vm)
        {
            // Clears every entry first, so exactly one entry is selected after the click.
            foreach (var itemVm in ViewModelList)
            {
                itemVm.Selected = false;
            }

            vm.Selected = true;
            Id = vm.Id;
            PropName = vm.Name;
            Desc = vm.Desc;
            // Amount is the quantity ceiling that SetTotalAmount clamps to, and it is fixed at
            // 99999 here.
            Amount = 99999;
            Sprite = vm.Sprite;
            // Must be set before SetTotalAmount, which ignores calls while the detail panel is
            // hidden.
            ShowRightDetail = true;

            // SetTotalAmount first computes a total with the previous SinglePrice, which gives 0
            // on the first click because Convert.ToInt32 of a null string returns 0.
            // SetSinglePrice then recomputes the total with this entry's price.
            SetTotalAmount(1);
            SetSinglePrice(vm.Price);
        }

        private ICommand _addAmountCommand;

        public ICommand AddAmountCommand
        {
            get { return _addAmountCommand; }
            set { SetProperty(ref _addAmountCommand, value); }
        }


        private ICommand _reduceAmountCommand;

        public ICommand ReduceAmountCommand
        {
            get { return _reduceAmountCommand; }
            set { SetProperty(ref _reduceAmountCommand, value); }
        }


        /// <summary>
        /// The quantity is stored as text because the amount field binds to it. Every reader parses
        /// it with Convert.ToInt32.
        /// </summary>
        private string _totalAmount;

        public string TotalAmount
        {
            get { return _totalAmount; }
            set { SetProperty(ref _totalAmount, value); }
        }

        private string _singlePrice;

        public string SinglePrice
        {
            get { return _singlePrice; }
            set { SetProperty(ref _singlePrice, value); }
        }

        private int _totalPrice;

        public int TotalPrice
        {
            get { return _totalPrice; }
            set { SetProperty(ref _totalPrice, value); }
        }

        private int _amount;

        public int Amount
        {
            get => _amount;
            set => SetProperty(ref _amount, value);
        }

        private int _id;

        public int Id
        {
            get => _id;
            set => SetProperty(ref _id, value);
        }

        private string _propName;

        public string PropName
        {
            get => _propName;
            set => SetProperty(ref _propName, value);
        }

        private string _desc;

        public string Desc
        {
            get => _desc;
            set => SetProperty(ref _desc, value);
        }

        private string _sprite;

        public string Sprite
        {
            get => _sprite;
            set => SetProperty(ref _sprite, value);
        }

        private ICommand _buyCommand;

        public ICommand BuyCommand
        {
            get { return _buyCommand; }
            set { SetProperty(ref _buyCommand, value); }
        }

        /// <summary>
        /// Sends the selected shop row Id, not the PropId, together with the quantity parsed from
        /// TotalAmount.
        /// </summary>
        public virtual void OnClickBuy()
        {
            NetworkFactory.SendOperation(OperationCode.购买店铺道具, new object[] { Id, Convert.ToInt32(TotalAmount) });
        }

        /// <summary>
        /// Each instance is one row of the list, filled from a ShopItemObject when it is
        /// constructed.
        /// </summary>
        public class ItemViewModel : BindableObject
        {
            public ItemViewModel(ShopItemObject meta)
            {
                Id = meta.Id;
                Name = meta.PropMeta.Name;
                Desc = meta.PropMeta.Desc;
                PropId = meta.PropMeta.Id;
                Price = meta.Price;
                // The currency is exposed as the enum member's name.
                CurrencyName = meta.CurrencyType.ToString();
                Sprite = meta.PropMeta.Icon;
            }

            public short PropId;

            private int _id;

            public int Id
            {
                get { return _id; }
                set { SetProperty(ref _id, value, nameof(Id), false); }
            }

            private string _name;

            public string Name
            {
                get { return _name; }
                set { SetProperty(ref _name, value, nameof(Name), false); }
            }

            private string _desc;

            public string Desc
            {
                get { return _desc; }
                set { SetProperty(ref _desc, value, nameof(Desc), false); }
            }

            private string _sprite;

            public string Sprite
            {
                get => _sprite;
                set => SetProperty(ref _sprite, value, nameof(Sprite), false);
            }

            private int _price;

            public int Price
            {
                get { return _price; }
                set { SetProperty(ref _price, value, nameof(Price), false); }
            }

            private bool _selected;

            public bool Selected
            {
                get => _selected;
                set => SetProperty(ref _selected, value, nameof(Selected), false);
            }

            private ICommand _clickCommand;

            public ICommand ClickCommand
            {
                get { return _clickCommand; }
                set { SetProperty(ref _clickCommand, value, nameof(ClickCommand), false); }
            }


            private string _currencyName;

            public string CurrencyName
            {
                get { return _currencyName; }
                set { SetProperty(ref _currencyName, value, nameof(CurrencyName), false); }
            }

            private bool _isUiReady = false;

            public bool IsUiReady
            {
                get { return _isUiReady; }
                set { SetProperty(ref _isUiReady, value, nameof(IsUiReady), false); }
            }
        }


        public ObservableList<ItemViewModel> ViewModelList { get; set; } = new ObservableList<ItemViewModel>();

        /// <summary>
        /// Clears the list and hides the detail panel before rebuilding, so running this again does
        /// not duplicate entries or keep an old selection.
        /// </summary>
        protected override void OnStart()
        {
            AddAmountCommand = new DelegateCommand(OnAddAmount);
            ReduceAmountCommand = new DelegateCommand(OnReduceAmount);
            BuyCommand = new DelegateCommand(OnClickBuy);
            ViewModelList.Clear();
            ShowRightDetail = false;
            foreach (var shopItemObject in MetaTable<ShopItemObject>.ItemList.Where(p=>p.SellerName == SellerName).ToList())
            {
                var vm = new ItemViewModel(shopItemObject);
                AddOne(vm);
            }
            // This is null if no NPC has this name, and the position and map handlers above read
            // its fields.
            seller = MetaTable<NpcObject>.ItemList.FirstOrDefault(p => p.Name == SellerName);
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

        private void SetSinglePrice(int v)
        {
            // Prices of zero or less are shown and multiplied as 1.
            if (v <= 0) v = 1;
            SinglePrice = v.ToString();
            UpdateTotalPrice();
        }

        private void OnAddAmount()
        {
            // An empty field counts as 1 before stepping, so pressing add on an empty field gives
            // 2.
            if (string.IsNullOrEmpty(TotalAmount))
            {
                TotalAmount = "1";
            }

            var v = Convert.ToInt32(TotalAmount);
            v++;
            SetTotalAmount(v);
        }

        private void OnReduceAmount()
        {
            // Reducing from an empty field gives 0, which SetTotalAmount raises back to 1.
            if (string.IsNullOrEmpty(TotalAmount))
            {
                TotalAmount = "1";
            }

            var v = Convert.ToInt32(TotalAmount);
            v--;
            SetTotalAmount(v);
        }

        private void SetTotalAmount(int v)
        {
            if (!ShowRightDetail)
            {
                return;
            }
            
            // Clamps the quantity to 1..Amount: 0 becomes 1, 100000 becomes 99999, and 5 stays 5.
            if (v <= 0) v = 1;
            if (v >= Amount) v = Amount;
            TotalAmount = v.ToString();
            Debug.LogFormat($"this.TotalAmount is {v},{Amount},{TotalAmount}");
            UpdateTotalPrice();
        }

        private void UpdateTotalPrice()
        {
            var amount = Convert.ToInt32(TotalAmount);
            var price = Convert.ToInt32(SinglePrice);
            Debug.LogFormat($"amount={amount},price={price}");
            // TotalPrice is quantity times unit price, e.g. 3 × 25 = 75, computed as long and capped
            // at int.MaxValue.
            TotalPrice = (int)Math.Min((long)amount * price, int.MaxValue);
        }

        /// <summary>
        /// Handles typed input. An empty value becomes 1 and the number then goes through the same
        /// clamp, so typing "0" shows 1.
        /// </summary>
        public void OnAmountValueChanged(string v)
        {
            Debug.LogFormat("value changed to " + v);
            if (string.IsNullOrEmpty(v))
            {
                v = "1";
            }
            var number = Convert.ToInt32(v);
            SetTotalAmount(number);
        }
    }
