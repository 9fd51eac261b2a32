/*
 * Drives a character object from a view model through data binding. Start requires
 * CharacterModelBox and MmoPath, routes MmoPath's target-reached callback to a bound command, and
 * registers six bindings. The write-only binding targets load a model, teleport the character,
 * start following another character, or set a path destination. Models load asynchronously through
 * Addressables, and a version counter keeps only the most recent request. A teleport also moves
 * every view model in MmoManager's list whose Leader is this view model. Say shows a fading text
 * bubble.
 */
using Assets.Scripts.视图;
using Components.Mmo.Scripts;
using Components.Player.Scripts;
using DG.Tweening;
using Hope.Common.Meta;
using Hope.Common.Meta.Model;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.UI;

namespace Peppermint.DataBinding
{
    [Binder]
    [RequireComponent(typeof(CharacterModelBox))]
    [AddComponentMenu("Peppermint/Data Binding/Binder/UI/MmoItem Binder")]
    public class MmoItemBinder : MonoBehaviour
    {
        [HideInInspector]
        public CharacterModelBox ModelBox;


        //需要销毁
        private IDataContext dataContext;
        private List<IBinding> bindingList;

        //不需要销毁
        [HideInInspector]
        public MmoPath MmoPath;
        /// <summary>
        /// The parent of this Text is shown and hidden as the message bubble.
        /// </summary>
        public Text MessageText;
        private Tweener messageTweener;
        private MmoDestinationSetter ai;
        /// <summary>
        /// Incremented for each load request; a finished load whose captured version no longer
        /// matches is released instead of being shown.
        /// </summary>
        private int loadVersion;
        /// <summary>
        /// The model instance currently shown, released through Addressables when it is replaced.
        /// </summary>
        private GameObject currentModel;

        /// <summary>
        /// Kept so that a new follow target stops the coroutine still waiting for the previous one.
        /// </summary>
        private Coroutine _followUpCoroutine;

        /// <summary>
        /// Null or empty messages are ignored. A running fade is killed first so that its
        /// completion does not hide the new message. The new text fades from alpha 1 to 0.5 over
        /// 3s, then the bubble is hidden and the text cleared.
        /// </summary>
        public void Say(string message)
        {
            if (string.IsNullOrEmpty(message))
                return;

            if (messageTweener != null)
            {
                messageTweener.Kill();
            }
            MessageText.transform.parent.gameObject.SetActive(true);
            MessageText.text = message;
            Color color = MessageText.color;
            color.a = 1;
            MessageText.color = color;
            messageTweener = MessageText.DOFade(0.5f, 3);
            messageTweener.onComplete += () =>
            {
                MessageText.transform.parent.gameObject.SetActive(false);
                MessageText.text = "";
            };
        }

        /// <summary>
        /// Enables or disables every skinned and plain mesh renderer under this object, including
        /// those of the loaded model.
        /// </summary>
        public void Visible(bool visible)
        {
            SkinnedMeshRenderer[] renderers = GetComponentsInChildren<SkinnedMeshRenderer>();

            foreach (SkinnedMeshRenderer renderer in renderers)
            {
                renderer.enabled = visible;
            }

            MeshRenderer[] meshRenderers = GetComponentsInChildren<MeshRenderer>();
            foreach (MeshRenderer mesh in meshRenderers)
            {
                mesh.enabled = visible;
            }
        }

        /// <summary>
        /// Write-only binding targets: the bound value arrives as object and is passed straight to
        /// the matching method.
        /// </summary>
        public object ModelName
        {
            set => LoadModel(value);
        }

        public object TeleportPosition
        {
            set => TeleportToPosition(value);
        }

        public MmoItemViewModelFollower FollowUpTarget
        {
            set => StartFollowUp(value);
        }

