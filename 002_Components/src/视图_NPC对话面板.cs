/*
 * View model for a panel that subscribes to nothing and whose lifecycle and show/hide hooks are
 * all empty.
 */
using Peppermint.DataBinding;

public class 视图_NPC对话面板 : BaseViewModel<视图_NPC对话面板> {
    void OnEnable () {
    }

    void OnDisable () {
    }

    protected override void OnStart () { }
    protected override void OnShowStart () { }
    protected override void OnShowFinished () { }
    protected override void OnHideStart () { }
    protected override void OnHideFinished () { }
}
