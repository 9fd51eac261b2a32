/*
 * Base for singleton UI view components. Awake stores the subclass instance in a static field for
 * T, routes the UIView's show and hide start and finish events to the abstract hooks, and
 * subscribes to battle start and end messages. Start registers the object as a binding source
 * under its runtime type name, then calls OnStart. OnBattleStart records whether the view was
 * visible, and OnBattleEnd calls AfterBattle only in that case.
 */
using Doozy.Engine.UI;
using Peppermint.DataBinding;
using UnityEngine;

public abstract class BaseViewModel<T> : BindableMonoBehaviour where T : Component
{
    /// <summary>
    /// Static per closed generic type, so each T has its own slot; the last instance of that type
    /// to run Awake holds it.
    /// </summary>
    protected static T _instance;
    public UIView View;
    private bool _isVisibleBeforeBattle;

    public static T Instance
    {
        get { return _instance; }
    }

    protected abstract void OnStart();
    protected abstract void OnShowStart();
    protected abstract void OnShowFinished();
    protected abstract void OnHideStart();
    protected abstract void OnHideFinished();

    protected virtual void Awake()
    {
        // Outside play mode nothing is set up, so editor instances neither claim the singleton nor
        // hook any events.
        if (!Application.isPlaying)
            return;

        _instance = this as T;
        if (View == null)
        {
            Debug.LogErrorFormat("not found view in {0}", gameObject.name);
            return;
        }

        // Clearing first removes any other listeners, including ones set in the inspector, so only
        // the four hooks below remain and none is added twice.
        View.ShowBehavior.OnFinished.Event.RemoveAllListeners();
        View.ShowBehavior.OnStart.Event.RemoveAllListeners();
        View.HideBehavior.OnFinished.Event.RemoveAllListeners();
        View.HideBehavior.OnStart.Event.RemoveAllListeners();

        View.ShowBehavior.OnStart.Event.AddListener(OnShowStart);
        View.ShowBehavior.OnFinished.Event.AddListener(OnShowFinished);
        View.HideBehavior.OnStart.Event.AddListener(OnHideStart);
        View.HideBehavior.OnFinished.Event.AddListener(OnHideFinished);

        Doozy.Engine.Message.AddListener<BattleStartMessage>(OnBattleStart);
        Doozy.Engine.Message.AddListener<BattleEndMessage>(OnBattleEnd);
    }

    private void OnDestroy()
    {
        Doozy.Engine.Message.RemoveListener<BattleStartMessage>(OnBattleStart);
        Doozy.Engine.Message.RemoveListener<BattleEndMessage>(OnBattleEnd);
    }

    protected virtual void OnBattleEnd(BattleEndMessage obj)
    {
        if (_isVisibleBeforeBattle)
            AfterBattle();
    }

    protected virtual void OnBattleStart(BattleStartMessage obj)
    {
        if (View.IsVisible)
        {
            _isVisibleBeforeBattle = true;
            return;
        }

        _isVisibleBeforeBattle = false;
    }

    protected virtual void AfterBattle()
    {
    }

    protected virtual void Start()
    {
        BindingHelper.AddSource(GetType().Name, this);
        OnStart();
    }
}
