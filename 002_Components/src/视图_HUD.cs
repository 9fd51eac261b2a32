/*
 * Keeps the HUD's player and animal portrait, level, country and bar values in step with server
 * messages. OnEnable subscribes each handler to a network sub-event or operation response, and
 * OnDisable removes the same ones, so handlers run only while the component is enabled. Each
 * handler reads values from the message parameters and turns them into 0-to-1 ratios or icon
 * names. It then writes the bindable properties, whose setters go through SetProperty so bound UI
 * can update. The stored animalId is shared by the detail, set-active and sub-event handlers, so a
 * deactivation clears the display only for the animal currently tracked.
 */
using System.Linq;
using ExitGames.Client.Photon;
using Hope.Common.Code;
using Hope.Common.Meta;
using Hope.Common.Meta.Model;
using Hope.Common.Model;
using MongoDB.Bson;
using UnityEngine;

public class 视图_HUD : BaseViewModel<视图_HUD> {
   /// <summary>
   /// Id of the animal the HUD is tracking. 武将_设置参战 and OnAnimalDetail write it, and
   /// OnAnimalSetActive compares against it, then resets it to ObjectId.Empty after clearing the
   /// animal display.
   /// </summary>
   private ObjectId animalId;

    public int AnimalLevel {
        get => animalLevel;
        set => this.SetProperty (ref animalLevel, value);
    }

    public string AnimalSprite {
        get => animalSprite;
        set => this.SetProperty (ref animalSprite, value);
    }

    public int PlayerLevel {
        get => playerLevel;
        set => this.SetProperty (ref playerLevel, value);
    }

    public string PlayerSprite {
        get => playerSprite;
        set => this.SetProperty (ref playerSprite, value);
    }

    public string CountryName {
        get => countryName;
        set => this.SetProperty (ref countryName, value);
    }

    /// <summary>
    /// Bar properties hold fractions of a full bar. For example, 30 of 120 HP gives 0.25, and a
    /// server percentage of 75 gives 0.75.
    /// </summary>
    public float AnimalHpBar {
        get => animalHpBar;
        set => this.SetProperty (ref animalHpBar, value);
    }

    public float AnimalMpBar {
        get => animalMpBar;
        set => this.SetProperty (ref animalMpBar, value);
    }
    public float PlayerHpBar {
        get => playerHpBar;
        set => this.SetProperty (ref playerHpBar, value);
    }

    public float PlayerMpBar {
        get => playerMpBar;
        set => this.SetProperty (ref playerMpBar, value);
    }

    public float PlayerExpBar {
        get => playerExpBar;
        set => this.SetProperty (ref playerExpBar, value);
    }
    /// <summary>
    /// Set by 武将_设置参战 and 武将_HUD; when false, the animal's sprite, level or bars are cleared by
    /// those handlers.
    /// </summary>
    public bool HasActiveAnimal {
        get => hasActiveAnimal;
        set => this.SetProperty (ref hasActiveAnimal, value);
    }

    private int animalLevel;
    private string animalSprite;

    private int playerLevel;
    private string playerSprite;
    private string countryName;
    private float animalHpBar;
    private float animalMpBar;

    private float playerHpBar;
    private float playerMpBar;
    private float playerExpBar;

    private bool hasActiveAnimal;

    /// <summary>
    /// Registers every handler. OnDisable removes the same code and method pairs, which works
    /// because a method group converted again compares equal to the delegate added here.
    /// </summary>
    void OnEnable () {

        NetworkFactory.AddSubEventListener (SubEventCode.角色_详情, 角色_详情);
        NetworkFactory.AddSubEventListener (SubEventCode.武将_设置参战, 武将_设置参战);
        NetworkFactory.AddResponseListener (OperationCode.获取武将详情, OnAnimalDetail);
        NetworkFactory.AddResponseListener (OperationCode.设置武将参战, OnAnimalSetActive);

        NetworkFactory.AddSubEventListener (SubEventCode.角色_HUD, 角色_HUD);
        NetworkFactory.AddSubEventListener (SubEventCode.武将_HUD, 武将_HUD);
        NetworkFactory.AddSubEventListener (SubEventCode.角色_经验值, 角色_经验值);
        NetworkFactory.AddSubEventListener (SubEventCode.角色_血量更新, On角色_血量更新);
        NetworkFactory.AddSubEventListener (SubEventCode.角色_法量更新, On角色_法量更新);
        NetworkFactory.AddSubEventListener (SubEventCode.武将_血量更新, On武将_血量更新);
        NetworkFactory.AddSubEventListener (SubEventCode.武将_法量更新, On武将_法量更新);

    }

