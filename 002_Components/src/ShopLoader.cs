/*
 * A button that opens the static-currency shop view with a shop name and currency type set in the
 * inspector. Each click first resets ShowOtherShopList, sets it to true only when ShowOther is
 * ticked, and then calls ShowShop. LoadShop opens a shop the same way but leaves ShowOtherShopList
 * untouched.
 */
using Hope.Common.Code;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class ShopLoader: MonoBehaviour
{
    public string ShopName;
    public CurrencyTypeCode CurrencyType;
    public bool ShowOther;

    private Button _button;

    private void Awake()
    {
        _button = GetComponent<Button>();
        if(_button == null)
        {
            Debug.LogErrorFormat("ShopLoader 按钮不存在 {0}", gameObject.name);
        }
        else
        {
            _button.onClick.AddListener(OnClick);
        }
    }

    private void OnDestroy()
    {
        _button.onClick.RemoveAllListeners();
    }


    private void OnClick()
    {
        // Reset first, so a true value from an earlier click does not carry over to a shop
        // configured without ShowOther.
        视图_静态货币商店.Instance.ShowOtherShopList = false;
        if (ShowOther)
        {
            视图_静态货币商店.Instance.ShowOtherShopList = true;
        }
        视图_静态货币商店.ShowShop(ShopName, CurrencyType);
    }

    public static void LoadShop(string shopName, CurrencyTypeCode currencyType)
    {
        视图_静态货币商店.ShowShop(shopName, currencyType);
    }

}
