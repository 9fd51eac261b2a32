/*
 * Cycles keyboard focus with the Tab key over this object's direct children, in sibling order.
 * Start maps each child index to its GameObject and selects child 0. In Update, a Tab press while
 * something is selected moves the selection to the next child, wrapping to the first.
 */
using System.Collections.Generic;
using UnityEngine.EventSystems;
using UnityEngine;
using System;

public class TabCutPitchOn : MonoBehaviour
{

    EventSystem system;
    Dictionary<int, GameObject> dicObj;
    int index;
    void Start()
    {
        system = EventSystem.current;
        dicObj = new Dictionary<int, GameObject>();
        index = 0;
        //获取component下子级顺序
        for (int i = 0; i < this.transform.childCount; i++)
        {
            // Keys 0 to childCount-1 follow the order at Start; children added later are not
            // included.
            dicObj.Add(i, this.transform.GetChild(i).gameObject);
        }


        // With no children, null is passed and nothing is selected.
        dicObj.TryGetValue(index, out var tarObj);
        system.SetSelectedGameObject(tarObj, new BaseEventData(system));
    }
    void Update()
    {
        //当前GameObject不为null并且按下Tab键
        if (system.currentSelectedGameObject != null && Input.GetKeyDown(KeyCode.Tab))
        {
            //获得cuttenSelectObj
            GameObject tC = system.currentSelectedGameObject;
            foreach (var item in dicObj)
            {
                //比较取自身的下一位
                if (item.Value == tC)
                {
                    // With 3 children, selected child 2 gives index 3, which equals Count and
                    // wraps to 0. The break ends the search at the first match.
                    index = item.Key + 1;
                    if (index == dicObj.Count) index = 0; break;
                }
            }
            // If the selected object is not one of these children, index keeps its previous value
            // and that child is selected again.
            dicObj.TryGetValue(index, out var tarObj);
            
            system.SetSelectedGameObject(tarObj, new BaseEventData(system));
        }
    }
}