    void OnDisable () {

        NetworkFactory.RemoveSubEventListener (SubEventCode.角色_详情, 角色_详情);
        NetworkFactory.RemoveSubEventListener (SubEventCode.武将_设置参战, 武将_设置参战);
        NetworkFactory.RemoveResponseListener (OperationCode.获取武将详情, OnAnimalDetail);
        NetworkFactory.RemoveResponseListener (OperationCode.设置武将参战, OnAnimalSetActive);

        NetworkFactory.RemoveSubEventListener (SubEventCode.角色_HUD, 角色_HUD);
        NetworkFactory.RemoveSubEventListener (SubEventCode.武将_HUD, 武将_HUD);
        NetworkFactory.RemoveSubEventListener (SubEventCode.角色_经验值, 角色_经验值);
        
        NetworkFactory.RemoveSubEventListener (SubEventCode.角色_血量更新, On角色_血量更新);
        NetworkFactory.RemoveSubEventListener (SubEventCode.角色_法量更新, On角色_法量更新);
        NetworkFactory.RemoveSubEventListener (SubEventCode.武将_血量更新, On武将_血量更新);
        NetworkFactory.RemoveSubEventListener (SubEventCode.武将_法量更新, On武将_法量更新);
    }


    /// <summary>
    /// Player HP update: value 1 is current HP and value 2 is the maximum. The float cast keeps the
    /// division fractional, so 45 of 90 gives 0.5 instead of integer 0.
    /// </summary>
    private void On角色_血量更新 (ExitGames.Client.Photon.EventData response) {
        GameUtils.TryReadDic (response.Parameters, DataKey.值1, out int hp);
        GameUtils.TryReadDic (response.Parameters, DataKey.值2, out int hpMax);
        this.PlayerHpBar = hp / (float) hpMax;
        Debug.LogFormat ("------ hp={0},hpMax={1}", hp, hpMax);
    }

    private void On角色_法量更新 (ExitGames.Client.Photon.EventData response) {

        GameUtils.TryReadDic (response.Parameters, DataKey.值1, out int mp);
        GameUtils.TryReadDic (response.Parameters, DataKey.值2, out int mpMax);
        this.PlayerMpBar = mp / (float) mpMax;
    }

    private void On武将_血量更新 (ExitGames.Client.Photon.EventData response) {

        GameUtils.TryReadDic (response.Parameters, DataKey.值1, out int hp);
        GameUtils.TryReadDic (response.Parameters, DataKey.值2, out int hpMax);
        this.AnimalHpBar = hp / (float) hpMax;
    }
    /// <summary>
    /// Same shape as the HP handlers, applied to the animal's MP bar.
    /// </summary>
    private void On武将_法量更新 (ExitGames.Client.Photon.EventData response) {

        GameUtils.TryReadDic (response.Parameters, DataKey.值1, out int mp);
        GameUtils.TryReadDic (response.Parameters, DataKey.值2, out int mpMax);
        this.AnimalMpBar = mp / (float) mpMax;
    }

    /// <summary>
    /// Server push telling whether an animal is active. The id is stored even when inactive, and
    /// going inactive blanks sprite, level and both bars so old values do not stay on screen.
    /// </summary>
    private void 武将_设置参战 (ExitGames.Client.Photon.EventData response) {
        GameUtils.TryReadDic (response.Parameters, DataKey.值1, out ObjectId animalId);
        GameUtils.TryReadDic (response.Parameters, DataKey.值2, out bool active);

        this.animalId = animalId;
        this.HasActiveAnimal = active;

        if (!HasActiveAnimal) {
            this.AnimalSprite = "";
            this.AnimalLevel = 0;
            this.AnimalHpBar = 0;
            this.AnimalMpBar = 0;
        }
    }

    /// <summary>
    /// Experience arrives as longs and is divided as a float, so 250 of 1000 gives 0.25.
    /// </summary>
    private void 角色_经验值 (ExitGames.Client.Photon.EventData response) {

        GameUtils.TryReadDic (response.Parameters, DataKey.值1, out long exp);
        GameUtils.TryReadDic (response.Parameters, DataKey.值2, out long expMax);

        this.PlayerExpBar = exp / (float) expMax;
    }

    /// <summary>
    /// Compact player update: HP and MP arrive as byte percentages and are divided by 100 to match
    /// the 0-to-1 bars. The portrait changes only when the model id is found in the ModelObject
    /// table; otherwise the previous sprite stays.
    /// </summary>
    private void 角色_HUD (ExitGames.Client.Photon.EventData response) {
        GameUtils.TryReadDic (response.Parameters, DataKey.模型编号, out short modelId);
        GameUtils.TryReadDic (response.Parameters, DataKey.值2, out short level);
        GameUtils.TryReadDic (response.Parameters, DataKey.血量比例, out byte hpRate);
        GameUtils.TryReadDic (response.Parameters, DataKey.法力比例, out byte mpRate);
        this.PlayerHpBar = hpRate / 100f;
        this.PlayerMpBar = mpRate / 100f;
        this.PlayerLevel = level;
        var modelObject = MetaTable<ModelObject>.ItemList.FirstOrDefault (p => p.Id == modelId);
        if (modelObject != null) {
            this.PlayerSprite = modelObject.IconPrefab;
        }
    }
    /// <summary>
    /// Works like 角色_HUD but for the animal, and here the model lookup also decides
    /// HasActiveAnimal. A match marks the animal active and sets its icon; no match marks it
    /// inactive and empties the icon name.
    /// </summary>
    private void 武将_HUD (ExitGames.Client.Photon.EventData response) {

        GameUtils.TryReadDic (response.Parameters, DataKey.模型编号, out short modelId);
        GameUtils.TryReadDic (response.Parameters, DataKey.值2, out short level);
        GameUtils.TryReadDic (response.Parameters, DataKey.血量比例, out byte hpRate);
        GameUtils.TryReadDic (response.Parameters, DataKey.法力比例, out byte mpRate);

        this.AnimalHpBar = hpRate / 100f;
        this.AnimalMpBar = mpRate / 100f;
        this.AnimalLevel = level;
        var modelObject = MetaTable<ModelObject>.ItemList.FirstOrDefault (p => p.Id == modelId);
        if (modelObject != null) {
            this.HasActiveAnimal = true;
            this.AnimalSprite = modelObject.IconPrefab;
        } else {
            this.HasActiveAnimal = false;
            this.animalSprite = "";
            Debug.LogFormat ("animal active removed");
        }

    }

