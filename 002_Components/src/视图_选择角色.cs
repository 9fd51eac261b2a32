/*
 * Builds the character list for a selection screen from server dictionaries and remembers the
 * chosen player id in a static field. LoadPlayers reads player id, level, character id and name
 * from each dictionary. It looks up the character in MetaTable<CharacterObject> and adds a row
 * only when that lookup succeeds. It also resets the remembered id when no loaded row matches it.
 * A row's SelectCommand runs OnClickSelect, which loads the "主页默认界面" node and stores that row's
 * id.
 */
using System.Collections.Generic;
using System.Linq;
using Peppermint.DataBinding;
using UnityEngine;
using Hope.Common;
using Hope.Common.Code;
using Hope.Common.Meta.Model;
using Hope.Common.Meta;

public class 视图_选择角色 : BaseViewModel<视图_选择角色>
{
    public class PlayerItemViewModel : BindableObject
    {
        private ICommand _selectCommand;

        public ICommand SelectCommand
        {
            get { return _selectCommand; }
            set { SetProperty(ref _selectCommand, value); }
        }

        private int _level;

        public int Level
        {
            get { return _level; }
            set { SetProperty(ref _level, value); }
        }

        private int _playerId;

        public int PlayerId
        {
            get { return _playerId; }
            set { SetProperty(ref _playerId, value); }
        }

        private string _playerName;

        public string PlayerName
        {
            get { return _playerName; }
            set { SetProperty(ref _playerName, value); }
        }

        private string _modelName;

        public string ModelName
        {
            get { return _modelName; }
            set { SetProperty(ref _modelName, value); }
        }
    }

    /// <summary>
    /// Static, so the chosen id is shared by every instance and survives this view being destroyed.
    /// </summary>
    public static int PlayerId;

    public ObservableList<PlayerItemViewModel> PlayerList { get; set; } = new ObservableList<PlayerItemViewModel>();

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

    public void LoadPlayers(System.Collections.IList dicList)
    {
        this.PlayerList.Clear();
        
        // Becomes true only if a row that was actually added carries the remembered PlayerId.
        bool chk = false;
        foreach (Dictionary<byte, object> dic in dicList)
        {
            GameUtils.TryReadDic(dic, 1, out int playerId);
            GameUtils.TryReadDic(dic, 2, out int level);
            GameUtils.TryReadDic(dic, 3, out byte characterId);
            GameUtils.TryReadDic(dic, 4, out string name);

            // Entries whose character id has no metadata record are dropped, so they never count
            // toward chk.
            var character = MetaTable<CharacterObject>.ItemList.FirstOrDefault(p => p.Id == characterId);

            if (character != null)
            {
                Debug.LogFormat("---角色={0},等级={1}，PlayerId={2},Name={3}",character.CharacterName,level,playerId,name);
                var vm = new PlayerItemViewModel();
                vm.PlayerId = playerId;
                vm.Level = level;
                vm.ModelName = character.ModelMeta.Name;
                vm.PlayerName = name;
                vm.SelectCommand = new DelegateCommand(() => OnClickSelect(vm));
                PlayerList.Add(vm);

                if (playerId == PlayerId)
                {
                    chk = true;
                }
            }
        }

        // The remembered id is cleared when it is absent from this load, e.g. PlayerId 7 with
        // loaded ids 3 and 5 becomes 0.
        if (!chk)
        {
            PlayerId = 0;
        }
    }

    void OnClickSelect(PlayerItemViewModel vm)
    {
        GraphNodeLoader.LoadNode("Level1", "主页默认界面");
        Debug.LogFormat("你选择了:" + vm.PlayerId);
        // Storing the id here lets the next LoadPlayers call keep it, provided the list still
        // contains it.
        PlayerId = vm.PlayerId;
    }

    void OnDestroy()
    {
    }
}
