/*
 * Shows a multiple-choice question from an NPC and sends the chosen answer back. A network
 * sub-event provides the activity id, an NPC model id and name, the question text and up to four
 * options. Each option present becomes a row with its own click command. Clicking a row sends that
 * row's QuestionFlag with the activity id of the latest question and hides the view. The listener
 * is active only while the component is enabled.
 */
using Assets.Scripts;
using Hope.Common;
using System.Collections.Generic;
using System.Linq;
using Peppermint.DataBinding;
using UnityEngine;
using Hope.Common.Code;
using Hope.Common.Meta.Model;
using Hope.Common.Meta;

namespace Components.CommonUi.Scripts
{
    public class 视图_答题界面 : BaseViewModel<视图_答题界面>
    {
        public ObservableList<QuestionItemViewModel> ItemList { get; set; } = new ObservableList<QuestionItemViewModel>();
        /// <summary>
        /// Written by the event handler and read by OnClickItem, so an answer always goes out with
        /// the activity of the most recently received question.
        /// </summary>
        private byte activityId;
        /// <summary>
        /// One answer option: its text, the QuestionFlag sent when it is clicked, a command that
        /// calls OnClickItem, and a bindable Selected flag.
        /// </summary>
        public class QuestionItemViewModel : BindableObject
        {
            private string _content;
            public string Content
            {
                get { return _content; }
                set { SetProperty(ref _content, value); }
            }
            private QuestionFlag _flag;
            public QuestionFlag Flag
            {
                get { return _flag; }
                set { SetProperty(ref _flag, value); }
            }
            private ICommand _clickCommand;
            public ICommand ClickCommand
            {
                get { return _clickCommand; }
                set { SetProperty(ref _clickCommand, value); }
            }

            private bool _selected;
            public bool Selected
            {
                get { return _selected; }
                set { SetProperty(ref _selected, value); }
            }

        }
        private void OnEnable()
        {
            NetworkFactory.AddSubEventListener(SubEventCode.任务答题, On任务答题);
        }

        private void OnDisable()
        {
            NetworkFactory.RemoveSubEventListener(SubEventCode.任务答题, On任务答题);
        }
        private void On任务答题(ExitGames.Client.Photon.EventData response)
        {
            // Reads straight into the activityId field rather than into a local.
            GameUtils.TryReadDic(response.Parameters, 1, out activityId);
            GameUtils.TryReadDic(response.Parameters, 2, out short modelId);
            GameUtils.TryReadDic(response.Parameters, 3, out string mmoName);
            GameUtils.TryReadDic(response.Parameters, 4, out string question);
            NpcName = mmoName;
            // If no model matches, a message is logged and NpcSprite keeps the icon of the
            // previous question.
            ModelObject modelObject = MetaTable<ModelObject>.ItemList.Where(p => p.Id == modelId).FirstOrDefault();
            if (modelObject != null)
            {
                NpcSprite = modelObject.IconPrefab;
            }
            else
            {
                Debug.LogFormat("没找到");
            }
            Question = question;

            // Option rows are rebuilt for each question. Each option's text sits under the
            // parameter key equal to the byte value of its QuestionFlag, and a missing key leaves
            // that option out. For example, if only A and C are sent, the list holds two rows, A
            // then C.
            ItemList.Clear();
            if (GameUtils.TryReadDic(response.Parameters, (byte)QuestionFlag.A, out string content1))
            {
                var vm = new QuestionItemViewModel() { Content = content1, Flag = QuestionFlag.A };
                // vm is a new variable in each block, so every command captures its own row and
                // reports that row's flag.
                vm.ClickCommand = new DelegateCommand(() => { OnClickItem(vm); });
                ItemList.Add(vm);
            }

            if (GameUtils.TryReadDic(response.Parameters, (byte)QuestionFlag.B, out string content2))
            {
                var vm = new QuestionItemViewModel() { Content = content2, Flag = QuestionFlag.B };
                vm.ClickCommand = new DelegateCommand(() => { OnClickItem(vm); });
                ItemList.Add(vm);
            }

            if (GameUtils.TryReadDic(response.Parameters, (byte)QuestionFlag.C, out string content3))
            {
                var vm = new QuestionItemViewModel() { Content = content3, Flag = QuestionFlag.C };
                vm.ClickCommand = new DelegateCommand(() => { OnClickItem(vm); });
                ItemList.Add(vm);
            }

            if (GameUtils.TryReadDic(response.Parameters, (byte)QuestionFlag.D, out string content4))
            {
                var vm = new QuestionItemViewModel() { Content = content4, Flag = QuestionFlag.D };
                vm.ClickCommand = new DelegateCommand(() => { OnClickItem(vm); });
                ItemList.Add(vm);
            }



            View.Show(true);
        }
        void OnClickItem(QuestionItemViewModel vm)
        {
            // The flag sent is the same QuestionFlag whose byte value served as the parameter key
            // when the option was read.
            NetworkFactory.SendOperationEvent(OperationEventCode.回答趣味问题, activityId, vm.Flag);
            View.Hide(true);
        }
        public static void Show(byte activityTypeId, int npcId, List<Dictionary<byte, object>> DicList)
        {

        }

        private string _npcName;
        public string NpcName
        {
            get { return _npcName; }
            set { SetProperty(ref _npcName, value); }
        }

        private string _npcSprite;
        public string NpcSprite
        {
            get { return _npcSprite; }
            set { SetProperty(ref _npcSprite, value); }
        }
        private string _question;
        public string Question
        {
            get { return _question; }
            set { SetProperty(ref _question, value); }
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
        }
        protected override void OnHideFinished()
        {
        }
    }
}
