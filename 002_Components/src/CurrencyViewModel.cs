/*
 * Binding source for crystal and gold amounts, registered as "CurrencyViewModel" in Start and
 * reachable through a static instance set in Awake.
 */
using Components.Events;
using Peppermint.DataBinding;

public class CurrencyViewModel : BindableMonoBehaviour
{
    public static CurrencyViewModel Instance;

    private int _crystal;

    public int Crystal
    {
        get { return _crystal; }
        // SetProperty stores the value and notifies bindings when it changes.
        set { SetProperty(ref _crystal, value); }
    }

    private int _gold;

    public int Gold
    {
        get { return _gold; }
        set { SetProperty(ref _gold, value); }
    }

    void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        BindingHelper.AddSource("CurrencyViewModel", this);
    }

    public void OnCurrencyUpdated(CurrencyUpdated e)
    {
        // Both amounts are copied from the event, and each raises its own change.
        Crystal = e.Crystal;
        Gold = e.Gold;
    }
}
