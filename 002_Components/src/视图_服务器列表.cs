/*
 * Drives a server picker. LoadServers fetches the server list for the configured channel and
 * publish type, then builds one item per listed server and one tab per distinct category.
 * LoadMyPlayers fetches the account's characters, switches to the existing-characters tab and
 * selects the server of the most recently updated character. Clicking a tab rebuilds ViewModelList
 * from the static ServersList, and clicking an item stores its server in the static
 * SelectedServer. Items only get a character attached when players is already loaded, and the
 * existing-characters tab only lists servers already in ServersList, so servers should be loaded
 * before characters.
 */
using UnityEngine;
using Peppermint.DataBinding;
using Hope.Common.Protocol;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Photon.MmoDemo.Server.Tools;
using System;

public class 视图_服务器列表 : BaseViewModel<视图_服务器列表>
{
    /// <summary>
    /// The items currently shown; each tab click clears and rebuilds this list.
    /// </summary>
    public ObservableList<ItemViewModel> ViewModelList { get; set; } = new ObservableList<ItemViewModel>();
    public ObservableList<CategoryViewModel> CategoryModelList { get; set; } = new ObservableList<CategoryViewModel>();
    public LocalGameSettings localGameSettings;
    /// <summary>
    /// The full server list from the last successful LoadServers; every tab filter reads from it.
    /// </summary>
    public static List<ServerObject> ServersList = new List<ServerObject>();
    /// <summary>
    /// Empty until LoadMyPlayers succeeds; AddServer reads it to attach a character to each new
    /// item.
    /// </summary>
    List<GamePlayerObject> players = new List<GamePlayerObject>();

    CategoryViewModel _selectedCategory;

    /// <summary>
    /// Set only by OnClickServer.
    /// </summary>
    public static ServerObject SelectedServer;
    public string Error;

    protected override void OnStart()
    {
        CategoryModelList.Clear();
        // AddCategory ignores duplicate names, so a server category that uses one of these
        // built-in names does not get a second tab.
        AddCategory("已有角色", 0);
        AddCategory("推荐登录", 1);
    }

    protected override void OnShowStart()
    {
        视图_选择角色.PlayerId = 0;
        if (!GameManager.IsGameManager && !GameManager.IsGameTester)
        {
            //隐藏掉管理员专用区和服.
            foreach (var item in CategoryModelList.ToArray())
            {
                // Tabs and items in the admin-only category are removed for users who are neither
                // manager nor tester; looping over a ToArray copy lets each loop remove entries
                // from the live list.
                if (item.CategoryName == "管理员专用")
                {
                    CategoryModelList.Remove(item);
                }
            }
            foreach (var item in ViewModelList.ToArray())
            {
                if (item.ServerObject.category == "管理员专用")
                {
                    ViewModelList.Remove(item);
                }
            }
        }

        if (_selectedCategory != null)
        {
            OnClickCategory(_selectedCategory);
        }
    }

    protected override void OnShowFinished() { }
    protected override void OnHideStart() { }
    protected override void OnHideFinished() { }


    /// <summary>
    /// 初始化数据完成，
    /// </summary>
    public IEnumerator LoadServers()
    {
        // For example, channel type 2 and publish type 1 give ApiServer + "/serversV3/2/1".
        var url = GameManager.Settings.ApiServer + "/serversV3/" + ((byte)localGameSettings.ChannelType) +
                      "/" + ((byte)localGameSettings.PublishType);
        Debug.LogFormat("load servers : " + url);
        var webRequest = UnityEngine.Networking.UnityWebRequest.Get(GameManager.Settings.ApiServer + "/serversV3/" + ((byte)localGameSettings.ChannelType) +
                      "/" + ((byte)localGameSettings.PublishType));

        yield return webRequest.SendWebRequest();
        // On an HTTP or network error the coroutine ends without changing any list.
        if (!webRequest.isHttpError && !webRequest.isNetworkError)
        {
            ServersList = WebModelConverter.ConvertToList<ServerObject>(webRequest.downloadHandler.text);
            ViewModelList.Clear();
            List<string> categoryList = new List<string>();
            foreach (var s in ServersList)
            {
                AddServer(s);
                // categoryList records the names seen in this response, so each distinct category
                // is added once, taking the order of its first server.
                if (!categoryList.Contains(s.category))
                {
                    categoryList.Add(s.category);
                    AddCategory(s.category, s.order);
                }
            }
            // The lambda compares its first argument to its second, so tabs end up in ascending
            // Order despite the swapped parameter names.
            CategoryModelList.Sort((y, x) => { return (y.Order.CompareTo(x.Order)); });
            // Picks the last item added, which is the last non-test server in response order; it
            // is null when there is none, and OnClickServer then does nothing. Passing false
            // selects it without the Back event.
            var first = ViewModelList.LastOrDefault();
            OnClickServer(first, false);
        }
    }

