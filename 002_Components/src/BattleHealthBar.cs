/*
 * Drives one UI Image as a bar by setting its tint and its fill amount.
 */
using UnityEngine;
using UnityEngine.UI;

public class BattleHealthBar : MonoBehaviour
{
    public Image BarImage;

    public void SetColor(Color color) {
        BarImage.color = color;
    }

    public void SetValue(float v) {
        BarImage.fillAmount = v;
    }
}