        /// <summary>
        /// A null follower stops any pending follow and clears the mover's target, if a mover
        /// exists.
        /// </summary>
        private void StartFollowUp(MmoItemViewModelFollower vf)
        {
            if(_followUpCoroutine != null)
            {
                StopCoroutine(_followUpCoroutine);
            }
            if(vf == null)
            {
                if (ai != null)
                    ai.target = null;
                return;
            }
            _followUpCoroutine = StartCoroutine(FollowUpAsync(vf));
        }

        /// <summary>
        /// Waits until the followed view model has a binder, which happens once that binder
        /// receives its ViewModel binding. It then teleports to that binder's position and creates
        /// a MmoDestinationSetter if none exists. StartMoveDistance grows with Order: Order 2 gives
        /// 3.
        /// </summary>
        IEnumerator FollowUpAsync(MmoItemViewModelFollower vf)
        {
            var vm = vf.ViewModel;
            yield return new WaitUntil(() => vm.MyBinder != null);
            Debug.LogFormat($"FollowUpAsync");
            this.TeleportPosition = vm.MyBinder.transform.position;

            this.ai = this.gameObject.GetComponent<MmoDestinationSetter>();
            if (this.ai == null)
                this.ai = this.gameObject.AddComponent<MmoDestinationSetter>();

            this.ai.target = vm.MyBinder.transform;
            this.ai.StartMoveDistance = 1 + vf.Order;
            this.gameObject.GetComponent<MmoPath>().canMove = true;

        }




        MmoItemViewModel _viewModel;

        /// <summary>
        /// A null value is ignored. MyBinder links the view model back to this component, which
        /// FollowUpAsync and TeleportToPosition depend on.
        /// </summary>
        public MmoItemViewModel ViewModel
        {
            get => _viewModel;
            set
            {
                if (value == null)
                    return;
                _viewModel = value;
                _viewModel.MyBinder = this;
            }
        }

        Vector3 _destination;

        /// <summary>
        /// Stores the value, then forwards it to SetDestination, which ignores Vector3.zero.
        /// </summary>
        public Vector3 Destination
        {
            get => _destination;
            set
            {
                _destination = value;
                SetDestination(value);
            }
        }

        ICommand _onReachedTargetCommand;
        public ICommand OnReachedTargetCommand
        {
            get => _onReachedTargetCommand;
            set => _onReachedTargetCommand = value;
        }

        /// <summary>
        /// If either required component is missing, Start returns before any binding is created.
        /// </summary>
        void Start()
        {
            ModelBox = GetComponent<CharacterModelBox>();
            if (ModelBox == null)
            {
                Debug.LogError("Require CharacterModelBox Component", gameObject);
                return;
            }
            MmoPath = GetComponent<MmoPath>();
            if (MmoPath == null)
            {
                Debug.LogError("Require MmoPath Component", gameObject);
                return;
            }
            MmoPath.OnTargetReachedAction = OnReachedTarget;
            CreateBinding();
        }

        void OnDestroy()
        {
            BindingUtility.RemoveBinding(bindingList, dataContext);
        }


        public void OnReachedTarget()
        {
            OnReachedTargetCommand?.Execute();
        }


        /// <summary>
        /// Six bindings, each with the source path equal to the target property name.
        /// </summary>
        private void CreateBinding()
        {
            bindingList = new List<IBinding>();
            Binding modelBinding = new(nameof(ModelName), this, nameof(ModelName));
            Binding teleportPositionBinding = new(nameof(TeleportPosition), this, nameof(TeleportPosition));
            Binding followUpTargetBinding = new(nameof(FollowUpTarget), this, nameof(FollowUpTarget));
            Binding viewModelBinding = new(nameof(ViewModel), this, nameof(ViewModel));
            Binding destinationBinding = new(nameof(Destination), this, nameof(Destination));
            Binding onReachedTargetCommandBinding = new(nameof(OnReachedTargetCommand), this, nameof(OnReachedTargetCommand));

            bindingList.Add(modelBinding);
            bindingList.Add(teleportPositionBinding);
            bindingList.Add(followUpTargetBinding);
            bindingList.Add(viewModelBinding);
            bindingList.Add(destinationBinding);
            bindingList.Add(onReachedTargetCommandBinding);

            BindingUtility.AddBinding(bindingList, transform, out dataContext);
        }






