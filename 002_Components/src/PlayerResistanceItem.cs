/*
 * Fills one row of two UI Text labels, a name and a value, through SetGain.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayerResistanceItem : MonoBehaviour
{
    public Text gainName;
    public Text gainValue;

    public void SetGain(string name, string value)
    {
        this.gainName.text = name;
        this.gainValue.text = value;
    }
}
