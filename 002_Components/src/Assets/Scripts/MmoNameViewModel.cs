/*
 * Manages floating name plates, each with a sprite, name and title, and each bound to a
 * world-space mount point through a shared ViewModelList. Awake publishes the component as the
 * static Instance and Start registers it as a binding source under its class name. Until Awake has
 * run, every static call does nothing, except Bind, which logs an error and returns null. Bind
 * lists an item at once; after the frame ends a coroutine attaches the mount point and offset and
 * renames the binder's GameObject after the item's name. UnBind and the enable and disable hooks
 * find items by that mount point.
 */
using DamageNumbersPro;
using DG.Tweening;
using Hope.Common;
using Peppermint.DataBinding;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts
{
    public class MmoNameViewModel : MonoBehaviour
    {
        public static MmoNameViewModel Instance;
        public Transform ChildContainer;

        private void Awake()
        {
            Instance = this;
        }

        private void Start()
        {
            BindingHelper.AddSource(GetType().Name, this);
        }

        /// <summary>
        /// Call SetName on the returned item within the same frame if the binder's GameObject
        /// should carry that name: Bind followed by SetName("Guard", color) before the frame ends
        /// gives a GameObject named Guard, while a SetName one frame later leaves the name set at
        /// end of frame.
        /// </summary>
        public static ItemViewModel Bind(Transform mountPoint, Vector3 offset)
        {
            if (Instance == null)
            {
                Debug.LogErrorFormat("MmoNameViewModel not ready, pls check CreateMmoNameViewModel");
                return null;
            }

            var vm = new ItemViewModel();
            // Listed before WorldTargetBinder is set; it must be assigned before the frame ends,
            // since the coroutine dereferences it and this class never assigns it.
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

            // Matches are copied with ToList so the removals run over a separate list. Every
            // listed item needs its binder set here, and an item bound this frame has no target
            // yet, so it is not removed.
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

            // Only this lookup skips items whose binder is still null.
            var removingList = Instance.ViewModelList.Where(p => p.WorldTargetBinder != null && p.WorldTargetBinder.TargetTransform == mountPoint).ToList();
            foreach (var remove in removingList)
            {
                // Only the view is shown again; the item keeps its data and its place in the list.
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
            yield return new WaitForEndOfFrame();
            vm.WorldTargetBinder.TargetTransform = mountPoint;
            vm.WorldTargetBinder.Offset = offset;
            // MmoName is read once, here; later changes to MmoName do not rename the GameObject.
            vm.WorldTargetBinder.gameObject.name = vm.MmoName;
        }

        public ObservableList<ItemViewModel> ViewModelList { get; set; } = new ObservableList<ItemViewModel>();

        /// <summary>
        /// Each Set or Hide helper turns the matching Show flag on or off. The display fields go
        /// through SetProperty so bindings are notified, while Transform and WorldTargetBinder are
        /// plain fields.
        /// </summary>
        public class ItemViewModel : BindableObject
        {
            private bool _showSprite;
            private bool _showName;
            private bool _showTitle;
            private string _sprite;
            private string _mmoName;
            private string _mmoTitle;
            private Color _nameColor;
            private Color _titleColor;
            private RectTransform _transform;
            private WorldTargetBinder _worldTargetBinder;

            public void SetTitle(string mmoTitle, Color color)
            {
                ShowTitle = true;
                MmoTitle = mmoTitle;
                TitleColor = color;
            }

            public void SetName(string mmoName, Color color)
            {
                ShowName = true;
                MmoName = mmoName;
                NameColor = color;
            }

            /// <summary>
            /// MmoTitle and TitleColor are kept, so setting ShowTitle back to true shows the old
            /// title again.
            /// </summary>
            public void HideTitle()
            {
                ShowTitle = false;
            }
        
            /// <summary>
            /// MmoName is kept as well, so the GameObject name set at end of frame is unaffected.
            /// </summary>
            public void HideName()
            {
                ShowName = false;
            }

            #region Properties

            public bool ShowSprite
            {
                get => _showSprite;
                set => SetProperty(ref _showSprite, value);
            }
            
            public bool ShowName
            {
                get => _showName;
                set => SetProperty(ref _showName, value);
            }
            
            public bool ShowTitle
            {
                get => _showTitle;
                set => SetProperty(ref _showTitle, value);
            }
            
            public string Sprite
            {
                get => _sprite;
                set => SetProperty(ref _sprite, value);
            }

            public string MmoName
            {
                get => _mmoName;
                set => SetProperty(ref _mmoName, value);
            }
            
            public string MmoTitle
            {
                get => _mmoTitle;
                set => SetProperty(ref _mmoTitle, value);
            }

            public Color NameColor
            {
                get => _nameColor;
                set => SetProperty(ref _nameColor, value);
            }
            
            public Color TitleColor
            {
                get => _titleColor;
                set => SetProperty(ref _titleColor, value);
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
