/*
 * Exposes two guide settings, ForceClickTarget and Message, as a bindable source registered under
 * its class name. Each setter goes through SetProperty so bound views get a change notification.
 */
using Peppermint.DataBinding;
using UnityEngine;

public class 新手指引 : BindableMonoBehaviour
{
    public static 新手指引 Instance;

    bool _forceClickTarget;//手动操控
    string _message;

    #region UnityMethod

    private void Awake()
    {
        // The last instance to run Awake becomes the static Instance; it is registered as a
        // binding source later, in Start.
        Instance = this;
    }

    private void Start()
    {
        BindingHelper.AddSource(this.GetType().Name, this);
    }
    #endregion

    public bool ForceClickTarget
    {
        get => _forceClickTarget;
        set => SetProperty(ref _forceClickTarget, value, "ForceClickTarget");
    }

    public string Message
    {
        get => _message;
        set => SetProperty(ref _message, value, "Message");
    }
}
