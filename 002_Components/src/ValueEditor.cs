/*
 * Edits one stat with plus and minus buttons, drawing on the free-point pool of a
 * PlayerPointEditor. Each plus moves one point from the pool into currentPoint and each minus
 * moves one back. currentPoint never drops below initPoint, and the minus button is visible only
 * while it is above.
 */
using UnityEngine;
using UnityEngine.UI;

public class ValueEditor : MonoBehaviour
{
    public string elementName;
    public int initPoint;
    private int currentPoint;

    public Text elementNameText;
    public Text pointText;
    public Text valueText;
    public Button addButton;
    public Button subButton;

    public PlayerPointEditor playerPointEditor;

    void Awake()
    {
        elementNameText.text = elementName;
        currentPoint = initPoint;
        pointText.text = initPoint.ToString();

        addButton.onClick.AddListener(OnClickAdd);
        subButton.onClick.AddListener(OnClickSub);

        UpdateSubButtonStatus();
    }

    /// <summary>
    /// Unity also calls a parameterless Reset in the editor when the component is added or reset
    /// from the Inspector.
    /// </summary>
    public void Reset()
    {
        currentPoint = initPoint;
        pointText.text = currentPoint.ToString();
        UpdateSubButtonStatus();
    }

    public void Reset(int newValue)
    {
        // Moving initPoint as well makes PointAdded 0 and hides the minus button, so points added
        // earlier can no longer be taken back.
        currentPoint = initPoint = newValue;
        pointText.text = currentPoint.ToString();
        UpdateSubButtonStatus();
    }

    public void OnClickAdd()
    {
        // Example: with initPoint 5 and FreePoint 2, a click gives currentPoint 6 and FreePoint 1.
        // With FreePoint 0 the click does nothing.
        if (playerPointEditor.FreePoint < 1)
        {
            return;
        }

        currentPoint++;
        pointText.text = currentPoint.ToString();

        GameLog.Info("click add " + playerPointEditor.FreePoint);
        GameLog.Info("currentPoint is " + currentPoint);

        UpdateSubButtonStatus();
        playerPointEditor.FreePoint = playerPointEditor.FreePoint - 1;
    }

    public void OnClickSub()
    {
        if (currentPoint <= initPoint)
        {
            return;
        }

        currentPoint--;
        pointText.text = currentPoint.ToString();

        GameLog.Info("click sub " + playerPointEditor.FreePoint);

        UpdateSubButtonStatus();
        playerPointEditor.FreePoint = playerPointEditor.FreePoint + 1;
    }


    private void UpdateSubButtonStatus()
    {
        if (currentPoint > initPoint)
        {
            subButton.gameObject.SetActive(true);
        }
        else
        {
            subButton.gameObject.SetActive(false);
        }
    }

    public int PointAdded => (currentPoint - initPoint);

    public int CurrentPoint
    {
        get
        {
            GameLog.Info("try to get the current point is " + currentPoint);
            return currentPoint;
        }
    }
}