    void AddCategory(string categoryName,byte order)
    {
        // Returning on an existing name keeps repeated loads from duplicating tabs.
        CategoryViewModel cvm = CategoryModelList.FirstOrDefault(p => p.CategoryName == categoryName);
        if (cvm != null)
        {
            return;
        }

        cvm = new CategoryViewModel(categoryName);
        // The lambda captures this cvm, so each tab's command selects that same tab.
        cvm.ClickCommand = new DelegateCommand(() => { OnClickCategory(cvm); });
        cvm.Order = order;
        CategoryModelList.Add(cvm);
    }

    void AddServer(ServerObject server)
    {
        // Servers with status -1 never become items, but they stay in ServersList.
        if (server.status == -1)//跳过测试服.
        {
            return;
        }

        var vm = new ItemViewModel(server);
        vm.ClickCommand = new DelegateCommand(() => { OnClickServer(vm); });
        ViewModelList.Add(vm);

        //设置角色列表.
        var tmpPlayer = players.FirstOrDefault(p => p.server_id == vm.ServerId && ViewModelList.All(v => v.PlayerObject != p));
        if (tmpPlayer != null)
        {
            vm.SetupPlayer(tmpPlayer);
        }
    }

    void OnClickCategory(CategoryViewModel cvm)
    {
        Debug.LogFormat("你点击了{0}", cvm.CategoryName);
        foreach (var category in CategoryModelList)
        {
            // Clearing every flag first leaves only the clicked tab selected.
            category.Selected = false;
        }
        cvm.Selected = true;
        ViewModelList.Clear();
        var tmpList = new List<ServerObject>();
        // Recommended shows flagged servers outside the admin category. Existing characters adds
        // one entry per character whose server is known, and includes admin servers only for
        // managers or testers. Any other tab matches its category name exactly.
        if (cvm.CategoryName == "推荐登录")
        {
            tmpList = ServersList.Where(p => (p.recommend && p.category!="管理员专用")).ToList();
        }
        else if (cvm.CategoryName == "已有角色")
        {
            foreach (var player in players)
            {
                var s = ServersList.FirstOrDefault(p => p.id == player.server_id);
                if (s != null)
                {
                    if (GameManager.IsGameManager || GameManager.IsGameTester|| s.category != "管理员专用")
                    {
                        tmpList.Add(s);
                    }
                }
            }
        }
        else
        {
            tmpList = ServersList.Where(p => p.category == cvm.CategoryName).ToList();
        }

        // Newest open_at first.
        var sortServerList = tmpList.OrderByDescending(p => p.open_at);
        foreach (var server in sortServerList)
        {
            AddServer(server);
        }
    }

    void OnClickServer(ItemViewModel ivm,bool goBack = true)
    {
        if (ivm == null) { return; }
        if (goBack)
        {
            // Sends the system Back event only for user clicks; the automatic selections in
            // LoadServers pass false.
            Doozy.Engine.GameEventMessage.SendEvent(Doozy.Engine.SystemGameEvent.Back);
        }
        SelectedServer = ivm.ServerObject;
        GameManager.ServerType = SelectedServer.type;
    }

