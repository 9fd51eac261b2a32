/*
 * Shows a popup of received items. The event carries a list of IntIntItem at key 1 and a popup
 * flag at key 2. The list is always loaded into the entries, but the view opens only when the flag
 * is set. Other code can later call Show to open the view, or ShowProps to load a list and then
 * open it.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.视图;
using ExitGames.Client.Photon;
using Hope.Common.Code;
using Hope.Common.Meta;
using Hope.Common.Meta.Model;
using Hope.Common.Model;
using Peppermint.DataBinding;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;


public class 视图_获得道具提示 : BaseViewModel<视图_获得道具提示>
    {
        void OnEnable()
        {
            NetworkFactory.AddSubEventListener(SubEventCode.提示_获得道具, 提示_获得道具);
        }
        void OnDisable()
        {
            NetworkFactory.RemoveSubEventListener(SubEventCode.提示_获得道具, 提示_获得道具);
        }
        
        private void 提示_获得道具(EventData response)
        {
            IList itemList;
            GameUtils.TryReadDic(response.Parameters, 1, out itemList);
            bool usePopup;
            GameUtils.TryReadDic(response.Parameters, 2, out usePopup);

            // Loads the entries even when the flag is off, so a later Show call can display them.
            LoadProps(itemList);
            
            if (usePopup)
            {
                View.Show(false);
            }
        }

        protected void LoadProps(IList itemList)
        {
            ViewModelList.Clear();
            // Each element is cast to IntIntItem, whose Id is matched against PropObject rows and
            // whose V becomes the displayed amount.
            foreach (IntIntItem item in itemList)
            {
                PropItemViewModel vm = new PropItemViewModel();
                var propMeta = MetaTable<PropObject>.ItemList.FirstOrDefault(p => p.Id == item.Id);
                if (propMeta != null)
                {
                    // Each entry's lambda captures its own propMeta, so clicking an entry opens
                    // that item's details.
                    vm.ClickCommand = new DelegateCommand(() => 视图_道具静态详情.Show(propMeta));
                    vm.Meta = propMeta;
                    vm.Sprite = propMeta.Icon;
                    vm.Amount = item.V;
                    ViewModelList.Add(vm);
                }
            }
        }

        public static void Show()
        {
            // An empty list never opens the view.
            if (Instance.ViewModelList.Count == 0)
            {
                return;
            }
            Instance.View.Show(false);
        }

        public static void ShowProps(IList itemList)
        {
            Instance.LoadProps(itemList);
            Show();
        }
        
        private ICommand _clickCommand;

        public ICommand ClickCommand
        {
            get { return _clickCommand; }
            set { SetProperty(ref _clickCommand, value); }
        }

        public ObservableList<PropItemViewModel> ViewModelList { get; set; } = new ObservableList<PropItemViewModel>();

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
