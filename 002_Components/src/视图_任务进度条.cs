/*
 * Shows a countdown progress bar for a timed task and tells the server how the task ended. A start
 * sub-event supplies the duration in whole seconds and the task name, shows the view and runs a
 * coroutine that fills TaskProgress from 0 toward 1. An interrupt sub-event calls StopTask
 * instead. However the view hides, OnHideFinished sends the completed operation if the countdown
 * ran out, and the interrupted operation if it did not.
 */
using System.Collections;
using ExitGames.Client.Photon;
using Hope.Common;
using Hope.Common.Code;
using Peppermint.DataBinding;
using UnityEngine;

public class 视图_任务进度条 : BaseViewModel<视图_任务进度条>
{
    /// <summary>
    /// Invoked by StopTask before it hides the view.
    /// </summary>
    public static System.Action OnTaskStop;

    /// <summary>
    /// Set only when UpdateProgress counts down to zero; OnHideFinished reads it to choose between
    /// the completed and interrupted operations.
    /// </summary>
    bool _taskFinished;

    float _remainSecond;
    float _totalSecond;

    string _taskName;

    public string TaskName
    {
        get { return _taskName; }
        set { SetProperty(ref _taskName, value); }
    }


    float _taskProgress;

    public float TaskProgress
    {
        get => _taskProgress;
        set => SetProperty(ref _taskProgress, value);
    }

    private void OnEnable()
    {
        NetworkFactory.AddSubEventListener(SubEventCode.任务进度条_开始, 任务进度条_开始);
        NetworkFactory.AddSubEventListener(SubEventCode.任务进度条_中断, On任务进度条_结束);
    }

    private void OnDisable()
    {
        NetworkFactory.RemoveSubEventListener(SubEventCode.任务进度条_开始, 任务进度条_开始);
        NetworkFactory.RemoveSubEventListener(SubEventCode.任务进度条_中断, On任务进度条_结束);
    }

    void On任务进度条_结束(EventData response)
    {
        StopTask();
    }

    /// <summary>
    /// Resets the flag and stops any running countdown before reading parameters, so a new start
    /// replaces an old one. If either parameter is missing, it logs an error and never shows the
    /// view.
    /// </summary>
    void 任务进度条_开始(EventData response)
    {
        _taskFinished = false;
        StopAllCoroutines();
        TaskProgress = 0;

        if (!response.Parameters.TryReadDic(1, out byte second))
        {
            Debug.LogErrorFormat($"任务进度条_开始 second error");
            return;
        }

        if (!response.Parameters.TryReadDic(2, out string taskName))
        {
            Debug.LogErrorFormat($"任务进度条_开始 taskName error");
            return;
        }

        _remainSecond = second;
        _totalSecond = second;

        TaskName = taskName;
        View.Show(true);
        StartCoroutine(UpdateProgress());
    }

    /// <summary>
    /// Each 0.03 s tick subtracts 0.03 and sets progress to elapsed time over total. For example,
    /// with 3 seconds, 1.5 s remain after 50 ticks and progress is 0.5. A duration of 0 skips the
    /// loop, so there is no division and the task counts as finished.
    /// </summary>
    IEnumerator UpdateProgress()
    {
        while (_remainSecond > 0)
        {
            yield return new WaitForSeconds(0.030f);
            _remainSecond -= 0.030f;
            TaskProgress = (_totalSecond - _remainSecond) / (_totalSecond);
        }

        _taskFinished = true;
        View.Hide(true);
    }

    /// <summary>
    /// Leaves _taskFinished as it is, so stopping a countdown that has not run out ends in the
    /// interrupted operation.
    /// </summary>
    public void StopTask()
    {
        OnTaskStop?.Invoke();
        View.Hide(false);
    }

    protected override void OnStart()
    {
    }

    protected override void OnShowStart()
    {
    }

    protected override void OnShowFinished()
    {
    }

    /// <summary>
    /// Stops the countdown so it cannot keep changing progress while the view hides.
    /// </summary>
    protected override void OnHideStart()
    {
        StopAllCoroutines();
    }

    protected override void OnHideFinished()
    {
        if (_taskFinished)
        {
            Debug.LogFormat($"task finished");
            NetworkFactory.SendOperationEvent(OperationEventCode.任务进度条_完成);
        }
        else
        {
            Debug.LogFormat($"task terminated");
            NetworkFactory.SendOperationEvent(OperationEventCode.任务进度条_中断);
        }
    }
}
