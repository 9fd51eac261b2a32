/*
 * Bindable view model for one spell entry, identified by a byte Id. UpdateSpellDesc looks up the
 * matching SpellObject in the meta table and copies its icon, its name and the level text chosen
 * by Level into bound properties. Level must therefore be set before UpdateSpellDesc is called.
 */
using System.Linq;
using Peppermint.DataBinding;
using Hope.Common.Meta;
using Hope.Common.Meta.Model;

namespace Assets.Scripts.视图
{
    public class AnimalSpellViewModel : BindableObject
    {
        public byte Id;
        string _sprite;
        int _level;
        public SpellObject Meta;
        ICommand _clickCommand;

        public AnimalSpellViewModel(byte id)
        {
            this.Id = id;
        }

        /// <summary>
        /// Searches MetaTable&lt;SpellObject&gt;.ItemList for the first entry with a matching Id.
        /// With no match, Meta becomes null and the bound properties keep their previous values.
        /// Level 1 to 5 selects Level1 to Level5, so Level 3 shows Meta.Level3. Any other Level
        /// leaves SpellDesc unchanged but still updates Sprite and SpellName.
        /// </summary>
        public void UpdateSpellDesc()
        {
            this.Meta = MetaTable<SpellObject>.ItemList.FirstOrDefault(p => p.Id == this.Id);
            if (Meta != null)
            {
                this.Sprite = Meta.Icon;
                this.SpellName = Meta.Name;
                if (this.Level == 1)
                {
                    this.SpellDesc = Meta.Level1;
                }else if (this.Level == 2)
                {
                    this.SpellDesc = Meta.Level2;
                }else if (this.Level == 3)
                {
                    this.SpellDesc = Meta.Level3;
                }else if (this.Level == 4)
                {
                    this.SpellDesc = Meta.Level4;
                }else if (this.Level == 5)
                {
                    this.SpellDesc = Meta.Level5;
                }
            }
        }
        public ICommand ClickCommand
        {
            get
            {
                return _clickCommand;
            }
            set
            {
                SetProperty(ref _clickCommand, value);
            }
        }

        public string Sprite
        {
            get
            {
                return _sprite;
            }
            set
            {
                SetProperty(ref _sprite, value);
            }
        }

        /// <summary>
        /// Setting Level does not refresh SpellDesc on its own; call UpdateSpellDesc afterwards to
        /// show the matching level text.
        /// </summary>
        public int Level
        {
            get => _level;
            set
            {
                SetProperty(ref _level, value);
            }
        }
        bool _showLevel;

        public bool ShowLevel
        {
            get
            {
                return _showLevel;
            }
            set
            {
                SetProperty(ref _showLevel, value);
            }
        }
        string _spellName;

        public string SpellName
        {
            get
            {
                return _spellName;
            }
            set
            {
                SetProperty(ref _spellName, value);
            }
        }
        string _spellDesc;

        public string SpellDesc
        {
            get
            {
                return _spellDesc;
            }
            set
            {
                SetProperty(ref _spellDesc, value);
            }
        }
    }
}
