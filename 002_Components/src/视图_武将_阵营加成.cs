/*
 * Lists the AnimalObject metas by country, with a bonus value for each country and a star and
 * amount per item from the server. OnStart builds one ItemViewModel per distinct meta Id, in
 * ascending Quality, and files it into one of four lists by Country. OnShowStart requests
 * Code_142_CampBonusInfo. The reply reaches the listener registered in OnEnable, which sets the
 * four bonus properties and updates items through the shared _viewModels dictionary.
 */
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using ExitGames.Client.Photon;
using Peppermint.DataBinding;
using UnityEngine;
using Hope.Common.Meta.Model;
using Hope.Common.Code;

public class 视图_武将_阵营加成 : BaseViewModel<视图_武将_阵营加成>
{
    public class ItemViewModel : BindableObject
    {
        public AnimalObject Meta;

        private string _sprite;
        private AnimalQualityTypeCode _quality;
        private bool _showStarAmount;
        private int _star;
        private float _amount;

        public ItemViewModel(AnimalObject meta)
        {
            Meta = meta;
            Sprite = meta.PrefabModel.IconPrefab;
            Quality = meta.Quality;
            Star = 0;
            Amount = 0;
        }

        /// <summary>
        /// Called on every item before a reply is applied, so items the reply does not mention drop
        /// back to zero star, zero amount and a hidden star display instead of keeping old values.
        /// </summary>
        public void Reset()
        {
            Star = 0;
            Amount = 0;
            ShowStarAmount = false;
        }

        public string Sprite
        {
            get => _sprite;
            set => SetProperty(ref _sprite, value, false);
        }

        public AnimalQualityTypeCode Quality
        {
            get => _quality;
            set => SetProperty(ref _quality, value, false);
        }

        public bool ShowStarAmount
        {
            get => _showStarAmount;
            set => SetProperty(ref _showStarAmount, value, false);
        }

        public int Star
        {
            get => _star;
            set => SetProperty(ref _star, value, false);
        }

        public float Amount
        {
            get => _amount;
            set => SetProperty(ref _amount, value, false);
        }
    }

    private Color _魏颜色;
    private Color _蜀颜色;
    private Color _吴颜色;
    private Color _群颜色;
    private float _魏加成;
    private float _蜀加成;
    private float _吴加成;
    private float _群加成;

    public Color 魏颜色
    {
        get => _魏颜色;
        set => SetProperty(ref _魏颜色, value);
    }

    public Color 蜀颜色
    {
        get => _蜀颜色;
        set => SetProperty(ref _蜀颜色, value);
    }

    public Color 吴颜色
    {
        get => _吴颜色;
        set => SetProperty(ref _吴颜色, value);
    }

    public Color 群颜色
    {
        get => _群颜色;
        set => SetProperty(ref _群颜色, value);
    }

    public float 魏加成
    {
        get => _魏加成;
        set => SetProperty(ref _魏加成, value);
    }

    public float 蜀加成
    {
        get => _蜀加成;
        set => SetProperty(ref _蜀加成, value);
    }

    public float 吴加成
    {
        get => _吴加成;
        set => SetProperty(ref _吴加成, value);
    }

    public float 群加成
    {
        get => _群加成;
        set => SetProperty(ref _群加成, value);
    }

    public ObservableList<ItemViewModel> 魏国列表 { get; set; } = new();
    public ObservableList<ItemViewModel> 蜀国列表 { get; set; } = new();
    public ObservableList<ItemViewModel> 吴国列表 { get; set; } = new();
    public ObservableList<ItemViewModel> 群雄列表 { get; set; } = new();

    /// <summary>
    /// Keyed by meta Id, so the reply handler can find an item directly, and AddItem also uses it
    /// to reject repeats. It holds the same instances as the four lists, so an update made through
    /// it shows in the bound list.
    /// </summary>
    private Dictionary<int, ItemViewModel> _viewModels = new();

    private void OnEnable()
    {
        NetworkFactory.AddSubEventListener(SubEventCode.Code_142_CampBonusInfo, 武将_阵营加成);
    }

