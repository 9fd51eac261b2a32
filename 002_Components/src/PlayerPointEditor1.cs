/*
 * Drives a point-editing panel from a SharedObject. When its value changes, the free-point label
 * is updated and the reset button shows only while the value differs from initPointValue. Enabling
 * the panel calls ResetPanel, which runs UpdatePlayerValue.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Peppermint.DataBinding;
using UnityEngine.Events;
using Object = System.Object;

public class PlayerPointEditor1 : MonoBehaviour
{
    public SharedObject freePoint;
    public Text freePointText;
    public Button backButton;
    public Button saveButton;
    public Button resetButton;

    public ValueEditor hpValueEditor;
    public ValueEditor mpValueEditor;
    public ValueEditor apValueEditor;
    public ValueEditor spValueEditor;

    public Text hpValue;
    public Text mpValue;
    public Text apValue;
    public Text spValue;

    private int initPointValue;


    void Start()
    {
        // Unity runs OnEnable before Start, so the first ResetPanel call happens before this
        // subscription exists.
        freePoint.ValueChanged += FreePointChanged;
        // nameof yields the string "PlayerPointEditor", and the source is registered under that
        // string.
        BindingManager.Instance.AddSource(this, nameof(PlayerPointEditor));
    }

    void OnEnable()
    {
        GameLog.Info("PlayerPointEditor enable");
        ResetPanel();
    }

    void OnDisable()
    {
        GameLog.Info("PlayerPointEditor disable");
    }

    public void ResetPanel()
    {
        //update player
        UpdatePlayerValue();
    }

    private void FreePointChanged(int newFreePointValue)
    {
        GameLog.Info("newFreePointValue changed to " + newFreePointValue);
        freePointText.text = newFreePointValue.ToString();

        // Example: with initPointValue 5, a new value of 3 shows the reset button and calls
        // UpdatePlayerValue; a value of 5 hides the button again.
        if (initPointValue != newFreePointValue)
        {
            GameLog.Info("init value is [{0}],new point is [{1}]", initPointValue, newFreePointValue);
            resetButton.gameObject.SetActive(true);
            UpdatePlayerValue();
        }
        else
        {
            resetButton.gameObject.SetActive(false);
        }
    }

    public void SaveChange()
    {
    }

    private void UpdatePlayerValue()
    {
    }
}
