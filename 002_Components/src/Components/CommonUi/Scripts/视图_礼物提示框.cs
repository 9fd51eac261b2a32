/*
 * Collects messages under one title into a list shown in a panel. Each message, whether from the
 * sub-event or from Show, is appended as a row. The list restarts when the title changes or
 * already holds 100 rows, so it never grows past 100. Accept and both hide hooks clear the list,
 * so the next panel starts empty.
 */
using Hope.Common.Code;
using Peppermint.DataBinding;
using UnityEngine;

namespace Components.CommonUi.Scripts
{
    public class 视图_礼物提示框 : BaseViewModel<视图_礼物提示框>
    {
        public ObservableList<ItemViewModel> ItemList { get; set; } = new ObservableList<ItemViewModel>();

        private string _title;
        public string Title
        {
            get { return _title; }
            set { SetProperty(ref _title, value); }
        }

        private void OnEnable()
        {
            NetworkFactory.AddSubEventListener(SubEventCode.礼物提示框, On礼物提示框);
        }

        private void OnDisable()
        {
            NetworkFactory.RemoveSubEventListener(SubEventCode.礼物提示框, On礼物提示框);
        }

        public void Accept()
        {
            ItemList.Clear();
            View.Hide();
        }

        protected void On礼物提示框(ExitGames.Client.Photon.EventData e)
        {
            GameUtils.TryReadDic(e.Parameters, 1, out string title);
            GameUtils.TryReadDic(e.Parameters, 2, out string message);
            // Example: with 100 rows under the same title, the next message clears the list and
            // leaves it holding only that message. A different title clears it whatever its size.
            if (title != Title || ItemList.Count >= 100)
            {
                ItemList.Clear();
            }
            var item1 = new ItemViewModel();
            item1.Content = message;

            ItemList.Add(item1);

            // Title is updated only after the comparison above, so the comparison still sees the
            // previous title.
            Title = title;
            View.Show();
        }

        public void Show(string title, string message)
        {
            if (title != Title || ItemList.Count >= 100)
            {
                ItemList.Clear();
            }

            var item1 = new ItemViewModel();
            item1.Content = message;

            ItemList.Add(item1);

            Title = title;
            View.Show();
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
        protected override void OnHideStart()
        {
            ItemList.Clear();
        }
        protected override void OnHideFinished()
        {
            ItemList.Clear();
        }

        public class ItemViewModel : BindableObject
        {
            private string _content;
            public string Content
            {
                get { return _content; }
                set { SetProperty(ref _content, value); }
            }

        }
    }
}
