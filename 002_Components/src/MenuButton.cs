/*
 * Makes a button switch what a menu panel shows, using children of the panel found by name. Awake
 * finds three children of menuPanel by name. ShowUI then hides every child of the contents
 * container and activates this button's uiList. It also leaves this button as the only
 * non-interactable one in the button container and writes Title into the panel title text.
 */
using UnityEngine;
using UnityEngine.Events;
using TMPro;
using UnityEngine.UI;

public class MenuButton : MonoBehaviour
{
    public string Title;
    public GameObject menuPanel;
    public bool addOnclickListener = true;

    public bool isActive;

    public GameObject[] uiList;
    private GameObject ContentContainer;
    private GameObject MenuButtonContainer;
    private GameObject PanelTitle;

    void Awake()
    {
        if (menuPanel == null)
        {
            GameLog.Info("you must set menuPanel : " + this.gameObject.name);
        }

        // Transform.Find only matches these exact names among the direct children of menuPanel. If
        // a child is renamed, Find returns null and reading .gameObject throws.
        ContentContainer = menuPanel.transform.Find("Contents Container").gameObject;
        MenuButtonContainer = menuPanel.transform.Find("Menu Button Container").gameObject;
        PanelTitle = menuPanel.transform.Find("Panel Title").gameObject;

        if (uiList.Length == 0)
        {
            GameLog.Info("you must set at least one item in uiList");
        }
    }

    void Start()
    {
        Button menuButton = this.gameObject.GetComponent<Button>();
    }

    public void ShowUI()
    {
        //hide all content first
        int count = ContentContainer.transform.childCount;
        for (int i = 0; i < count; i++)
        {
            ContentContainer.transform.GetChild(i).gameObject.SetActive(false);
        }

        //show the ui
        for (int i = 0; i < uiList.Length; i++)
        {
            // Activation runs after the hide loop, so uiList entries that are children of Contents
            // Container end up visible while every other child stays hidden.
            uiList[i].SetActive(true);
        }


        //set menu button status
        int menuCount = MenuButtonContainer.transform.childCount;
        for (int i = 0; i < menuCount; i++)
        {
            GameObject menu = MenuButtonContainer.transform.GetChild(i).gameObject;
            Button button = menu.GetComponent<Button>();

            // Turning off interactable on the current button marks it as the selected one; every
            // other button in the container is enabled again.
            if (menu == this.gameObject)
            {
                button.interactable = false;
            }
            else
            {
                button.interactable = true;
            }
        }

        //set title

        if (Title != null)
        {
            PanelTitle.GetComponentInChildren<TMP_Text>().SetText(Title);
        }
    }
}
