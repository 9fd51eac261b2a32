// Stand-in for Doozy.Engine.UI: views registered by category and name; Show and Hide change the state and raise
// the behaviours' OnStart then OnFinished at once (nothing is animated or drawn).
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;

namespace Doozy.Engine.UI.Base
{
    public abstract class UIComponentBase<T> : MonoBehaviour where T : UIComponentBase<T>
    {
        public static List<T> Database = new List<T>();

        private void Awake()
        {
            if (!Database.Contains((T)this)) Database.Add((T)this);
        }

        private void OnDestroy() => Database.Remove((T)this);
    }
}

namespace Doozy.Engine.UI
{
    using Doozy.Engine.UI.Base;

    public class UIAction
    {
        public UnityEvent Event = new UnityEvent();
    }

    public class UIViewBehavior
    {
        public UIAction OnStart = new UIAction();

        public UIAction OnFinished = new UIAction();
    }

    // A view starts hidden; its node or a caller shows it.
    public class UIView : UIComponentBase<UIView>
    {
        public string ViewCategory = "Uncategorized";

        public string ViewName = "Unnamed";

        public UIViewBehavior ShowBehavior = new UIViewBehavior();

        public UIViewBehavior HideBehavior = new UIViewBehavior();

        public bool IsVisible { get; private set; }

        public bool IsHidden => !IsVisible;

        public RectTransform RectTransform => GetComponent<RectTransform>() ?? transform as RectTransform;

        public void Show(bool instantAction = false)
        {
            if (IsVisible) return;
            ShowBehavior.OnStart.Event.Invoke();
            IsVisible = true;
            ShowBehavior.OnFinished.Event.Invoke();
        }

        public void Hide(bool instantAction = false)
        {
            if (!IsVisible) return;
            HideBehavior.OnStart.Event.Invoke();
            IsVisible = false;
            HideBehavior.OnFinished.Event.Invoke();
        }

        public static List<UIView> GetViews(string viewCategory, string viewName)
            => Database.Where(v => v != null && v.ViewCategory == viewCategory && v.ViewName == viewName).ToList();

        public static void ShowView(string viewCategory, string viewName, bool instantAction = false)
        {
            foreach (UIView view in GetViews(viewCategory, viewName)) view.Show(instantAction);
        }

        public static void HideView(string viewCategory, string viewName, bool instantAction = false)
        {
            foreach (UIView view in GetViews(viewCategory, viewName)) view.Hide(instantAction);
        }
    }

    public class UICanvas : UIComponentBase<UICanvas>
    {
        public Canvas Canvas => GetComponent<Canvas>();
    }
}

namespace Doozy.Engine.UI.Settings
{
    public static class UISettingsNamespace { }
}

namespace Doozy.Engine.UI.Serialization
{
    public static class UISerializationNamespace { }
}

namespace Doozy.Engine.Soundy
{
    // Plays nothing.
    public class SoundyManager : MonoBehaviour
    {
        public static void Play(string databaseName, string soundName) { }

        public static void StopAllSounds() { }
    }
}