    /// <summary>
    /// Asks the server for the character details once at start. No reply is read here; the handlers
    /// registered in OnEnable apply whatever messages arrive.
    /// </summary>
    protected override void OnStart () {
        NetworkFactory.SendOperationEvent (OperationEventCode.获取角色详情);
    }

    protected override void OnShowStart () { }
    protected override void OnShowFinished () { }
    protected override void OnHideStart () { }
    protected override void OnHideFinished () { }

    /// <summary>
    /// Full player refresh covering level, portrait from the CharacterObject's model icon, HP and
    /// MP from the attribute's current and max pairs, experience ratio and country name.
    /// CountryName is cleared first and filled with the enum name only when the type is not 没有, so
    /// a player without one shows an empty name.
    /// </summary>
    private void 角色_详情 (ExitGames.Client.Photon.EventData response) {
        Debug.LogFormat ("-------- 角色_详情");
        var data = response.Parameters;
        GameUtils.TryReadDic (data, DataKey.等级, out int level);
        GameUtils.TryReadDic (data, DataKey.类型编号, out byte characterType);
        GameUtils.TryReadDic (data, DataKey.属性, out CreatureAttribute attribute);
        GameUtils.TryReadDic (data, DataKey.经验值, out long exp);
        GameUtils.TryReadDic (data, DataKey.经验值2, out long expMax);
        GameUtils.TryReadDic (data, DataKey.阵营类型编号, out CountryTypeCode countryType);
        this.PlayerLevel = level;
        var characterObject = MetaTable<CharacterObject>.ItemList.FirstOrDefault (p => p.Id == characterType);
        if (characterObject != null) {
            this.PlayerSprite = characterObject.ModelMeta.IconPrefab;
        }
        this.PlayerHpBar = attribute.Hp / (float) attribute.HpMax;
        this.PlayerMpBar = attribute.Mp / (float) attribute.MpMax;
        this.PlayerExpBar = exp / (float) expMax;
        this.CountryName = "";
        if (countryType != CountryTypeCode.没有) {
            this.CountryName = countryType.ToString ();
        }
    }

    /// <summary>
    /// Reply to the animal detail request. A non-zero ReturnCode logs the debug message and changes
    /// nothing. The id is stored before the active check, so an inactive animal still updates
    /// animalId but leaves bars, level and sprite untouched.
    /// </summary>
    private void OnAnimalDetail (OperationResponse response) {

        if (response.ReturnCode != 0) {
            Debug.LogFormat (response.DebugMessage);
            return;
        }
        var data = response.Parameters;
        GameUtils.TryReadDic (data, DataKey.值0, out ObjectId animalId);
        this.animalId = animalId;

        GameUtils.TryReadDic (data, DataKey.值4, out bool isActive);
        if (!isActive) return;
        GameUtils.TryReadDic (data, DataKey.值3, out int level);
        GameUtils.TryReadDic (data, DataKey.值1, out int animalTypeId);
        GameUtils.TryReadDic (data, DataKey.值11, out CreatureAttribute attribute);

        this.AnimalHpBar = attribute.Hp / (float) attribute.HpMax;
        this.AnimalMpBar = attribute.Mp / (float) attribute.MpMax;
        this.AnimalLevel = level;
        // The icon comes from the AnimalObject's model prefab; an unknown type id keeps the
        // previous sprite.
        var animalObject = MetaTable<AnimalObject>.ItemList.FirstOrDefault (p => p.Id == animalTypeId);
        if (animalObject != null) {
            this.AnimalSprite = animalObject.PrefabModel.IconPrefab;
        }
    }
    /// <summary>
    /// Reply to setting an animal active. The id and every animal value are reset only when the
    /// reply reports the tracked animal as no longer active; a different id or an activation leaves
    /// the display as it is.
    /// </summary>
    private void OnAnimalSetActive (OperationResponse response) {

        var data = response.Parameters;
        GameUtils.TryReadDic (data, DataKey.值1, out ObjectId animalId);
        GameUtils.TryReadDic (data, DataKey.值2, out bool isActive);
        if (this.animalId == animalId && !isActive) {
            this.animalId = ObjectId.Empty;
            this.AnimalLevel = 0;
            this.AnimalHpBar = 0;
            this.AnimalMpBar = 0;
            this.AnimalSprite = null;
        }
    }

}
