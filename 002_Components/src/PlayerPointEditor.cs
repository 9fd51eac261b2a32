/*
 * Holds the pool of unspent points that child ValueEditor components take from and give back to.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PlayerPointEditor : MonoBehaviour
{
    [SerializeField] private int freePoint;
    private Dictionary<byte, int> itemValueDic;

    private ValueEditor[] itemEditors;
    public MenuPanel menuPanel;
    public Text freePointText;


    void Awake()
    {
        // By default only active child ValueEditors are collected.
        itemEditors = this.gameObject.GetComponentsInChildren<ValueEditor>();
        GameLog.Info("player point editor awake ...............");
    }

    void Start()
    {
    }

    public int FreePoint
    {
        get => freePoint;
        // Every write also refreshes freePointText, so each ValueEditor click shows the new pool
        // at once.
        set
        {
            freePoint = value;
            freePointText.text = value.ToString();
        }
    }

    public void SaveChange()
    {
        GameLog.Info("start save change");
        
    }
}
