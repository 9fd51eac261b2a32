/*
 * Hides the view named "path finding" when the hero reaches its path target or a battle starts.
 * Listeners are added in OnEnable and removed in OnDisable.
 */
using System.Linq;

using Doozy.Engine;
using Doozy.Engine.UI;

using Peppermint.DataBinding;

public class PathFindingViewModel : BindableMonoBehaviour
{
    private UIView _view;

    private void Start()
    {
        // The view is found by name in Doozy's UIView database, and the result is null if no view
        // has that name.
        _view = UIView.Database.FirstOrDefault(p => p.ViewName == "path finding");
    }

    private void OnEnable()
    {
        // Both listeners use the same method name. The overload is picked by message type.
        Message.AddListener<HeroPathReachedEvent>(OnMMEvent);
        Message.AddListener<BattleStartMessage>(OnMMEvent);
    }

    private void OnMMEvent(BattleStartMessage obj)
    {
        _view.Hide();
    }

    private void OnMMEvent(HeroPathReachedEvent obj)
    {
        _view.Hide();
    }

    private void OnDisable()
    {
        Message.RemoveListener<HeroPathReachedEvent>(OnMMEvent);
        Message.RemoveListener<BattleStartMessage>(OnMMEvent);
    }
}
