/*
 * Runs a scripted dialog between the player and an NPC. A network sub-event supplies an activity
 * id, the NPC's model id and name, a list of lines and a code. The lines are queued as
 * StoryDialogItem objects, and the first one is shown at once. NextCommand moves the head of the
 * queue into the bound Content and IsSelf properties. When the queue runs out, or GoEndCommand is
 * pressed, the view hides and the 领取活动完成任务的奖励 operation is sent through NetworkFactory with the
 * stored activity id and code.
 */
using Assets.Scripts;
using Hope.Common;
using System.Collections.Generic;
using System.Linq;
using Peppermint.DataBinding;
using UnityEngine;
using Hope.Common.Code;
using Hope.Common.Model;
using Hope.Common.Meta.Model;
using Hope.Common.Meta;

namespace Components.CommonUi.Scripts
{
    public class 视图_剧情对话 : BaseViewModel<视图_剧情对话>
    {
        /// <summary>
        /// Lines not yet shown; index 0 is always the next one, and the list is emptied at the
        /// start of each dialog and again at its end.
        /// </summary>
        private readonly List<StoryDialogItem> ItemList = new List<StoryDialogItem>();
        private string _targetName;

        private void OnEnable()
        {
            NetworkFactory.AddSubEventListener(SubEventCode.任务对话_展示, 任务对话_展示);
        }

        private void OnDisable()
        {
            NetworkFactory.RemoveSubEventListener(SubEventCode.任务对话_展示, 任务对话_展示);
        }

        /// <summary>
        /// The activity id and code are kept in fields because GoToEnd needs them after the player
        /// has clicked through the lines.
        /// </summary>
        private void 任务对话_展示(ExitGames.Client.Photon.EventData response)
        {
            GameUtils.TryReadDic(response.Parameters, 1, out byte activityTypeId);
            GameUtils.TryReadDic(response.Parameters, 2, out short modelId);
            GameUtils.TryReadDic(response.Parameters, 3, out string mmoName);
            GameUtils.TryReadDic(response.Parameters, 4, out System.Collections.IList DicList);
            GameUtils.TryReadDic(response.Parameters, 5, out byte code);

            _activityTypeId = activityTypeId;
            _code = code;

            ShowStoryDialog(activityTypeId, modelId, mmoName, DicList);
        }
        public string TargetName
        {
            get { return _targetName; }
            set { SetProperty(ref _targetName, value); }
        }
        private string _selfName;
        public string SelfName
        {
            get { return _selfName; }
            set { SetProperty(ref _selfName, value); }
        }
        private string _selfSprite;
        public string SelfSprite
        {
            get { return _selfSprite; }
            set { SetProperty(ref _selfSprite, value); }
        }
        private string _targetSprite;
        public string TargetSprite
        {
            get { return _targetSprite; }
            set { SetProperty(ref _targetSprite, value); }
        }
        private string _content;
        public string Content
        {
            get { return _content; }
            set { SetProperty(ref _content, value); }
        }
        private bool _isSelf;
        public bool IsSelf
        {
            get { return _isSelf; }
            set { SetProperty(ref _isSelf, value); }
        }
        private byte _activityTypeId;
        private byte _code;
        private ICommand _goEndCommand;
        public ICommand GoEndCommand
        {
            get { return _goEndCommand; }
            set { SetProperty(ref _goEndCommand, value); }
        }
        private ICommand _nextCommand;
        public ICommand NextCommand
        {
            get { return _nextCommand; }
            set { SetProperty(ref _nextCommand, value); }
        }
        /// <summary>
        /// The player's name and icon are read once here rather than per dialog, and the two
        /// commands exist for binding only after this has run.
        /// </summary>
        protected override void OnStart()
        {
            SelfName = HeroManager.HeroName;
            SelfSprite = HeroManager.CharacterMeta.ModelMeta.IconPrefab;

            GoEndCommand = new DelegateCommand(() =>
            {
                GoToEnd();
            });
            NextCommand = new DelegateCommand(() =>
            {
                ShowNext();
            });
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
        /// <summary>
        /// _code is set only by the event handler, so a dialog opened by calling ShowStoryDialog
        /// directly sends the code carried by the last event.
        /// </summary>
        private void GoToEnd()
        {
            View.Hide(false);
            ItemList.Clear();
            NetworkFactory.SendOperationEvent(OperationEventCode.领取活动完成任务的奖励, _activityTypeId, _code);

        }
        protected void ShowStoryDialog(byte activityTypeId, short modelId, string mmoName, System.Collections.IList DicList)
        {
            View.Show(false);
            _activityTypeId = activityTypeId;
            ItemList.Clear();
            // Each element must be a Dictionary<byte, object> with the text under key 1 and the
            // speaker flag under key 2, or the foreach cast throws; a null list throws here too.
            foreach (Dictionary<byte, object> p in DicList)
            {
                GameUtils.TryReadDic(p, 1, out string content);
                GameUtils.TryReadDic(p, 2, out bool IsSelf);
                StoryDialogItem storyDialogItem = new StoryDialogItem();
                storyDialogItem.Content = content;
                storyDialogItem.IsSelf = IsSelf;
                ItemList.Add(storyDialogItem);
            }
            TargetName = mmoName;
            // If no model matches, TargetSprite keeps the previous dialog's icon.
            ModelObject modelObject = MetaTable<ModelObject>.ItemList.Where(p => p.Id == modelId).FirstOrDefault();
            if (modelObject != null)
            {
                TargetSprite = modelObject.IconPrefab;
            }
            ShowNext();
        }
        /// <summary>
        /// Example: with three lines, ShowStoryDialog shows the first, two presses of NextCommand
        /// show the second and third, and a third press finds the list empty and ends the dialog.
        /// </summary>
        private void ShowNext()
        {
            if (ItemList.Count == 0)
            {
                GoToEnd();
                return;
            }
            var item = ItemList[0];
            ItemList.Remove(item);
            Content = item.Content;
            IsSelf = item.IsSelf;
        }
    }
}
