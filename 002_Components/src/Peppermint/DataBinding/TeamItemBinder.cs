/*
 * Binds the fixed paths "ModelName" and "TeleportPosition" to this object. A bound model name
 * loads that character into the CharacterModelBox, and a bound position teleports through MmoPath.
 * Start needs both components before any binding is made. Each load takes a new loadVersion
 * number, and when an instantiation finishes under an older number its result is released, so only
 * the latest request is kept.
 */
using Hope.Common.Meta;
using Hope.Common.Meta.Model;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.UI;
using UnityEngine.Playables;
using Components.Player.Scripts;

namespace Peppermint.DataBinding
{
    [Binder]
    [RequireComponent(typeof(CharacterModelBox))]
    [AddComponentMenu("Peppermint/Data Binding/Binder/UI/TeamItem Binder")]
    public class TeamItemBinder : MonoBehaviour
    {
        [HideInInspector] public CharacterModelBox ModelBox;
        private IDataContext dataContext;
        private List<IBinding> bindingList;
        [HideInInspector] public MmoPath MmoPath;
        private int loadVersion;
        private GameObject currentModel;

        // Use this for initialization
        void Start()
        {
            ModelBox = GetComponent<CharacterModelBox>();
            if (ModelBox == null)
            {
                Debug.LogError("Require CharacterModelBox Component", this.gameObject);
                return;
            }

            MmoPath = GetComponent<MmoPath>();
            if (MmoPath == null)
            {
                Debug.LogError("Require MmoPath Component", this.gameObject);
                return;
            }

            CreateBinding();
        }

        private void OnDestroy()
        {
            BindingUtility.RemoveBinding(bindingList, this.dataContext);
        }

        private void CreateBinding()
        {
            bindingList = new List<IBinding>();

            var modelNameBinding = new Binding("ModelName", this, "ModelName");
            var teleportPositionBinding = new Binding("TeleportPosition", this, "TeleportPosition");

            bindingList.Add(modelNameBinding);
            bindingList.Add(teleportPositionBinding);

            BindingUtility.AddBinding(bindingList, this.transform, out dataContext);
        }

        public object ModelName
        {
            set { LoadModel(value); }
        }
        private void LoadModel(object value)
        {
            // A null name is ignored and the current model stays.
            if (value == null) return;
            string modelName = value.ToString();
            this.StartCoroutine(this.LoadModelAsync(modelName));
        }

        private IEnumerator LoadModelAsync(string modelName)
        {
            // The version goes up before the meta lookup, so even an unknown name makes earlier
            // pending loads stale. For example, A takes 1 and B takes 2, so when A finishes it
            // sees 1 != 2 and is released.
            int version = ++loadVersion;
            ModelObject modelMeta = MetaTable<ModelObject>.ItemList.FirstOrDefault(p => p.Name == modelName);
            if(modelMeta == null)
                yield break;

            // The model is created far away, then moved to the local origin once it is accepted.
            var asyncHandler = Addressables.InstantiateAsync(modelMeta.ModelPrefab, new Vector3(9999, 9999, 9999), Quaternion.identity, this.transform);
            yield return asyncHandler;
            if (asyncHandler.Status != UnityEngine.ResourceManagement.AsyncOperations.AsyncOperationStatus.Succeeded)
                yield break;
            if (version != loadVersion)
            {
                Addressables.ReleaseInstance(asyncHandler.Result);
                yield break;
            }

            GameObject gameObject = asyncHandler.Result;
            // The old model is released only after the new one is ready, so the box is not left
            // empty while loading.
            if (currentModel != null)
                Addressables.ReleaseInstance(currentModel);
            currentModel = gameObject;
            gameObject.transform.localPosition = Vector3.zero;
            ModelBox.Model = gameObject.GetComponent<CharacterModel>();

            if (modelMeta != null)
            {
                ModelBox.Model.SetAngle(180 + modelMeta.RotationFix, true);
            }
            else
            {
                ModelBox.Model.SetAngle(0 + 180, true);
            }
        }

        private void TeleportToPosition(Vector3 value)
        {
            Vector3 teleportPosition = value;
            MmoPath?.Teleport(teleportPosition);
        }

        private void SetDestination(Vector3 targetPosition)
        {
            // A zero vector counts as no destination.
            if (targetPosition == Vector3.zero) return;

            this.MmoPath.canMove = true;
            this.MmoPath.SetDestination(targetPosition);
        }

        /// <summary>
        ///     接收设置地图位置
        /// </summary>
        public Vector3 TeleportPosition
        {
            // Every value the binding writes causes a teleport, even if it is the same position.
            set
            {
                TeleportToPosition(value);
            }
        }
    }
}
