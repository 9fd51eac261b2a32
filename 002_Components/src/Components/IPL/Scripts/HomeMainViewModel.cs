/*
 * Drives the home screen. On Awake it publishes itself as the static instance and a binding
 * source, builds the server-list and user-center commands, and looks up the navigation graph whose
 * controller name is "home". RefreshHome derives the bindable login flag from GameManager.UserId,
 * and Logout deletes the stored user id before refreshing. The two commands read
 * GameManager.IsLogin, not this class's IsLogin property, and move the graph to a node by name.
 */
using System.Linq;
using Doozy.Engine.Nody;
using Doozy.Engine.UI;
using Hope.Common.Meta;
using MongoDB.Bson;
using Peppermint.DataBinding;
using UnityEngine;
using UnityEngine.UI;

namespace Components.IPL.Scripts
{
    public class HomeMainViewModel : BindableMonoBehaviour
    {
        public static HomeMainViewModel Instance;
        
        public GraphController Graph;

        public Button EnterButton;

        public Image UserIcon;

        private ICommand _userCenterCommand;
        public ICommand UserCenterCommand
        {
            get => _userCenterCommand;
            set => SetProperty(ref _userCenterCommand, value);
        }
        
        private bool _entering;
        public bool Entering
        {
            get => _entering;
            set => SetProperty(ref _entering, value);
        }

        private ICommand _serverListCommand;
        public ICommand ServerListCommand
        {
            get => _serverListCommand;
            set => SetProperty(ref _serverListCommand, value);
        }

        private void Awake()
        {
            Instance = this;
            ServerListCommand = new DelegateCommand(OpenServerList, null);
            UserCenterCommand = new DelegateCommand(OpenUserCenter, null);
            // FirstOrDefault leaves Graph null when no controller is named "home", and both
            // command handlers dereference it.
            Graph = GraphController.Database.FirstOrDefault(p => p.ControllerName == "home");
            BindingHelper.AddSource("HomeMainViewModel", this);
        }

        private bool _isLogin;
        public bool IsLogin
        {
            get => _isLogin;
            set => SetProperty(ref _isLogin, value);
        }

        

        public void RefreshHome()
        {
            Debug.LogFormat("GameManager.UserId is " + GameManager.UserId);
            // Only a positive id counts as logged in, so 0 or a negative id sets IsLogin to false.
            if (GameManager.UserId > 0)
            {
                IsLogin = true;
                return;
            }
            IsLogin = false;
        }  
        
        public void Logout()
        {
            TopMessageViewModel.Show("账号成功退出");
            PlayerPrefs.DeleteKey("UserId");
            RefreshHome();
        }

        public void Init()
        {
            EnterButton.enabled = true;
            EnterButton.interactable = true;
        }

        private void OpenServerList()
        {
            // Without a login, the player is sent to the login node instead of being shown the
            // server message.
            if (!GameManager.IsLogin)
            {
                Graph.GoToNodeByName("登录");
                return;
            }
            TopMessageViewModel.Show("当前只有一个服务器,直接进入游戏即可");
        }

        private void OpenUserCenter()
        {
            if (GameManager.IsLogin)
            {
                Instance.Graph.GoToNodeByName("用户中心");
                return;
            }
            Instance.Graph.GoToNodeByName("登录");
        }
    }
}
