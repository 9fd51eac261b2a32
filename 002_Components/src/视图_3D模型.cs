/*
 * Keeps a list of 3D models rendered for RawImageBinder targets, one entry per binder, and lays
 * them out side by side. AddModel starts a coroutine that, once the patch is ready, reuses or
 * creates the binder's entry, waits for its LoadModel, then places each entry at x = index × 10.
 * LoadModel skips the reload when a model with the same name is live; otherwise it releases the
 * old instance and instantiates the Addressables prefab under the entry's Transform. The static
 * ReleaseModel only removes the entry from the list.
 */
using System.Collections;
using System.Linq;
using Hope.Common.Meta.Model;
using Peppermint.DataBinding;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;

public class 视图_3D模型 : BindableMonoBehaviour
{
    /// <summary>
    /// Set in Awake; the static AddModel and ReleaseModel dereference it, so this component must
    /// have run Awake before they are called.
    /// </summary>
    public static 视图_3D模型 Instance;

    public ObservableList<ModelItemViewModel> ViewModelList { get; } = new ObservableList<ModelItemViewModel>();
    public float Space = 10;

    private void Awake()
    {
        Instance = this;
    }

    private void Start()
    {
        BindingHelper.AddSource(GetType().Name, this);
    }

    public static void AddModel(RawImageBinder rawModelLoader, ModelObject meta)
    {
        Instance.StartCoroutine(Instance.Add(rawModelLoader,meta));
    }

    public static void ReleaseModel(RawImageBinder rawModelLoader)
    {
        var viewmodel = Instance.ViewModelList.FirstOrDefault(p => p.RawModelLoader == rawModelLoader);
        if (viewmodel != null)
        {
            Instance.ViewModelList.Remove(viewmodel);
        }
    }
    
    private IEnumerator Add(RawImageBinder rawModelLoader, ModelObject meta)
    {
        // Before the patch is ready the request is dropped, not queued, so no entry is added.
        if (!视图_更新进度.PatchReady)
            yield break;

        var viewmodel = Instance.ViewModelList.FirstOrDefault(p => p.RawModelLoader == rawModelLoader);
        if (viewmodel == null)
        {
            viewmodel = new ModelItemViewModel(rawModelLoader,meta);//先计算位置，要保证不移动，不然先计算位置再加载，会和前面那个人的重叠
            Instance.ViewModelList.Add(viewmodel);
        }
        
        // 添加这个模型加载的协程
        yield return Instance.StartCoroutine(viewmodel.LoadModel(meta));
        //重新计算所有人的位置
        for (var i = 0; i < Instance.ViewModelList.Count; i++)
        {
            var model = Instance.ViewModelList[i];
            // Example: three entries sit at local x = 0, 10 and 20. After the first is removed,
            // the others shift down only on the next Add.
            var position = new Vector3(i * 10, 0, 0);
            model.Transform.localPosition = position;
        }
        yield break;
    }

    public class ModelItemViewModel:BindableObject
    {
        public ModelObject Meta;
        public GameObject ModelGameObject;
        public RawImageBinder RawModelLoader;
        
        private bool _loading;
        private Camera _camera;
        private Transform _transform;
        /// <summary>
        /// Per-entry lock in which true means free. EnterMmoWriteLock waits frame by frame until
        /// the flag is true, then sets it to false, and ExitMmoWriteLock sets it back, so
        /// overlapping LoadModel runs on one entry proceed one after another.
        /// </summary>
        bool _isMmoEnumeratorLocked = true;
        
        public ModelItemViewModel(RawImageBinder rawModelLoader, ModelObject modelObject)
        {
            RawModelLoader = rawModelLoader;
            Meta = modelObject;
        }
        public Camera Camera
        {
            get => _camera;
            set => _camera = value;
        }
        public Transform Transform
        {
            get
            {
                return _transform; 
            }
            set => _transform = value;
        }

        public IEnumerator LoadModel(ModelObject modelObject)
        {
            yield return EnterMmoWriteLock();
            // A live instance with the same model name needs no reload, but the lock still has to
            // be released on this early exit.
            if (Meta != null && Meta.Name == modelObject.Name && ModelGameObject != null)
            {
                ExitMmoWriteLock();
                yield break;
            }
            if(ModelGameObject != null)
            {
                // The previous instance is released before Meta changes, so switching models does
                // not keep the old instance alive.
                Addressables.ReleaseInstance(ModelGameObject);
            }
            Meta = modelObject;

            // 等待有位置了
            yield return new WaitForEndOfFrame();
            
            // Camera and Transform must be assigned before this point, since both are used without
            // null checks; the camera stays inactive until the model is placed.
            Camera.clearFlags = CameraClearFlags.Skybox;
            Camera.gameObject.SetActive(false);
            // The prefab spawns far from the origin and moves to RawModelLoader.ModelPosition only
            // after loading succeeds.
            var asyncHandler = Addressables.InstantiateAsync(Meta.ModelPrefab,new Vector3(10000,10000,10000),Quaternion.identity,Transform);
            yield return asyncHandler;
            if (asyncHandler.Status != AsyncOperationStatus.Succeeded)
            {
                ExitMmoWriteLock();
                yield break;
            }
            ModelGameObject = asyncHandler.Result;
            ModelGameObject.transform.localPosition = RawModelLoader.ModelPosition;
            Camera.gameObject.SetActive(true);
            var modelBox = ModelGameObject.GetComponent<CharacterModelBox>();
            if (modelBox != null)
            {
                // Example: a RotationFix of 15 sets the angle to 195, and a fix of 0 leaves the
                // base of 180.
                modelBox.Model.SetAngle(180+Meta.RotationFix, true);
            }
            ExitMmoWriteLock();
        }

        public void ReleaseModel()
        { 
            Addressables.ReleaseInstance(ModelGameObject);
        }
        IEnumerator EnterMmoWriteLock() {  //加锁的部分都是协程的，因为只能等到那个协程结束才能继续下一个人
            while(!_isMmoEnumeratorLocked){  
                yield return new WaitForEndOfFrame();  
            }  
            _isMmoEnumeratorLocked = false;  
        }  

        void ExitMmoWriteLock() {  
            _isMmoEnumeratorLocked = true;  
        }  

    }
}
