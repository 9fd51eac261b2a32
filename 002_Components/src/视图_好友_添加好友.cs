/*
 * Holds the add-friend popup's bound fields. Show fills them from a chosen player and opens the
 * view, and Add sends a friend request for the stored PlayerId and then closes it. Start registers
 * the component as the binding source named "FriendAddViewModel", so bindings reach it by that
 * name.
 */
using Hope.Common.Meta;
using Hope.Common.Meta.Model;
using MongoDB.Bson;
using Peppermint.DataBinding;
using System.Linq;
using UnityEngine;
using Hope.Common.Code;
public class 视图_好友_添加好友 : BaseViewModel<视图_好友_添加好友>
{
    private string _playerName;
    public string PlayerName
    {
        get { return _playerName; }
        set { SetProperty(ref _playerName, value); }
    }

    private ObjectId _playerId;
    public ObjectId PlayerId
    {
        get { return _playerId; }
        set { SetProperty(ref _playerId, value); }
    }

    private string _sprite;
    public string Sprite
    {
        get { return _sprite; }
        set { SetProperty(ref _sprite, value); }
    }

    private int _stage;
    public int Stage
    {
        get { return _stage; }
        set { SetProperty(ref _stage, value); }
    }

    private int _level;
    public int Level
    {
        get { return _level; }
        set { SetProperty(ref _level, value); }
    }

    private void Start()
    {
        // Registered once when the component starts, not on each Show.
        BindingHelper.AddSource("FriendAddViewModel", this);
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

    public void Show(ObjectId id, byte characterId, string playerName, byte stage, byte level)
    {
        PlayerName = playerName;
        PlayerId = id;
        this.Stage = stage;
        this.Level = level;
        // The icon comes from the character table entry whose Id equals characterId, through its
        // ModelMeta's IconPrefab.
        ModelObject m = MetaTable<CharacterObject>.ItemList.FirstOrDefault(p => p.Id == characterId).ModelMeta;
        Sprite = m.IconPrefab;
        View.Show();
    }

    public void Add()
    {
        // Sends whatever PlayerId the last Show set. Before any Show, that is the default
        // ObjectId.
        NetworkFactory.SendOperationEvent(OperationEventCode.好友_申请, new object[] { PlayerId });
        View.Hide();
    }
}
