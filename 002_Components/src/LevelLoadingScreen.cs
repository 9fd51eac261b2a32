/*
 * Static front for one loading-screen UIView. Awake records Instance and registers it as a binding
 * source under its type name. SetProgress, AddProgress and Hide show, update or hide the view, and
 * each returns silently when no instance exists. Progress is clamped to 0..1 and Percent is
 * derived from it, both raising change notifications through SetProperty.
 */
using DG.Tweening;
using Doozy.Engine.UI;
using Peppermint.DataBinding;
using Sirenix.OdinInspector;
using System;
using UnityEngine;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.Serialization;

public class LevelLoadingScreen : BindableMonoBehaviour
{
    public static LevelLoadingScreen Instance;

    public UIView _View;

    private AsyncOperationHandle handler;

    private float progress;

    void Awake()
    {
        Instance = this;
        BindingHelper.AddSource(this.GetType().Name, this);
    }

    private float _progress;

    public float Progress
    {
        get { return _progress; }
        set { SetProperty(ref _progress, value); }
    }

    private int _percent;

    public int Percent
    {
        get { return _percent; }
        set { SetProperty(ref _percent, value); }
    }

    private void UpdateProgress(float v)
    {
        Progress = v;
        // Truncates, so 0.999 shows 99 and only 1 shows 100.
        Percent = (int) (v * 100);
        
    }

    public bool isLoading;

    public static void SetProgress(float p)
    {
        if (Instance == null)
        {
            return;
        }

        Instance.isLoading = true;
        Instance._View.Show(true);
        
        // Clamps to 0..1, so 1.3 becomes 1 and -0.2 becomes 0.
        if (p <= 0)
        {
            p = 0;
        }
        else if (p >= 1)
        {
            p = 1f;
        }

        Instance.UpdateProgress(p);
    }

    public static void AddProgress(float p)
    {
        if (Instance == null)
        {
            return;
        }

        Instance._View.Show(true);
        
        // Adds to the current value and clamps the same way: 0.9 plus 0.25 gives 1. Unlike
        // SetProgress, it leaves isLoading unchanged.
        float tp = Instance._progress + p;

        if (tp <= 0)
        {
            tp = 0;
        }
        else if (tp >= 1)
        {
            tp = 1f;
        }

        Instance.UpdateProgress(tp);
    }

    public static void Hide()
    {
        if (Instance == null)
        {
            return;
        }

        Instance.isLoading = false;
        Instance._View.Hide(true);
    }
}
