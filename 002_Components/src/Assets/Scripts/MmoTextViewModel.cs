/*
 * Shows short-lived text messages pinned to world-space mount points. Awake publishes the
 * component as the static Instance and Start registers it as a binding source under its class
 * name. Bind lists a new item straight away, and a coroutine later attaches it to its mount point
 * and starts a fade that ends by destroying the item's Text GameObject. OnTargetEnable and
 * OnTargetDisable show or hide the GameObjects of the items found by mount point, and UnBind drops
 * those items from the list.
 */
using MoreMountains.Feedbacks;
using MoreMountains.Tools;
using Peppermint.DataBinding;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DamageNumbersPro;
using DG.Tweening;
using Hope.Common;
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts
{
    public class MmoTextViewModel : MonoBehaviour
    {
        public static MmoTextViewModel Instance;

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
                Debug.LogErrorFormat("BattleUnitBarViewModel not ready, pls check BattleUnitBarViewModel");
                return null;
            }
        
            // The item's WorldTargetBinder and Text are not assigned anywhere in this class; both
            // must be set before the frame ends, because the coroutine uses them.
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

            // ToList collects the matches first so the removals run over a separate list; every
            // listed item needs its binder assigned for this filter.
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

            // Only this lookup skips items whose binder is null.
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

        /// <summary>
        /// After the end of the frame, sets the item's binder on the mount point at the offset, fades
        /// the Text alpha to 0 over 1.5 seconds and then destroys its GameObject. The item stays in
        /// ViewModelList until UnBind removes it.
        /// </summary>
        private IEnumerator BindMountPoint(Transform mountPoint, ItemViewModel vm, Vector3 offset)
        {
            yield return new WaitForEndOfFrame();
            vm.WorldTargetBinder.TargetTransform = mountPoint;
            vm.WorldTargetBinder.Offset = offset;
            // DOFade tweens the alpha of the Text colour; the callback runs only when the tween
            // completes, so a tween killed early leaves the GameObject in place.
            vm.Text.DOFade(0f, 1.5f).onComplete += () => {
                Destroy(vm.Text.gameObject);
            };
        }

        public ObservableList<ItemViewModel> ViewModelList { get; set; } = new ObservableList<ItemViewModel>();

        public class ItemViewModel : BindableObject
        {
            private string _message;
            private Color _messageColor;
            private Text _text;
            private RectTransform _transform;
            private WorldTargetBinder _worldTargetBinder;

            /// <summary>
            /// Writes the text, then the colour, and each write raises its own change notification
            /// through SetProperty.
            /// </summary>
            public void SetMessage(string message, Color color)
            {
                Message = message; 
                MessageColor = color;
            }

            #region Properties

            public string Message
            {
                get => _message;
                set => SetProperty(ref _message, value);
            }
            
            public Color MessageColor
            {
                get => _messageColor;
                set => SetProperty(ref _messageColor, value);
            }

            /// <summary>
            /// Plain field, so assigning it raises no notification; the coroutine fades this Text
            /// and destroys its GameObject.
            /// </summary>
            public Text Text
            {
                get => _text;
                set => _text = value;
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
