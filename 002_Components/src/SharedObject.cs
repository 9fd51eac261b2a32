/*
 * Shares one int between components. Assigning SharedValue stores it and raises ValueChanged every
 * time, even when the value is unchanged. Writing sharedValue directly raises nothing.
 */
using UnityEngine;
using UnityEngine.UI;

public class SharedObject : MonoBehaviour
{
    public int sharedValue;
    public event System.Action<int> ValueChanged;

    public int SharedValue
    {
        get => sharedValue;
        set => SetProperty(value);
    }

    protected bool SetProperty(int value)
    {
        sharedValue = value;
        ValueChanged?.Invoke(value);
        return true;
    }
}