    public IEnumerator LoadMyPlayers()
    {
        var token = GameManager.Token;
        var webRequest = UnityEngine.Networking.UnityWebRequest.Get(GameManager.Settings.ApiServer + "/playersV2");
        // Authenticates with GameManager.Token as a bearer token.
        webRequest.SetRequestHeader("Authorization", "Bearer " + token);
        webRequest.SetRequestHeader("Accept", "application/json");
        yield return webRequest.SendWebRequest();
        if (webRequest.isHttpError || webRequest.isNetworkError)
        {
            Debug.LogFormat("status={0},code={1}", webRequest.error, webRequest.responseCode);
        }
        else
        {
            // A null parse result becomes an empty list, so the later lookups over players still
            // work.
            players = WebModelConverter.ConvertToList<GamePlayerObject>(webRequest.downloadHandler.text) ?? new List<GamePlayerObject>();

            var recentPlayerCategory = CategoryModelList.FirstOrDefault(p => p.CategoryName == "已有角色");
            // Rebuilds the items from the characters just loaded, so each item can now carry a
            // character.
            OnClickCategory(recentPlayerCategory);

            //显示最后一次登录的.
            var lastPlayer = players.OrderByDescending(p => p.updated_at).FirstOrDefault();
            Debug.LogFormat("lastPlayer is " + lastPlayer?.name);
            var itemViewModel = ViewModelList.FirstOrDefault(p => p.HasPlayer && p.PlayerObject == lastPlayer);
            if(itemViewModel != null)
            {
                OnClickServer(itemViewModel, true);
            }
        }
    }

    /// <summary>
    /// One server row. The server fields are copied once in the constructor, and SetupPlayer fills
    /// the character fields when a character is attached.
    /// </summary>
    public class ItemViewModel : BindableObject
    {
        public ServerObject ServerObject;
        public ItemViewModel(ServerObject server)
        {
            this.ServerObject = server;
            ServerId = server.id;
            ServerName = server.name;
            ServerUrl = server.url;
        }

        int _serverId;
        public int ServerId
        {
            get => _serverId;
            set => SetProperty(ref _serverId, value, "ServerId", false);
        }

        string _serverName;
        public string ServerName
        {
            get => _serverName;
            set => SetProperty(ref _serverName, value, "ServerName", false);
        }

        string _serverUrl;
        public string ServerUrl
        {
            get => _serverUrl;
            set => SetProperty(ref _serverUrl, value, "ServerUrl", false);
        }

        ICommand _clickCommand;
        public ICommand ClickCommand
        {
            get => _clickCommand;
            set => SetProperty(ref _clickCommand, value, "ClickCommand", false);
        }



        /// <summary>
        /// 账户角色.
        /// </summary>
        public GamePlayerObject PlayerObject;
        public void SetupPlayer(GamePlayerObject playerObject)
        {
            PlayerObject = playerObject;
            HasPlayer = true;
            PlayerName = playerObject.name;
            Level = playerObject.level;

            // Looks up the character's meta entry by character_id, and Sprite takes that entry's
            // icon prefab name.
            var ccharacter = Hope.Common.Meta.MetaTable<Hope.Common.Meta.Model.CharacterObject>.ItemList.FirstOrDefault(p => p.Id == playerObject.character_id);
            Sprite = ccharacter.ModelMeta.IconPrefab;
        }

        public bool _hasPlayer;
        public bool HasPlayer
        {
            get => _hasPlayer;
            set => SetProperty(ref _hasPlayer, value, "HasPlayer", false);
        }

        string _playerName;
        public string PlayerName
        {
            get => _playerName;
            set => SetProperty(ref _playerName, value, "PlayerName", false);
        }

        int _level;
        public int Level
        {
            get => _level;
            set => SetProperty(ref _level, value, "Level", false);
        }

        string _sprite;
        public string Sprite
        {
            get => _sprite;
            set => SetProperty(ref _sprite, value, "Sprite", false);
        }
    }

    /// <summary>
    /// One category tab. Order is a plain field with no change notification and is used only for
    /// sorting the tabs.
    /// </summary>
    public class CategoryViewModel : BindableObject
    {
        public CategoryViewModel(string categoryName)
        {
            CategoryName = categoryName;
        }

        public byte Order;

        string _categoryName;
        public string CategoryName
        {
            get => _categoryName;
            set => SetProperty(ref _categoryName, value, "CategoryName", false);
        }

        ICommand _clickCommand;
        public ICommand ClickCommand
        {
            get => _clickCommand;
            set => SetProperty(ref _clickCommand, value, "ClickCommand", false);
        }

        bool _selected;
        public bool Selected
        {
            get => _selected;
            set => SetProperty(ref _selected, value, "Selected", false);
        }
    }
}
