/*
 * Shows stat-change notices one at a time. ShowMessage formats the difference between two values
 * and queues it. A coroutine started in Awake moves at most one queued message every 0.3 seconds
 * into the bound ItemViewModel list and shows the view. Remove takes an entry back out of that
 * list.
 */
using Peppermint.DataBinding;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class 视图_属性提升提示 : BaseViewModel<视图_属性提升提示>
{
    protected override void Awake()
    {
        base.Awake();
        Debug.LogFormat("视图_属性提升提示 awake");
        StartCoroutine(CheckQueue());
    }

    MEC.CoroutineHandle _coroutineHandle;

    void OnDestroy() {
       
        this.StopAllCoroutines();

    }

    /// <summary>
    /// Works through the static Instance, so an instance must already exist.
    /// </summary>
    public static void Remove(MessageViewModel vm)
    {
        Instance.ItemViewModel.Remove(vm);
    }

    /// <summary>
    /// No message is queued when the old value is 0 or when nothing changed.
    /// </summary>
    public static void ShowMessage(string title,  int oldValue, int newValue, bool percentage = false)
    {
        var value = newValue - oldValue;


        if (oldValue == 0 || value == 0)
        {
            return;
        }

        var valueString = "";
        // In percentage mode the difference is divided by 100. Example: 1500 to 1750 gives 250,
        // shown as "+2.5%"; a difference of -50 gives "-0.5%".
        if (percentage)
        {
            if (value >= 0)
            {
                valueString = "+" + (value / 100f) + "%";
            }
            else
            {
                valueString = (value / 100f) + "%";
            }
        }
        else
        {


            if (value >= 0)
            {
                valueString = "+" + value;
            }
            else
            {
                // A negative number's ToString already includes its minus sign.
                valueString = value.ToString();
            }
        }


        var itemVM = new MessageViewModel(title, valueString);

        Instance._messageQueue.Enqueue(itemVM);
       


    }


    protected override void OnStart()
    {

    }


    private Queue<MessageViewModel> _messageQueue = new Queue<MessageViewModel>();

    /// <summary>
    /// Runs until OnDestroy stops all coroutines. Each 0.3-second tick takes at most one message,
    /// so a burst of messages is shown one after another.
    /// </summary>
    IEnumerator CheckQueue() { 
    
        while (true) {
            yield return new WaitForSeconds(0.3f);

          
            if (_messageQueue.Count > 0) {


                var itemVM = _messageQueue.Dequeue();

                ItemViewModel.Add(itemVM);

                Instance.View.Show();
            }    
           

        }
    
    }


    protected override void OnShowStart()
    {

    }

    protected override void OnShowFinished()
    {

    }
    protected override void OnHideStart()
    {

    }
    protected override void OnHideFinished()
    {

    }


    public ObservableList<MessageViewModel> ItemViewModel { get; set; } = new ObservableList<MessageViewModel>();

    public class MessageViewModel : BindableObject
    {
        public string TitleString { get; }

        public string ValueString { get; }

        public MessageViewModel(string titleString, string valueString)
        {
            this.TitleString = titleString;
            this.ValueString = valueString;
        }
    }
}
