/*
 * Collects the MenuButtons under its Menu Button Container so callers can open one by its Title.
 * The panel can also be hidden, which destroys it when autoDestory is set. The four show and hide
 * hooks have no statements.
 */
using UnityEngine;
using UnityEngine.UI;

public class MenuPanel : MonoBehaviour
{
    public bool autoDestory = true;
    private MenuButton[] menuButtonList;

    void Awake()
    {
        GameObject btnContainer = this.gameObject.transform.Find("Menu Button Container").gameObject;
        // GetComponentsInChildren skips inactive objects by default, so a button that is inactive
        // at Awake can never be found by title.
        this.menuButtonList = btnContainer.GetComponentsInChildren<MenuButton>();
        foreach (MenuButton mbtn in this.menuButtonList)
        {
            GameLog.Info("found menuButton " + mbtn.Title);
        }
    }

    public void ShowUIEByTitle(string title)
    {
        foreach (MenuButton mbtn in this.menuButtonList)
        {
            if (mbtn.Title == title)
            {
                mbtn.ShowUI();
                return;
            }
        }
    }

    public void HideUIE()
    {
        if (autoDestory)
        {
            Destroy(this.gameObject);
        }
    }

    public void OnShowStart()
    {
    }

    public void OnShowEnd()
    {
    }

    public void OnHideStart()
    {
    }

    public void OnHideEnd()
    {
    }
}
