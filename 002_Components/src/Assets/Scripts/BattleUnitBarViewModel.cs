/*
 * Keeps a list of HP and MP bar view models, one per battle unit, each tied to a world-space mount
 * point. Awake stores the component in the static Instance and Start registers it as a binding
 * source under its class name. Every static call does nothing until Awake has run, except Bind,
 * which logs an error and returns null. Bind lists an item at once but attaches its mount point
 * and offset only after the frame ends, so lookups by mount point can match the item only from
 * then on.
 */
using DamageNumbersPro;
using Peppermint.DataBinding;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Assets.Scripts
{
    public class BattleUnitBarViewModel : MonoBehaviour
    {
        /// <summary>
        /// Set by Awake; if several of these components wake, the last one wins and every static
        /// call goes to it.
        /// </summary>
        public static BattleUnitBarViewModel Instance;

        private void Awake()
        {
            Instance = this;
        }

        private void Start()
        {
            BindingHelper.AddSource(GetType().Name, this);
        }

        /// <summary>
        /// Callers must handle a null result. Binding the same mountPoint twice yields two items,
        /// and a later UnBind removes both.
        /// </summary>
        public static ItemViewModel Bind(Transform mountPoint, Vector3 offset)
        {
            if (Instance == null)
            {
                Debug.LogErrorFormat("BattleUnitBarViewModel not ready, pls check BattleUnitBarViewModel");
                return null;
            }

            var vm = new ItemViewModel();
            // The item is listed now, but nothing in this class assigns its WorldTargetBinder, and
            // the coroutine dereferences it once the frame ends.
            Instance.ViewModelList.Add(vm);
            Instance.StartCoroutine(Instance.BindMountPoint(mountPoint, vm, offset));
            return vm;
        }

        public static void UnBind(Transform mountPoint)
        {
            if (Instance == null)
            {
                return;
            }

            // ToList copies the matches first so the removals run over a separate list. An item
            // bound in this same frame is not matched, because its TargetTransform is only set at
            // end of frame.
            var removingList = Instance.ViewModelList.Where(p => p.WorldTargetBinder.TargetTransform == mountPoint).ToList();
            foreach (var remove in removingList)
            {
                Instance.ViewModelList.Remove(remove);
            }
        }

        public static void OnTargetEnable(Transform mountPoint)
        {
            if (Instance == null)
            {
                return;
            }

            // Only this lookup skips items whose binder is null; UnBind and OnTargetDisable read
            // TargetTransform on every item, so every listed item needs its binder assigned.
            var removingList = Instance.ViewModelList.Where(p => p.WorldTargetBinder != null && p.WorldTargetBinder.TargetTransform == mountPoint).ToList();
            foreach (var remove in removingList)
            {
                remove.Transform.gameObject.SetActive(true);
            }
        }

        public static void OnTargetDisable(Transform mountPoint)
        {
            if (Instance == null)
            {
                return;
            }

            var removingList = Instance.ViewModelList.Where(p => p.WorldTargetBinder.TargetTransform == mountPoint).ToList();
            foreach (var remove in removingList)
            {
                remove.Transform.gameObject.SetActive(false);
            }
        }

        private IEnumerator BindMountPoint(Transform mountPoint, ItemViewModel vm, Vector3 offset)
        {
            // Resumes after the current frame has rendered; until then the item has no target and
            // no offset.
            yield return new WaitForEndOfFrame();
            vm.WorldTargetBinder.TargetTransform = mountPoint;
            vm.WorldTargetBinder.Offset = offset;
        }

        public ObservableList<ItemViewModel> ViewModelList { get; set; } = new ObservableList<ItemViewModel>();

        /// <summary>
        /// Bar flags and values go through SetProperty so bindings are notified of changes, while
        /// Transform and WorldTargetBinder are plain fields that raise no notification.
        /// </summary>
        public class ItemViewModel : BindableObject
        {
            private bool _showHpBar;
            private bool _showMpBar;
            private float _hpBar;
            private float _mpBar;
            private RectTransform _transform;
            private WorldTargetBinder _worldTargetBinder;

            /// <summary>
            /// Turns the bar on before writing the value, which is stored as given with no
            /// clamping.
            /// </summary>
            public void SetHpBar(float v)
            {
                ShowHpBar = true;
                HpBar = v;
            }

            public void SetMpBar(float v)
            {
                ShowMpBar = true;
                MpBar = v;
            }

            public void HideHpBar()
            {
                ShowHpBar = false;
            }
        
            public void HideMpBar()
            {
                ShowMpBar = false;
            }

            #region Properties

            public bool ShowHpBar
            {
                get => _showHpBar;
                set => SetProperty(ref _showHpBar, value);
            }
            
            public bool ShowMpBar
            {
                get => _showMpBar;
                set => SetProperty(ref _showMpBar, value);
            }
            
            public float HpBar
            {
                get => _hpBar;
                set => SetProperty(ref _hpBar, value);
            }
            
            public float MpBar
            {
                get => _mpBar;
                set => SetProperty(ref _mpBar, value);
            }

            public RectTransform Transform
            {
                get => _transform;
                set => _transform = value;
            }

            public WorldTargetBinder WorldTargetBinder
            {
                get => _worldTargetBinder;
                set => _worldTargetBinder = value;
            }

            #endregion
        }
    }
}
