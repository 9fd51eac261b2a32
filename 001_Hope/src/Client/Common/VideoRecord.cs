/*
 * Records a list of fight actions owned by one unit id. AddAction creates an Action whose FromId
 * is OwnerId, appends it to ActionList and returns it. Each Set and Add method on that Action
 * changes it and returns the same instance, so calls chain. Actions hold hurt and buff results,
 * units to add or remove, an effect name, a message and a combo count.
 */
using System;
using System.Collections.Generic;

namespace Hope.Client.Common
{
    public class VideoRecord
    {
        /// <summary>
        /// Common base of per-target outcomes: the affected unit id and whether it missed.
        /// </summary>
        public class Result
        {
            public string Id;
            public bool Miss;
        }

        /// <summary>
        /// HpChanged and MpChanged keep the signed amounts passed to AddHurt; no sign is imposed.
        /// </summary>
        public class HurtResult : Result
        {
            public bool Crit { get; set; }

            public bool Fatal { get; set; }

            public int HpChanged { get; set; }

            public int MpChanged { get; set; }
        }

        public class BuffResult : Result
        {
            public List<FightUnitModel.Buff> Buffs { get; set; }
        }

        /// <summary>
        /// One fight step; its list properties start empty, so the Add methods need no null check
        /// unless a caller assigns null.
        /// </summary>
        public class Action
        {
            public string FromId { get; set; }

            public string TargetId { get; set; }

            /// <summary>
            /// A public field, and SetCloseCombat only ever sets it to true; nothing here resets
            /// it.
            /// </summary>
            public bool CloseCombat;

            public string EffectName { get; set; }

            public List<FightUnitModel> ModelsAddedList { get; set; } = new List<FightUnitModel>();

            public List<string> ModelsRemoveList { get; set; } = new List<string>();

            public List<HurtResult> HurtResults { get; set; } = new List<HurtResult>();

            public List<BuffResult> BuffResults { get; set; } = new List<BuffResult>();

            public bool disableAttackAnimation { get; set; }

            public string Message;

            /// <summary>
            /// Defaults to 1 unless SetCombo overrides it; as a byte it ranges 0 to 255.
            /// </summary>
            public byte Combo { get; set; } = 1;

            /// <summary>
            /// Uses empty strings rather than null, matching VideoRecord's default OwnerId.
            /// </summary>
            public Action()
            {
                FromId = "";
                TargetId = "";
            }

            public Action(string fromId, string targetId)
            {
                FromId = fromId;
                TargetId = targetId;
            }

            /// <summary>
            /// Each setter below changes this action and returns it, so
            /// AddAction("t").SetCloseCombat().SetCombo(2) works as one chain.
            /// </summary>
            public Action SetAttacker(string id)
            {
                FromId = id;
                return this;
            }

            public Action SetCloseCombat()
            {
                CloseCombat = true;
                return this;
            }

            public Action SetEffect(string name)
            {
                EffectName = name;
                return this;
            }

            public Action SetMessage(string msg)
            {
                Message = msg;
                return this;
            }

            public Action SetCombo(byte count)
            {
                Combo = count;
                return this;
            }

            public Action AddModel(FightUnitModel model)
            {
                ModelsAddedList.Add(model);
                return this;
            }

            public Action RemoveModel(string id)
            {
                ModelsRemoveList.Add(id);
                return this;
            }

            /// <summary>
            /// 无攻击动画，别的动画照样有
            /// </summary>
            /// <returns></returns>
            public Action DisableAttackAnimation()
            {
                this.disableAttackAnimation = true;
                return this;
            }

            /// <summary>
            /// Appends one HurtResult: AddHurt("u1", -30, fatal: true) records id u1, HpChanged
            /// -30, MpChanged 0, Miss false, Crit false and Fatal true.
            /// </summary>
            public Action AddHurt(string id,
                int hpValue, int mpValue = 0,
                bool miss = false, bool crit = false, bool fatal = false)
            {
                var result = new HurtResult()
                {
                    Id = id,
                    HpChanged = hpValue,
                    MpChanged = mpValue,
                    Miss = miss,
                    Crit = crit,
                    Fatal = fatal
                };

                HurtResults.Add(result);
                return this;
            }

            public void FightUnitRemovedResult(string id)
            {
            }

            public void FightUnitAddResult(string id)
            {
            }
        }

        public List<Action> ActionList { get; set; } = new List<Action>();

        public string OwnerId { get; set; }

        public VideoRecord()
        {
            OwnerId = "";
        }

        public VideoRecord(string ownerId)
        {
            OwnerId = ownerId;
        }

        /// <summary>
        /// For example, Create("a").AddAction("b") appends an action from a to b at the end of
        /// ActionList; omitting targetId leaves an empty target.
        /// </summary>
        public Action AddAction(string targetId = "")
        {
            var a = new Action();
            a.FromId = OwnerId;
            a.TargetId = targetId;
            ActionList.Add(a);

            return a;
        }

        /// <summary>
        /// Static shorthand for the ownerId constructor.
        /// </summary>
        public static VideoRecord Create(string ownerId)
        {
            return new VideoRecord(ownerId);
        }
    }
}
