/*
 * Countdown display shown through a Doozy UIView. StartTimer resets the count, shows the view and
 * lowers the Text by one each second, then hides the view at zero. A BattleEndMessage received
 * while the component is enabled stops the countdown early.
 */
using System.Collections;
using System.Collections.Generic;
using Doozy.Engine.UI;
using UnityEngine;
using UnityEngine.UI;

public class BattleTimer : MonoBehaviour
{
    public static BattleTimer Instance;

    private void Awake()
    {
        Instance = this;
    }


    private void OnEnable()
    {
        Doozy.Engine.Message.AddListener<BattleEndMessage>(OnMMEvent);
    }


    void OnDisable()
    {
        Doozy.Engine.Message.RemoveListener<BattleEndMessage>(OnMMEvent);
    }


    void OnMMEvent(BattleEndMessage obj)
    {
        StopTimer();
    }

    

    public Text _Text;
    public UIView _View;

    private int second;

  

    public void StartTimer(int second)
    {
        // StopAllCoroutines ends every coroutine on this component, so a restart never leaves two
        // countdowns running.
        StopTimer();
        this.second = second;

        UpdateUi();
        _View.Show(true);
        StartCoroutine(CountDown());
    }


    public void StopTimer()
    {
        Debug.LogFormat("--- stop timer");
        StopAllCoroutines();
        _View.Hide(true);
    }


    private IEnumerator CountDown()
    {
        // A start value of 0 or less skips the loop and hides the view at once. Starting from 3,
        // the text shows 3, 2, 1, 0 one second apart.
        while (second > 0)
        {
            yield return new WaitForSeconds(1);
            second--;
            UpdateUi();
        }
        StopTimer();
    }


    void UpdateUi()
    {
        _Text.text = second.ToString();
    }
}
