/*
 * Holds an announcement's title and body as bindable properties, registers itself on Awake as the
 * binding source "AnnouncementViewModel", and keeps the latest instance in a static field so other
 * code can fill it through Load.
 */
using Peppermint.DataBinding;

namespace Components.IPL.Scripts
{
    public class AnnouncementViewModel : BindableMonoBehaviour
    {
        public static AnnouncementViewModel Instance;
        
        private string _title;
        public string Title
        {
            get => _title;
            set => SetProperty(ref _title, value);
        }
        
        private string _content;
        public string Content
        {
            get => _content;
            set => SetProperty(ref _content, value);
        }

        private void Awake()
        {
            Instance = this;
            
            BindingHelper.AddSource("AnnouncementViewModel", this);
        }

        /// <summary>
        /// Sets both values through the property setters, so bound views are notified of each
        /// change.
        /// </summary>
        public void Load(string title, string content)
        {
            Title = title;
            Content = content;
        }
    }
}
