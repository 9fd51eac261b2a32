/*
 * Tracks team flag markers, each held in ViewModelList and tied to a world-space mount point.
 * Awake publishes the component as the static Instance and Start registers it as a binding source
 * under its class name. Bind lists an item at once and sets its mount point and offset after the
 * frame ends. UnBind removes items by that mount point, and the enable and disable hooks show or
 * hide their GameObjects. Items carry no display data, only a Transform and a binder.
 */
using DamageNumbersPro;
using Peppermint.DataBinding;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Assets.Scripts
{
    public class TeamFlagViewModel : MonoBehaviour
    {
        public static TeamFlagViewModel Instance;

        private void Awake()
        {
            Instance = this;
        }

        private void Start()
        {
            BindingHelper.AddSource(GetType().Name, this);
        }

        public static ItemViewModel Bind(Transform mountPoint, Vector3 offset)
        {
            if (Instance == null)
            {
                Debug.LogErrorFormat("TeamFlagViewModel not ready, pls check CreateMmoNameViewModel");
                return null;
            }

            // The item's WorldTargetBinder must be assigned before the frame ends, since
            // BindMountPoint dereferences it.
            var vm = new ItemViewModel();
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

            // ToList collects the matches first so the removals run over a separate list; this
            // filter reads TargetTransform on every item, so each needs its binder assigned.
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

            // The only lookup that skips items without a binder.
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
            // An UnBind made in the same frame as Bind runs before this point and does not match
            // the new item.
            yield return new WaitForEndOfFrame();
            vm.WorldTargetBinder.TargetTransform = mountPoint;
            vm.WorldTargetBinder.Offset = offset;
        }

        public ObservableList<ItemViewModel> ViewModelList { get; set; } = new ObservableList<ItemViewModel>();

        /// <summary>
        /// Both properties are plain fields rather than SetProperty calls, so changing them raises
        /// no notifications.
        /// </summary>
        public class ItemViewModel : BindableObject
        {
            private RectTransform _transform;
            private WorldTargetBinder _worldTargetBinder;

            #region Properties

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
