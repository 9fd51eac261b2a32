using Assets.Scripts.视图;
using Hope.Common.Meta;
using Hope.Common.Meta.Model;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.AddressableAssets;

namespace Peppermint.DataBinding
{
    /// <summary>
    /// Drives one battle unit from its BattleItemViewModel, like MmoItemBinder does on the map. It
    /// loads the model into the CharacterModelBox, places and turns it, and once the model is in
    /// place hands itself to the view model through SetModelReady.
    /// </summary>
    [Binder]
    [RequireComponent(typeof(CharacterModelBox))]
    [AddComponentMenu("Peppermint/Data Binding/Binder/UI/BattleItem Binder")]
    public class BattleItemBinder : MonoBehaviour
    {
        /// <summary>
        /// Assigned in Start from the required component and null before then. The setters below
        /// check it for that reason.
        /// </summary>
        [HideInInspector]
        public CharacterModelBox ModelBox;

        private IDataContext dataContext;
        private List<IBinding> bindingList;

        private float _angle;
        private BattleItemViewModel _viewModel;

        public BattleItemViewModel ViewModel
        {
            get => _viewModel;
            set
            {
                // A null assignment is ignored, so the last non-null view model stays bound.
                if (value == null)
                    return;
                _viewModel = value;
                // A model that finished loading before the view model arrived is handed over now.
                if (ModelBox != null && ModelBox.Model != null)
                    _viewModel.SetModelReady(this);
            }
        }

        public object ModelName
        {
            // Each non-null value starts another load coroutine.
            set => LoadModel(value);
        }

        public Vector3 TeleportPosition
        {
            set => transform.position = value;
        }

        public float Angle
        {
            set
            {
                // Kept so that a model which finishes loading later is turned to the latest angle.
                _angle = value;
                if (ModelBox != null && ModelBox.Model != null)
                    ModelBox.Model.SetAngle(value, true);
            }
        }

        void Start()
        {
            ModelBox = GetComponent<CharacterModelBox>();
            // Without the box no bindings are made, and the unit stays unbound.
            if (ModelBox == null)
            {
                Debug.LogError("Require CharacterModelBox Component", gameObject);
                return;
            }
            CreateBinding();
        }

        void OnDestroy()
        {
            BindingUtility.RemoveBinding(bindingList, dataContext);
        }

        private void CreateBinding()
        {
            bindingList = new List<IBinding>();
            bindingList.Add(new Binding(nameof(TeleportPosition), this, nameof(TeleportPosition)));
            bindingList.Add(new Binding(nameof(Angle), this, nameof(Angle)));
            bindingList.Add(new Binding(nameof(ViewModel), this, nameof(ViewModel)));
            bindingList.Add(new Binding(nameof(ModelName), this, nameof(ModelName)));

            BindingUtility.AddBinding(bindingList, transform, out dataContext);
        }

        private void LoadModel(object value)
        {
            if (value == null)
                return;
            StartCoroutine(LoadModelAsync(value.ToString()));
        }

        IEnumerator LoadModelAsync(string modelName)
        {
            // An unknown model name loads nothing, so the unit never reports ready.
            ModelObject modelMeta = MetaTable<ModelObject>.ItemList.FirstOrDefault(p => p.Name == modelName);
            if (modelMeta == null)
                yield break;

            var asset = modelMeta.ModelPrefab;
            // A prefab key missing from AddressKeyList falls back to the default model.
            if (!GameManager.AddressKeyList.Contains(asset))
            {
                Debug.LogFormat("***小错误1：模型不存在：" + asset);
                asset = GameManager.DefaultModelName;
            }

            // Spawned far away under the box, and moved to the box origin only once loading has
            // finished.
            var asyncHandler = Addressables.InstantiateAsync(asset, new Vector3(9999, 9999, 9999), Quaternion.identity, ModelBox.transform);
            yield return asyncHandler;
            // On failure Model is left as it was and the view model is never told the unit is
            // ready.
            if (asyncHandler.Status != UnityEngine.ResourceManagement.AsyncOperations.AsyncOperationStatus.Succeeded)
                yield break;

            GameObject obj = asyncHandler.Result;
            obj.transform.localPosition = Vector3.zero;
            ModelBox.Model = obj.GetComponent<CharacterModel>();
            ModelBox.Model.SetAngle(_angle, true);

            // If no view model is set yet, the ViewModel setter makes this call once one arrives.
            _viewModel?.SetModelReady(this);
        }
    }
}
