using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.视图;
using Components.Battle.Scripts;
using Hope.Common.Code;
using Hope.Common.Meta.Model;
using Hope.Common.Model;
using MoreMountains.Feedbacks;
using Peppermint.DataBinding;
using UnityEngine;
using UnityEngine.Events;
using Hope.Common;
using System;
using ExcelDataReader;


#if UNITY_EDITOR
using UnityEditor;
#endif

namespace Assets.Scripts.客户端
{
    public abstract class BattleSingleUnitBehaviour : MonoBehaviour, IEnumerator
    {
        protected ObservableList<BattleItemViewModel> ClientUnits;
        protected BattleUnitId OwnerId;
        protected BattleUnitId TargetId;
        protected object FunctionId;
        protected BattleClientBehaviorTypeCode AttackType;

        protected Dictionary<BattleUnitId, Dictionary<byte, object>> Snapshots = new Dictionary<BattleUnitId, Dictionary<byte, object>>();
        protected bool ReadonlyVideo;
        private bool isPreActionDone, isPostResultDone;

        public abstract void PreAction();

        private void Awake()
        {

        }

        private void Start()
        {
            SetPreActionDone(20);
            SetPostResultDone(20);
        }

        bool TryParse<T>(Dictionary<byte, object> dic, BattleParameterCode key, out T target)
        {
            target = default;
            if (!dic.TryGetValue((byte)key, out var typeCode))
                return false;
            target = (T)typeCode;
            return true;
        }

        public virtual void Setup(ObservableList<BattleItemViewModel> units, Dictionary<byte, object> record, bool readonlyVideo)
        {
            ClientUnits = units;
            ReadonlyVideo = readonlyVideo;

            TryParse<BattleUnitId>(record, BattleParameterCode.角色Id, out OwnerId);
            TryParse<BattleUnitId>(record, BattleParameterCode.目标Id, out TargetId);

            foreach (var item in record)
            {
                if (item.Key < 100)
                    continue;
                this.Snapshots.Add(BattleUnitId.FromByte(item.Key), (Dictionary<byte, object>)item.Value);
            }
            StartCoroutine(Play());
        }

        IEnumerator Play()
        {
            Debug.LogFormat("...正在开行PreAction {0}", ReadonlyVideo);
            PreAction();
            yield return new WaitUntil(PreActionChecker);
            Debug.LogFormat("...执行完毕PreAction");
            if (!ReadonlyVideo)
            {
                yield return StartCoroutine(PostResult());
            }
            this.SetPostResultDone();
        }

        bool PreActionChecker()
        {
           return this.isPreActionDone;
        }

        protected void SetPreActionDone(float second = 0)
        {
            if (second > 0)
            {
                StartCoroutine(DealyAction(second, () =>
                {
                    this.isPreActionDone = true;
                }));
                return;
            }
            this.isPreActionDone = true;
        }


        /// <summary>
        /// 表示可以进行下一个行为效果的校验策略了。
        /// </summary>
        void SetPostResultDone(float second = 0)
        {
            if (second > 0)
            {
                StartCoroutine(DealyAction(second, () =>
                {
                    this.isPostResultDone = true;
                    Destroy(this);
                }));
                return;
            }

            this.isPostResultDone = true;
            Destroy(this);
        }

        protected IEnumerator DealyAction(float second, Action action)
        {
            yield return new WaitForSeconds(second);
            action?.Invoke();
        }

        public object Current => null;
        public bool MoveNext()
        {
            return !this.isPostResultDone;
        }

        public void Reset()
        {

        }

        IEnumerator PostResult()
        {
            foreach (var item in Snapshots)
            {
            }
            yield return new WaitForSeconds(0.5f);
        }
    }

}
