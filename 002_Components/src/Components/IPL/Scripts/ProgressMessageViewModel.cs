/*
 * Holds the bindable text for the home scene's progress message view. Static Show sets the text
 * and opens the view; Hide clears it and closes the view. Both read Instance directly, so an
 * instance's Awake must have run first.
 */
using Doozy.Engine.UI;
using Peppermint.DataBinding;

namespace Components.IPL.Scripts
{
    public class ProgressMessageViewModel : BindableMonoBehaviour
    {
        public static ProgressMessageViewModel Instance;
        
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
            BindingHelper.AddSource("ProgressMessageViewModel", this);
        }

        public static void Show(string message)
        {
            Instance.Message = message;
            UIView.ShowView("HomeScene", "progress message");
        }

        public static void Hide()
        {
            Instance.Message = "";
            UIView.HideView("HomeScene", "progress message");
        }
    }
}
