/*
 * Shows the pending requests to join the player's team and lets the player accept them. When the
 * view starts showing it asks the server for the list. The reply event, handled only while the
 * component is enabled, clears ItemList and rebuilds it from per-applicant dictionaries. Each row
 * gets its own accept command that sends that applicant's id to the server. The local list changes
 * only when a new list event arrives, not when accepting or clearing.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ExitGames.Client.Photon;
using Hope.Common.Code;
using Hope.Common.Meta;
using Hope.Common.Meta.Model;
using MongoDB.Bson;
using Peppermint.DataBinding;
using UnityEngine;

public class 视图_组队_申请列表 : BaseViewModel<视图_组队_申请列表>
{
    public ObservableList<ItemViewModel> ItemList { get; set; } = new ObservableList<ItemViewModel>();

    private void OnEnable()
    {
        // Paired with the removal in OnDisable, so list replies that arrive while the view is
        // disabled are not handled.
        NetworkFactory.AddSubEventListener(SubEventCode.获取申请列表, 队伍_获取申请列表);
    }

    private void OnDisable()
    {
        NetworkFactory.RemoveSubEventListener(SubEventCode.获取申请列表, 队伍_获取申请列表);
    }

    private void 队伍_获取申请列表(EventData response)
    {
        // Parameter 1 is a list of dictionaries, one per applicant, each keyed 1 id, 2 player
        // name, 3 an int used as the row's level, and 4 a character id.
        GameUtils.TryReadDic(response.Parameters, 1, out IList paraList);
        Debug.LogFormat("---- 收到了队员申请列表 " + paraList.Count);
        // Clearing first makes each reply replace the whole list instead of adding to it.
        ItemList.Clear();
        foreach (Dictionary<byte, object> item in paraList)
        {
            GameUtils.TryReadDic(item, 1, out ObjectId objectId);
            GameUtils.TryReadDic(item, 2, out string playerName);
            GameUtils.TryReadDic(item, 3, out int val);
            GameUtils.TryReadDic(item, 4, out byte characterId);
            var characterObject = MetaTable<CharacterObject>.ItemList.FirstOrDefault(p => p.Id == characterId);
            // An applicant whose character id has no matching CharacterObject is skipped, so fewer
            // rows than the logged count can appear.
            if (characterObject != null)
            {
                var vm = new ItemViewModel(objectId, val, playerName, characterObject);
                // The lambda captures this row's vm, so each accept command sends its own
                // applicant's id.
                vm.ClickAcceptCommand = new DelegateCommand(() => OnClickAccept(vm));
                ItemList.Add(vm);
            }
        }
    }

    private void OnClickAccept(ItemViewModel vm)
    {
        Debug.LogFormat("你接受了" + vm.Name);
        // The row is not removed here; the list only changes when the server sends a new list.
        NetworkFactory.SendOperationEvent(OperationEventCode.接受申请入队, new object[] {vm.Id});
    }

    public void 清空列表()
    {
        NetworkFactory.SendOperationEvent(OperationEventCode.清空申请列表);
    }

    protected override void OnStart()
    {
        ItemList.Clear();
    }

    protected override void OnShowStart()
    {
        // The list is requested each time the view starts showing; the reply comes back through
        // 队伍_获取申请列表.
        NetworkFactory.SendOperationEvent(OperationEventCode.获取申请列表);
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

    public class ItemViewModel : BindableObject
    {
        ObjectId _id;

        string _name;

        /// <summary>
        /// Gender and Race are stored as the enum names taken from the matched CharacterObject.
        /// </summary>
        public ItemViewModel(ObjectId id, int level, string playerName, CharacterObject characterObject)
        {
            Id = id;
            Level = level;
            Name = playerName;
            Gender = characterObject.Gender.ToString();
            Race = characterObject.Race.ToString();
        }

        ICommand _clickAcceptCommand;

        public ICommand ClickAcceptCommand
        {
            get => _clickAcceptCommand;
            set => SetProperty(ref _clickAcceptCommand, value);
        }

        public ObjectId Id
        {
            get => _id;
            set => SetProperty(ref _id, value);
        }

        public string Name
        {
            get => _name;
            set => SetProperty(ref _name, value);
        }

        int _level;

        public int Level
        {
            get => _level;
            set => SetProperty(ref _level, value);
        }

        string _race;

        public string Race
        {
            get => _race;
            set => SetProperty(ref _race, value);
        }

        string _gender;

        public string Gender
        {
            get => _gender;
            set => SetProperty(ref _gender, value);
        }
    }
}
