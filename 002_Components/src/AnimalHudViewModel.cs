/*
 * Keeps the HUD's level and icon in step with the player's active pet by listening to database
 * list, update and delete events from the Doozy message system while enabled. List and update
 * events both go through UpdateAnimalHud, which ignores inactive pets; a delete of the tracked pet
 * blanks the HUD.
 */
using System.Linq;
using Doozy.Engine;
using Hope.Common.Code;
using Hope.Common.Meta;
using Hope.Common.Meta.Model;
using Hope.Common.Model;
using Peppermint.DataBinding;
using MongoDB.Bson;
using UnityEngine;

public class AnimalHudViewModel : BindableMonoBehaviour
{
    public static AnimalHudViewModel Instance;
    AnimalEntity Model;

    private int _level;
    private string _sprite;
    private float _hpBar;
    private float _MpBar;
    
    public int Level
    {
        get => _level;
        set { SetProperty(ref _level, value); }
    }
    
    public string Sprite
    {
        get => _sprite;
        set { SetProperty(ref _sprite, value); }
    }
    
    public float HpBar
    {
        get => _hpBar;
        set { SetProperty(ref _hpBar, value); }
    }
    
    public float MpBar
    {
        get => _MpBar;
        set { SetProperty(ref _MpBar, value); }
    }

    private void Awake()
    {
        Instance = this;
        // Initial bar fills; the shown handlers change them only when clearing on delete.
        HpBar = 0.8f;
        MpBar = 0.5f;
        // Registered in Awake, before the enable handlers subscribe.
        BindingHelper.AddSource("AnimalHudViewModel",this);
    }

    void OnEnable()
    {
        // Subscriptions follow the enabled state, so events raised while disabled are missed.
        Message.AddListener<DBListEvent>(OnDbList);
        Message.AddListener<DBDeleteEvent>(OnDbDelete);
        Message.AddListener<DBUpdateEvent>(OnDbUpdate);
    }

    void OnDisable()
    {
        Message.RemoveListener<DBListEvent>(OnDbList);
        Message.RemoveListener<DBDeleteEvent>(OnDbDelete);
        Message.RemoveListener<DBUpdateEvent>(OnDbUpdate);
    }
    void OnDbUpdate(DBUpdateEvent obj)
    {
        if (obj.EntityType == TableTypeCode.Animal)
        {
            var animal = (AnimalEntity)obj.Item;
            UpdateAnimalHud(animal);
        }
    }

    void OnDbList(DBListEvent obj)
    {
        if (obj.EntityType == TableTypeCode.Animal)
        {
            // Each entry is cast to AnimalEntity; if several are active, the last one processed is
            // kept.
            foreach (AnimalEntity item in obj.ItemList)
            {
                UpdateAnimalHud(item);
            }
        }
    }
    void OnDbDelete(DBDeleteEvent obj)
    {
        // Model is assigned only by an active pet; a delete before that is ignored.
        if (obj.EntityType == TableTypeCode.Animal && Model != null && (ObjectId)obj.Id == Model.Id)
        {
            Level = 0;
            HpBar = 0;
            MpBar = 0;
            Sprite = "";
        }
    }
    void UpdateAnimalHud(AnimalEntity model)
    {
        // Inactive pets are skipped, leaving the HUD on the last active one.
        if (model.Active)
        {
            Model = model;
            Level = model.Level;
            var meta = MetaTable<AnimalObject>.ItemList.FirstOrDefault(p => p.Id == model.AnimalTypeId);
            // Without meta or a prefab model, Level still updates but the previous Sprite stays.
            if (meta != null)
            {
                var prefabModel = meta.PrefabModel;
                if (prefabModel != null)
                {
                    Sprite = prefabModel.IconPrefab;
                }
            }
        }
    }
}