        /// <summary>
        /// A null value is ignored; any other value is converted with ToString and looked up by
        /// model name.
        /// </summary>
        private void LoadModel(object value)
        {
            if (value == null)
            {
                return;
            }
            string modelName = value.ToString();
            StartCoroutine(LoadModelAsync(modelName));
        }

        IEnumerator LoadModelAsync(string modelName)
        {
            // The version is captured before any yield. Example: requests A then B raise
            // loadVersion to 2, so when A finishes with version 1 its instance is released.
            int version = ++loadVersion;
            ModelObject modelMeta = MetaTable<ModelObject>.ItemList.FirstOrDefault(p => p.Name == modelName);
            if (modelMeta == null)
            {
                yield break;
            }
            var asset = modelMeta.ModelPrefab;
            // A prefab key missing from GameManager.AddressKeyList is logged and replaced with
            // GameManager.DefaultModelName.
            if (GameManager.AddressKeyList.Contains(asset))
            {
                asset = modelMeta.ModelPrefab;
            }
            else
            {
                Debug.LogFormat("***小错误1：模型不存在：" + asset);
                asset = GameManager.DefaultModelName;
            }
            // Instantiated as a child at a far-away position; it is moved to local zero only after
            // the version check passes.
            var asyncHandler = Addressables.InstantiateAsync(asset, new Vector3(9999, 9999, 9999), Quaternion.identity, this.transform);
            yield return asyncHandler;

            // A failed load stops here and leaves the current model in place.
            if (asyncHandler.Status != UnityEngine.ResourceManagement.AsyncOperations.AsyncOperationStatus.Succeeded)
            {
                yield break;
            }
            if (version != loadVersion)
            {
                Addressables.ReleaseInstance(asyncHandler.Result);
                yield break;
            }
            GameObject obj = asyncHandler.Result;
            // The previous instance is released before the new one becomes current.
            if (currentModel != null)
                Addressables.ReleaseInstance(currentModel);
            currentModel = obj;
            obj.transform.localPosition = Vector3.zero;
            ModelBox.Model = obj.GetComponent<CharacterModel>();
            // Facing is 180 degrees plus the metadata's RotationFix; for example, a fix of 15
            // gives 195.
            if (modelMeta != null)
            {
                ModelBox.Model.SetAngle(180 + modelMeta.RotationFix);
            }
            else
            {
                ModelBox.Model.SetAngle(180);
            }




        }

        /// <summary>
        /// The value is unboxed to Vector3, so any other type throws InvalidCastException.
        /// </summary>
        private void TeleportToPosition(object value)
        {
            Vector3 destination = (Vector3)value;
            Debug.LogFormat($"TeleportToPosition = {destination}");
            MmoPath?.Teleport(destination);
            if (this.ViewModel != null)
            {
                // ToList takes a snapshot of the followers whose Leader is this view model. Each
                // one stops moving and gets the same TeleportPosition.
                foreach (var item in Components.Mmo.Scripts.MmoManager.Instance.MmoViewModelList.Where(p => p.Leader == this.ViewModel).ToList())
                {
                    item.MyBinder?.MmoPath?.StopMove();
                    item.TeleportPosition = destination;
                }
            }

        }

        /// <summary>
        /// Vector3.zero is treated as no destination; otherwise movement is enabled before the path
        /// target is set.
        /// </summary>
        void SetDestination(Vector3 targetPosition)
        {
            if (targetPosition == Vector3.zero)
                return;
            MmoPath.canMove = true;
            MmoPath.SetDestination(targetPosition);
        }
    }
}
