/*
 * Shows a popup for newly received activities. The event carries a list of activity ids at key 1.
 * Each id that matches an ActivityObject row becomes an entry with its icon and name, and the view
 * is then shown.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ExitGames.Client.Photon;
using MongoDB.Bson;
using Hope.Common.Code;
using Hope.Common.Meta;
using Hope.Common.Meta.Model;
using Peppermint.DataBinding;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;


public class 视图_获得活动提示 : BaseViewModel<视图_获得活动提示>
    {
        void OnEnable()
        {
            NetworkFactory.AddSubEventListener(SubEventCode.提示_获得活动, 提示_获得活动);
        }
        void OnDisable()
        {
            NetworkFactory.RemoveSubEventListener(SubEventCode.提示_获得活动, 提示_获得活动);
        }
        
        private void 提示_获得活动(EventData response)
        {
            IList activityIdList;
            GameUtils.TryReadDic(response.Parameters, 1, out activityIdList);
            
            // Clears the list first, so only the latest event's activities are listed.
            ViewModelList.Clear();
            // The loop casts each element to byte, so the list has to contain boxed bytes.
            foreach (byte i in activityIdList)
            {
                var vm = new ItemViewModel();
                var activityMeta = MetaTable<ActivityObject>.ItemList.FirstOrDefault(p => p.Id == i);
                // Ids with no matching metadata row are dropped and get no entry.
                if (activityMeta != null)
                {
                    vm.Meta = activityMeta;
                    vm.Sprite = activityMeta.Icon;
                    vm.ActivityName = activityMeta.Name;
                    
                    ViewModelList.Add(vm);
                }
            }
            
            // The view is shown even when no entry was added.
            View.Show(false);
        }
        
        private ICommand _clickCommand;

        public ICommand ClickCommand
        {
            get { return _clickCommand; }
            set { SetProperty(ref _clickCommand, value); }
        }
        /// <summary>
        /// Each instance is one listed activity, holding its metadata row along with its bound icon
        /// and name.
        /// </summary>
        public class ItemViewModel : BindableObject
        {
            public ObjectId Id;
            public ActivityObject Meta;
            private ICommand _clickCommand;
            private string _sprite;
            private string _activityName;
            
            public ICommand ClickCommand
            {
                get { return _clickCommand; }
                set { SetProperty(ref _clickCommand, value, nameof(ClickCommand), false); }
            }
            
            public string Sprite
            {
                get { return _sprite; }
                set { SetProperty(ref _sprite, value, nameof(Sprite), false); }
            }

            public string ActivityName
            {
                get { return _activityName; }
                set { SetProperty(ref _activityName, value, nameof(ActivityName), false); }
            }
        }

        public ObservableList<ItemViewModel> ViewModelList { get; set; } = new ObservableList<ItemViewModel>();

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
