/*
 * Holds the bindable text for the game panel's top message view, which the login and home code use
 * for short notices. Show sets the text and opens the view, Hide clears and closes it, and both do
 * nothing before an instance has run Awake.
 */
using Doozy.Engine.UI;
using Peppermint.DataBinding;

namespace Components.IPL.Scripts
{
    public class TopMessageViewModel : BindableMonoBehaviour
    {
        public static TopMessageViewModel Instance;
        
        private string _message;
        public string Message
        {
            get => _message;
            set => SetProperty(ref _message, value);
        }

        private void Awake()
        {
            Instance = this;
            Message = "";
            BindingHelper.AddSource("TopMessageViewModel", this);
        }

        public static void Show(string message)
        {
            if (Instance == null) return;
            Instance.Message = message;
            UIView.ShowView("GamePanel", "top message");
        }

        public static void Hide()
        {
            if (Instance == null) return;
            Instance.Message = "";
            UIView.HideView("GamePanel", "top message");
        }
    }
}
