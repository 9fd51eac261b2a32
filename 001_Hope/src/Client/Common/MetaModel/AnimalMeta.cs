/*
 * Describes an animal's static metadata: category, stage and level minimums, lg and skill limits,
 * a default Skill, icon and sprite names, min/max ranges for hp, mp, ap, sp and growth, and a
 * wuxing string. Every member is a plain read-write property over a private field, and no setter
 * checks that a min stays at or below its max.
 */
namespace Hope.Client.Common.MetaModel
{
    public class AnimalMeta : MetaBase
    {
        /// <summary>
        /// Nested skill description with read-write id, name, desc and icon; it is the type of
        /// DefaultSkill.
        /// </summary>
        public class Skill
        {
            private int id;
            private string name;
            private string desc;
            private string icon;

            public int Id
            {
                get => id;
                set => id = value;
            }

            public string Name
            {
                get => name;
                set => name = value;
            }

            public string Desc
            {
                get => desc;
                set => desc = value;
            }

            public string Icon
            {
                get => icon;
                set => icon = value;
            }
        }

        /// <summary>
        /// These name and desc fields are separate from MetaBase's private fields of the same
        /// names, so Name1 and Desc1 use different storage than the inherited Name and Desc.
        /// </summary>
        private string name;
        private string desc;
        private AnimalCategory category;
        private int minStage;
        private int minLevel;
        private int maxLg;
        private int maxSkill;
        /// <summary>
        /// Null until assigned, since nothing here creates a default Skill.
        /// </summary>
        private Skill defaultSkill;
        private string icon;
        private string sprite;
        private int hpMin;
        private int hpMax;
        private int mpMin;
        private int mpMax;
        private int apMin;
        private int apMax;
        private int spMin;
        private int spMax;
        /// <summary>
        /// The growth range uses float, unlike the integer hp, mp, ap and sp ranges.
        /// </summary>
        private float growthMin;
        private float growthMax;
        private string wuxing;

        /// <summary>
        /// Setting Name1 leaves MetaBase.Name untouched: after Name1 = "x", Name still returns what
        /// was set on the base, or null if never set.
        /// </summary>
        public string Name1
        {
            get => name;
            set => name = value;
        }

        public string Desc1
        {
            get => desc;
            set => desc = value;
        }

        /// <summary>
        /// Stored as the AnimalCategory enum; an unset instance holds that enum's zero value.
        /// </summary>
        public AnimalCategory Category
        {
            get => category;
            set => category = value;
        }

        public int MinStage
        {
            get => minStage;
            set => minStage = value;
        }

        public int MinLevel
        {
            get => minLevel;
            set => minLevel = value;
        }

        public int MaxLg
        {
            get => maxLg;
            set => maxLg = value;
        }

        public int MaxSkill
        {
            get => maxSkill;
            set => maxSkill = value;
        }

        public Skill DefaultSkill
        {
            get => defaultSkill;
            set => defaultSkill = value;
        }

        public string Icon
        {
            get => icon;
            set => icon = value;
        }

        public string Sprite
        {
            get => sprite;
            set => sprite = value;
        }

        /// <summary>
        /// Hp, mp, ap and sp each have a Min and a Max property, and both ends are stored exactly
        /// as given.
        /// </summary>
        public int HpMin
        {
            get => hpMin;
            set => hpMin = value;
        }

        public int HpMax
        {
            get => hpMax;
            set => hpMax = value;
        }

        public int MpMin
        {
            get => mpMin;
            set => mpMin = value;
        }

        public int MpMax
        {
            get => mpMax;
            set => mpMax = value;
        }

        public int ApMin
        {
            get => apMin;
            set => apMin = value;
        }

        public int ApMax
        {
            get => apMax;
            set => apMax = value;
        }

        public int SpMin
        {
            get => spMin;
            set => spMin = value;
        }

        public int SpMax
        {
            get => spMax;
            set => spMax = value;
        }

        public float GrowthMin
        {
            get => growthMin;
            set => growthMin = value;
        }

        public float GrowthMax
        {
            get => growthMax;
            set => growthMax = value;
        }

        public string Wuxing
        {
            get => wuxing;
            set => wuxing = value;
        }
    }
}