    private void OnDisable()
    {
        NetworkFactory.RemoveSubEventListener(SubEventCode.Code_142_CampBonusInfo, 武将_阵营加成);
    }

    /// <summary>
    /// Keys 1 to 4 carry per-country integers scaled by 100, and key 5 carries a list of per-item
    /// dictionaries. For example, 1250 under key 1 sets 魏加成 to 12.5.
    /// </summary>
    private void 武将_阵营加成(ExitGames.Client.Photon.EventData response)
    {
        GameUtils.TryReadDic(response.Parameters, 1, out int 魏值);
        GameUtils.TryReadDic(response.Parameters, 2, out int 蜀值);
        GameUtils.TryReadDic(response.Parameters, 3, out int 吴值);
        GameUtils.TryReadDic(response.Parameters, 4, out int 群值);
        GameUtils.TryReadDic(response.Parameters, 5, out IList 武将等级列表);

        魏加成 = 魏值 / 100f;
        蜀加成 = 蜀值 / 100f;
        吴加成 = 吴值 / 100f;
        群加成 = 群值 / 100f;

        foreach (var kv in _viewModels)
        {
            kv.Value.Reset();
        }

        // Each entry holds id (key 1, byte), star (key 2, byte) and amount (key 3, int scaled by
        // 100). Entries whose id has no view model are skipped.
        foreach (Dictionary<byte, object> item in 武将等级列表)
        {
            GameUtils.TryReadDic(item, 1, out byte id);
            GameUtils.TryReadDic(item, 2, out byte star);
            GameUtils.TryReadDic(item, 3, out int amount);

            if (_viewModels.TryGetValue(id, out ItemViewModel vm))
            {
                Debug.LogFormat("-------- {0},{1}", id, star);
                vm.Star = star;
                // The cast keeps the fraction: 350 becomes 3.5, where integer division would give
                // 3.
                vm.Amount = (float)amount / 100;

                // Star 6 or 7 turns the star display on, and star 5 or lower turns it off.
                if (vm.Star > 5)
                {
                    vm.ShowStarAmount = true;
                }
                else
                {
                    vm.ShowStarAmount = false;
                }
            }
        }
    }

    protected override void OnStart()
    {
        // The ascending Quality sort fixes the order in which items appear in each country list.
        foreach (var meta in Hope.Common.Meta.MetaTable<AnimalObject>.ItemList.OrderBy(p => p.Quality).ToList())
        {
            AddItem(meta);
        }

        // If there is no GameManager at start, the four colours stay at Color's default.
        if (GameManager.Instance != null)
        {
            魏颜色 = GameManager.Instance.魏国颜色;
            蜀颜色 = GameManager.Instance.蜀国颜色;
            吴颜色 = GameManager.Instance.吴国颜色;
            群颜色 = GameManager.Instance.群雄颜色;
        }
    }

    /// <summary>
    /// Null metas and repeated Ids are ignored, so the first meta for an Id wins. A meta whose
    /// Country is not Wu, Shu, Wei or Other still gets reply updates through _viewModels but
    /// appears in no list.
    /// </summary>
    void AddItem(AnimalObject meta)
    {
        if (meta is null)
            return;

        ItemViewModel vm = new ItemViewModel(meta);

        if (_viewModels.ContainsKey(meta.Id)) {
            return;
        }

        _viewModels.Add(meta.Id, vm);

        if (meta.Country == CountryTypeCode.Wu)
        {
            吴国列表.Add(vm);
        }
        else if (meta.Country == CountryTypeCode.Shu)
        {
            蜀国列表.Add(vm);
        }
        else if (meta.Country == CountryTypeCode.Wei)
        {
            魏国列表.Add(vm);
        }
        else if (meta.Country == CountryTypeCode.Other)
        {
            群雄列表.Add(vm);
        }
    }

    protected override void OnShowStart()
    {
        // Every show asks the server again, and the displayed values change only when the reply
        // arrives.
        NetworkFactory.SendOperationEvent(OperationEventCode.Code_142_CampBonusInfo);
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
}
