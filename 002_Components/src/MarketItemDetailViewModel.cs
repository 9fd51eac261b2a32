/*
 * Bindable view model that shows one market listing. ShowById sets the Id and shows _View.
 * OnResponse fills the bound properties from a detail response, and OnBuyResponse hides the view
 * again. Each property setter goes through SetProperty with its own name, so bindings registered
 * under "MarketItemDetailViewModel" see the change.
 */
using System.Linq;

using Components.Responses;

using Doozy.Engine.UI;

using Hope.Common.Meta;
using Hope.Common.Meta.Model;

using MongoDB.Bson;

using Peppermint.DataBinding;

using TMPro;

using UnityEngine.UI;

/// <summary>
/// 展示Market物品详细内容
/// </summary>
public class MarketItemDetailViewModel : BindableMonoBehaviour
{
    public static MarketItemDetailViewModel Instance;

    private ObjectId _id = ObjectId.Empty;
    public UIView _View;

    #region Properties ViewModel的绑定属性

    public ObjectId Id
    {
        get => this._id;
        set => this.SetProperty(ref this._id, value, "Id");
    }

    private string _name;

    public string Name
    {
        get => this._name;
        set => this.SetProperty(ref this._name, value, "Name");
    }

    private string _desc;

    public string Desc
    {
        get => this._desc;
        set => this.SetProperty(ref this._desc, value, "Desc");
    }

    private string _sprite;

    public string Sprite
    {
        get => this._sprite;
        set => this.SetProperty(ref this._sprite, value, "Sprite");
    }

    private int _sellAmount;

    public int SellAmount
    {
        get => this._sellAmount;
        set => this.SetProperty(ref this._sellAmount, value, "SellAmount");
    }

    private int _sellPrice;

    public int SellPrice
    {
        get => this._sellPrice;
        set => this.SetProperty(ref this._sellPrice, value, "SellPrice");
    }

    #endregion

    private void Awake()
    {
        // Instance holds the most recently awakened component.
        Instance = this;
    }

    // Start is called before the first frame update
    private void Start()
    {
        // Registration happens in Start, after Awake has already set Instance.
        BindingHelper.AddSource("MarketItemDetailViewModel", this);
    }

    private void OnEnable()
    {
    }

    public void OnResponse(GetMarketItemDetailResponse response)
    {
        Id = response.Id;
        // Name, description and icon come from the static PropObject table entry matching
        // PropMetaId. Price and amount come straight from the response.
        PropObject meta = MetaTable<PropObject>.ItemList.FirstOrDefault(p => p.Id == response.PropMetaId);
        Name = meta.Name;
        Desc = meta.Desc;
        Sprite = meta.Icon;
        SellPrice = response.Price;
        SellAmount = response.Amount;
    }

    public void OnBuyResponse(BuyFromMarketResponse response)
    {
        _View.Hide(true);
    }

    public void Buy()
    {
    }

    public void ShowById(ObjectId id)
    {
        Id = id;
        _View.Show(true);
    }
}
