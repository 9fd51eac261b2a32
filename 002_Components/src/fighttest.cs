/*
 * Stores the screen resolution at Start and checks it against the current one each frame. It also
 * looks up the objects named worldspace, left box and right box, walking the direct children of
 * each box.
 */
using UnityEngine;
using UnityEngine.UI;

public class fighttest : MonoBehaviour
{
    //保存屏幕分辨率
    Resolution res;

    void Start()
    {
        res = Screen.currentResolution;

        loadCharactors();
    }

    void Update()
    {
        // res is replaced only when width and height both differ from the stored values; a change
        // in one dimension alone leaves it unchanged.
        if (res.width != Screen.currentResolution.width)
        {
            if (res.height != Screen.currentResolution.height)
            {
                res = Screen.currentResolution;
            }
        }
    }

    
    void loadCharactors()
    {
        var worldSpace = GameObject.Find("worldspace");
        
        var chars = new string[]
        {
            "Barbarian Character",
            "Blacksmith Character",
            "Fancy Character",
            "Knight Character",
            "Young Hero Character",
            "Noble Character",
            "Peasant Character",
            "Peasant Character",
            "Peasant Character",
            "Warrior Character",
        };
        //左侧角色展示框
        GameObject leftBox = GameObject.Find("left box");
        // GameObject.Find only returns active objects, so both boxes must exist and be active when
        // Start runs.
        var boxChildCount = leftBox.transform.childCount;
        for (int i = 0; i < boxChildCount; i++)
        {
            leftBox.transform.GetChild(i);
        }

        //右侧角色展示框
        GameObject rightBox = GameObject.Find("right box");
        var rightBoxChildCount = rightBox.transform.childCount;
        for (int i = 0; i < rightBoxChildCount; i++)
        {
            rightBox.transform.GetChild(i);
        }
    }
}
