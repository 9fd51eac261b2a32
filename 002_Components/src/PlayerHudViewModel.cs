/*
 * HUD view model for the player's level, portrait and HP/MP fill ratios. It registers as binding
 * source "PlayerHudViewModel" in Awake. While enabled, it refreshes from each DBUpdateEvent for
 * the Player table.
 */
using Hope.Common.Code;
using Hope.Common.Model;

using Peppermint.DataBinding;

using TMPro;

using UnityEngine;
using UnityEngine.UI;

public class PlayerHudViewModel : BindableMonoBehaviour
{
    public static PlayerHudViewModel Instance;

    private int _level;

    public int Level
    {
        get => this._level;
        set => this.SetProperty(ref this._level, value, "Level");
    }

    private string _sprite;

    public string Sprite
    {
        get => this._sprite;
        set => this.SetProperty(ref this._sprite, value, "Sprite");
    }

    private float _hpBar;

    public float HpBar
    {
        get => this._hpBar;
        set => this.SetProperty(ref this._hpBar, value, "HpBar");
    }

    private float _MpBar;

    public float MpBar
    {
        get => this._MpBar;
        set => this.SetProperty(ref this._MpBar, value, "MpBar");
    }

    private void Awake()
    {
        Instance = this;
        // These are placeholder fill values shown until the first player update arrives.
        HpBar = 0.8f;
        MpBar = 0.5f;
        BindingHelper.AddSource("PlayerHudViewModel", this);
    }

    private void OnEnable()
    {
        Doozy.Engine.Message.AddListener<DBUpdateEvent>(OnDbUpdated);
    }

    private void OnDisable()
    {
        Doozy.Engine.Message.RemoveListener<DBUpdateEvent>(OnDbUpdated);
    }

    private void OnDbUpdated(DBUpdateEvent obj)
    {
        // Updates for other tables are ignored. For Player, Item is cast to PlayerEntity.
        if (obj.EntityType == TableTypeCode.Player)
        {
            PlayerEntity player = (PlayerEntity)obj.Item;
            Level = player.Level;
            // The float cast avoids integer division. For example, Hp 45 and HpMax 60 give 0.75
            // rather than 0. An HpMax of 0 gives Infinity, or NaN when Hp is also 0.
            HpBar = (float)player.Attribute.Hp / player.Attribute.HpMax;
            MpBar = (float)player.Attribute.Mp / player.Attribute.MpMax;
            // The portrait comes from GameManager.CharacterMeta, not from the entity, and stays
            // unchanged when ModelMeta is null.
            var model = GameManager.CharacterMeta.ModelMeta;
            if (model != null)
                Sprite = model.IconPrefab;
        }
    }
}
