/*
 * Holds one fight unit's client-side state: its id, name, related and master ids, camp, order and
 * unit type. It also keeps hp and mp with their maxima and display flags, initial and current
 * values, a FightUnitInput and a Buff list.
 */
using System.Collections.Generic;
using Hope.Common.Header;
using Hope.Common.Model;

namespace Hope.Client.Common
{
    public class FightUnitModel : EntityBase
    {
        private string id;
        private string name;
        private string relatedId;
        private string masterId;
        private BattleCamp camp;
        private BattleUnitOrder order;
        private FightUnitType type;
        private bool showHp;
        private bool showMp;
        private int hp;
        private int hpMax;
        private int mp;
        private int mpMax;
        private int initSp;
        private int initAp;
        private int currentSp;

        private FightUnitInput fightUnitInput = new FightUnitInput();

        public class Buff
        {
            private string name;
            private string desc;
            private int round;
        }

        /// <summary>
        /// Starts empty and non-null; VideoRecord.BuffResult reuses this nested Buff type.
        /// </summary>
        private List<Buff> buffs = new List<Buff>();
    }
}
