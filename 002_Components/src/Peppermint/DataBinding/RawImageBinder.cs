/*
 * Shows a 3D model, picked by a bound model name, on this RawImage through a RenderTexture. Start
 * creates the texture from TextureSize, points RenderCamera at it and binds path to ModelName.
 * Each value set goes to LoadModel, which finds the ModelObject by name, releases the previous
 * instance and starts a coroutine that instantiates the prefab under the camera. _newModelName and
 * _loadedModelName differ while a load is pending, so OnEnable can retry a load skipped or stopped
 * while the object was inactive.
 */
using System.Collections;
using System.Linq;
using Components.Mmo.Scripts;
using Hope.Common.Meta;
using Hope.Common.Meta.Model;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.UI;

namespace Peppermint.DataBinding
{
    [Binder]
    [RequireComponent(typeof(RawImage))]
    [AddComponentMenu("Peppermint/Data Binding/Binder/UI/RawImage Binder")]
    public class RawImageBinder : MonoBehaviour
    {
        public string path;
        public string converterName;

        private RenderTexture _renderTexture;
        
        //RenderTexture組件參數
        public Camera RenderCamera;
        public Vector2 TextureSize;
        public Vector3 ModelPosition;

        private IBinding binding;
        private IDataContext dataContext;

        /// <summary>已載入的模型</summary>
        private string _loadedModelName = null;

        /// <summary>待載入的模型</summary>
        private string _newModelName = null;

        /// <summary> 模型數据 </summary>
        private ModelObject _meta;

        public string ModelName { set => LoadModel(value); }

        private CharacterModel _modelBox;

        // Use this for initialization
        private void Start()
        {
            // TextureSize is truncated to whole pixels, and the texture has a 24-bit depth buffer.
            _renderTexture = new RenderTexture((int)TextureSize.x, (int)TextureSize.y, 24);
            RenderCamera.targetTexture = _renderTexture;
            RenderCamera.clearFlags = CameraClearFlags.SolidColor;
            CreateBinding();
        }

        private void OnDestroy()
        {
            BindingUtility.RemoveBinding(this.binding, this.dataContext);
        }

        private void CreateBinding()
        {
            var rawImage = GetComponent<RawImage>();

            if (rawImage == null)
            {
                Debug.LogError("Require RawImage Component", this.gameObject);
                return;
            }

            rawImage.texture = _renderTexture;

            // The binding writes into the property named "ModelName", so that string must match
            // the property below.
            this.binding = new Binding(this.path, this, "ModelName");
            BindingUtility.AddBinding(this.binding, this.transform, out this.dataContext);
        }

        private void OnDisable()
        {
            StopAllCoroutines();
        }

        private void OnEnable()
        {
            // A load skipped because the object was inactive, or cut off by OnDisable, is started
            // again here.
            if (_newModelName != _loadedModelName)
            {
                LoadModel(_newModelName);
            }
        }

        public void LoadModel(string modelName)
        {
            this._newModelName = modelName;

            if (this._newModelName == null) //清空模型
            {
                if (this._modelBox != null) Addressables.ReleaseInstance(this._modelBox.gameObject);
                this._loadedModelName = null;
                return;
            } //可用此機制表達模型停用

            // _loadedModelName is set only after a successful load, so setting the same name again
            // while its load is still running restarts that load.
            if (this._newModelName == _loadedModelName) return; //名稱相同不重複加載

            // Stops any earlier load coroutine, so an older request cannot finish after this one.
            this.StopAllCoroutines();
            if (this._modelBox != null)
                Addressables.ReleaseInstance(this._modelBox.gameObject); //銷毀舊有模型

            // An unknown name still releases the old model but loads nothing.
            this._meta = MetaTable<ModelObject>.ItemList.FirstOrDefault(p => p.Name == this._newModelName);
            if (this._meta != null) //讀取模型
            {
                // Unity cannot start coroutines on an inactive object, so the request is left
                // pending for OnEnable.
                if (!this.gameObject.activeInHierarchy) return;
                this.StartCoroutine(this.LoadModelAsync(this._meta));
            }

        }

        private IEnumerator LoadModelAsync(ModelObject meta)
        {
            var asyncHandler = Addressables.InstantiateAsync(meta.ModelPrefab, ModelPosition, Quaternion.identity, this.RenderCamera.transform);
            yield return asyncHandler;

            if (asyncHandler.Status != UnityEngine.ResourceManagement.AsyncOperations.AsyncOperationStatus.Succeeded)
                yield break;

            _modelBox = asyncHandler.Result.GetComponent<CharacterModel>();
            _modelBox.transform.localPosition = ModelPosition;

            if (_modelBox != null)
            {
                // Turns the model by 180 degrees plus the per-model correction from its meta
                // entry.
                _modelBox.SetAngle(180 + this._meta.RotationFix, true);
            }



            MmoManager.SetLayerRecursively(_modelBox.gameObject, "Raw Image");
            _loadedModelName = meta.Name;

        }

    }
}
