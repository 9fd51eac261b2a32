/*
 * Turns a panel into tabs: Start wires each page button that is a direct child of this object to
 * GoPage, then opens the first page. GoPage hides every page's items, re-enables the buttons,
 * disables the chosen page's button, shows its items, sets the title and raises OnPageChanged with
 * CurrentPage.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Hope.Client
{
    public class PanelTab :UnityEngine.MonoBehaviour
    {
        private readonly Dictionary<UnityEngine.UI.Button, Page> _buttonPageDic = new Dictionary<UnityEngine.UI.Button, Page>();
        [Serializable]
        public class Page
        {
            public string PageName;
            public UnityEngine.UI.Button Btn;
            public List<GameObject> ItemList;
        }

        private void Start()
        {
            foreach (Page page in Pages)
            {
                // Pages whose button is not a direct child of this object get no click handler.
                if (page.Btn.transform.parent.gameObject != this.gameObject)
                {
                    continue;
                }
                //如果找不到按钮对赢页面
                if (!_buttonPageDic.ContainsKey(page.Btn))
                {
                    _buttonPageDic.Add(page.Btn, page);
                    page.Btn.onClick.AddListener(delegate { GoPage(page.PageName); });
                }
            }

            if (Pages.Count > 0)
            {
                GoPage(Pages[0].PageName);
            }
        }

        public List<PanelTab.Page> Pages;
        public UnityEngine.UI.Text TitleText;

        public void OpenPageByName(string pageName)
        {
            GoPage(pageName);
        }

        private void GoPage(string pageName)
        {
            // The name must match a page, because a missing page makes pageItem null and the next
            // lines fail.
            Page pageItem = Pages.FirstOrDefault(p => p.PageName == pageName);
            CurrentPage = pageItem;
            TitleText.text = pageItem.PageName;
            //隐藏所有PAGE
            foreach (Page item in Pages)
            {
                // Buttons are re-enabled only when the selected page has a button of its own.
                if (item.Btn != null && pageItem.Btn != null)
                {
                    item.Btn.interactable = true;
                }

                // Null entries in ItemList are skipped here and logged when the page is shown.
                foreach (GameObject obj in item.ItemList.Where(obj => obj != null))
                {
                    obj.SetActive(false);
                }
            }

            //显示选择PAGE
            if (pageItem.Btn != null)
            {
                pageItem.Btn.interactable = false;
            }


            foreach (GameObject obj in pageItem.ItemList)
            {
                if (obj != null)
                {
                    obj.SetActive(true);
                }
                else
                {
                    GameLog.Info("page content is null {0}", pageItem.PageName);
                }
            }

            OnPageChanged?.Invoke(CurrentPage);
        }

        public Page CurrentPage;
        public Action<Page> OnPageChanged;
    }
}
