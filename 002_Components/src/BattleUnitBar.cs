/*
 * Sets the fill amounts of two UI Images that show a unit's hp and mp.
 */
using UnityEngine;
using UnityEngine.UI;

public class BattleUnitBar : MonoBehaviour
{
    public Image HpImage;
    public Image MpImage;

    public void SetHp(float v ) {
        HpImage.fillAmount = v;
    }

    public void SetMp(float v) {
        MpImage.fillAmount = v;
    }
}
