// Stand-in for the Unity engine: Addressables and the ResourceManagement handles, over a folder of asset files (EngineHost.AssetFolder).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using UnityEngine.AddressableAssets.ResourceLocators;
using UnityEngine.ResourceManagement;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.ResourceManagement.ResourceLocations;
using UnityEngine.ResourceManagement.ResourceProviders;
using UnityEngine.SceneManagement;

namespace UnityEngine.AddressableAssets
{
    // How a key finds its file: the file EngineHost.AssetFolder/<key> if it exists, else the first file (by name) in
    // the key's folder whose name is the key's file name plus any extension, e.g. "GameSettings" -> GameSettings.json.
    // A TextAsset is the file's bytes; a ScriptableObject is a JSON file filled into a new instance; a missing one of
    // these fails with InvalidKeyException. Art (sprites, textures, clips) is a blank placeholder, found or not.
    // A GameObject key is a prefab the host registered (EngineHost.RegisterPrefab), else an empty placeholder object.
    // Nothing is ever left to download: download sizes are 0. Operations finish at the start of the next frame.
    public static class Addressables
    {
        public enum MergeMode { None = 0, UseFirst = 0, Union = 1, Intersection = 2 }

        internal static readonly Dictionary<string, (Action<GameObject> build, string[] labels)> s_prefabs = new Dictionary<string, (Action<GameObject>, string[])>();

        private class Locator : IResourceLocator
        {
            public string LocatorId => "AssetFolder";
        }

        internal static string FindFile(string key)
        {
            string root = EngineHost.AssetFolder;
            if (string.IsNullOrEmpty(key) || !Directory.Exists(root)) return null;
            string path = Path.Combine(root, key);
            if (File.Exists(path)) return path;
            string dir = Path.GetDirectoryName(path), file = Path.GetFileName(path);
            if (!Directory.Exists(dir)) return null;
            return Directory.GetFiles(dir, file + ".*").OrderBy(f => f, StringComparer.Ordinal).FirstOrDefault();
        }

        private static string KeyOf(object key) => key is IResourceLocation loc ? loc.PrimaryKey : key?.ToString();

        private static bool FindPrefab(string key, out Action<GameObject> build)
        {
            build = null;
            if (key == null) return false;
            if (s_prefabs.TryGetValue(key, out var p) || s_prefabs.TryGetValue(Path.ChangeExtension(key, null), out p)) build = p.build;
            return build != null;
        }

        private static AsyncOperationHandle<T> Later<T>(Func<T> work)
        {
            var op = new AsyncOperationHandle<T>(new Operation());
            Engine.Post(() =>
            {
                try { op.m_op.Complete(work(), null); }
                catch (Exception e) { op.m_op.Complete(null, e); }
            });
            return op;
        }

        public static AsyncOperationHandle<IResourceLocator> InitializeAsync() => Later<IResourceLocator>(() => new Locator());

        /// <summary>
        /// autoReleaseHandle is ignored here and in the calls below, so the handle stays valid
        /// after it ends; Addressables releases such a handle on completion.
        /// </summary>
        public static AsyncOperationHandle<IResourceLocator> InitializeAsync(bool autoReleaseHandle) => InitializeAsync();

        public static AsyncOperationHandle<List<string>> CheckForCatalogUpdates(bool autoReleaseHandle = true) => Later(() => new List<string>());

        public static AsyncOperationHandle<List<IResourceLocator>> UpdateCatalogs(IEnumerable<string> catalogs = null, bool autoReleaseHandle = true)
            => Later(() => new List<IResourceLocator> { new Locator() });

        public static AsyncOperationHandle<TObject> LoadAssetAsync<TObject>(object key) => Later(() => (TObject)Load(typeof(TObject), KeyOf(key)));

        private static object Load(Type type, string key)
        {
            string file = FindFile(key);
            if (type == typeof(GameObject)) return Build(key, true);
            if (typeof(Sprite).IsAssignableFrom(type)) return Sprite.Placeholder(key);
            if (typeof(Texture).IsAssignableFrom(type)) return new Texture2D(1, 1) { name = key };
            if (type == typeof(AudioClip) || type == typeof(Material)) return Activator.CreateInstance(type);
            if (file == null) throw new InvalidKeyException(key, type);
            if (type == typeof(TextAsset) || type == typeof(Object)) return new TextAsset(File.ReadAllBytes(file)) { name = key };
            if (typeof(ScriptableObject).IsAssignableFrom(type))
            {
                ScriptableObject so = ScriptableObject.CreateInstance(type);
                JsonConvert.PopulateObject(File.ReadAllText(file), so);
                so.name ??= Path.GetFileNameWithoutExtension(file);
                return so;
            }
            if (type == typeof(string)) return File.ReadAllText(file);
            if (type == typeof(byte[])) return File.ReadAllBytes(file);
            return JsonConvert.DeserializeObject(File.ReadAllText(file), type);
        }

        // A registered prefab is built by the host's code; an asset (a loaded prefab) never wakes, its copies do.
        private static GameObject Build(string key, bool asAsset)
        {
            var go = new GameObject(Path.GetFileNameWithoutExtension(key ?? "Prefab"));
            if (asAsset) { go.m_asset = true; go.m_scene = Engine.DontDestroyScene; }
            if (FindPrefab(key, out Action<GameObject> build)) Engine.Build(() => build(go));
            return go;
        }

        private static GameObject Instantiate(object key, Transform parent, bool worldSpace, (Vector3, Quaternion)? pose)
        {
            GameObject go = null;
            Engine.Build(() =>
            {
                go = Build(KeyOf(key), false);
                if (parent != null) go.transform.SetParent(parent, worldSpace);
                if (pose.HasValue) { go.transform.position = pose.Value.Item1; go.transform.rotation = pose.Value.Item2; }
            });
            return go;
        }

        public static AsyncOperationHandle<GameObject> InstantiateAsync(object key, Transform parent = null, bool instantiateInWorldSpace = false, bool trackHandle = true)
            => Later(() => Instantiate(key, parent, instantiateInWorldSpace, null));

        public static AsyncOperationHandle<GameObject> InstantiateAsync(object key, Vector3 position, Quaternion rotation, Transform parent = null, bool trackHandle = true)
            => Later(() => Instantiate(key, parent, true, (position, rotation)));

        /// <summary>
        /// Any object is destroyed and true is returned; Addressables returns false and leaves
        /// alone an object it did not instantiate.
        /// </summary>
        public static bool ReleaseInstance(GameObject instance)
        {
            if (instance == null) return false;
            Object.Destroy(instance);
            return true;
        }

        /// <summary>
        /// activateOnLoad and priority are ignored: the scene always activates on load, while
        /// Addressables with activateOnLoad false holds it until SceneInstance.ActivateAsync.
        /// </summary>
        public static AsyncOperationHandle<SceneInstance> LoadSceneAsync(object key, LoadSceneMode loadMode = LoadSceneMode.Single, bool activateOnLoad = true, int priority = 100)
        {
            string name = SceneManager.Resolve(KeyOf(key));
            var handle = new AsyncOperationHandle<SceneInstance>(new Operation());
            if (name == null)
            {
                Engine.Post(() => handle.m_op.Complete(null, new InvalidKeyException(KeyOf(key), typeof(SceneInstance))));
                return handle;
            }
            AsyncOperation op = SceneManager.LoadSceneAsync(name, loadMode);
            op.completed += _ => handle.m_op.Complete(new SceneInstance { Scene = SceneManager.GetActiveScene() }, null);
            return handle;
        }

        // A key's locations: the prefabs registered under it as a key or a label, else the file it names.
        public static AsyncOperationHandle<IList<IResourceLocation>> LoadResourceLocationsAsync(IEnumerable keys, MergeMode mode, Type type = null)
            => Later<IList<IResourceLocation>>(() =>
            {
                // type is ignored, so locations of every type come back; Addressables keeps only
                // those of that type.
                List<IResourceLocation> result = null;
                foreach (object k in keys)
                {
                    List<IResourceLocation> found = LocationsOf(KeyOf(k));
                    if (result == null) result = found;
                    else if (mode == MergeMode.Union) result = result.Union(found).ToList();
                    else if (mode == MergeMode.Intersection) result = result.Intersect(found).ToList();
                    else if (result.Count == 0) result = found;
                }
                return result ?? new List<IResourceLocation>();
            });

        public static AsyncOperationHandle<IList<IResourceLocation>> LoadResourceLocationsAsync(object key, Type type = null)
            => LoadResourceLocationsAsync(new[] { key }, MergeMode.Union, type);

        private static List<IResourceLocation> LocationsOf(string key)
        {
            var found = s_prefabs.Where(p => p.Key == key || p.Value.labels.Contains(key))
                .Select(p => (IResourceLocation)new ResourceLocationBase(p.Key, p.Key, typeof(GameObject))).ToList();
            string file = found.Count == 0 ? FindFile(key) : null;
            if (file != null) found.Add(new ResourceLocationBase(key, file, typeof(Object)));
            return found;
        }

        public static AsyncOperationHandle<long> GetDownloadSizeAsync(object key) => Later(() => 0L);

        public static AsyncOperationHandle<long> GetDownloadSizeAsync(IEnumerable keys) => Later(() => 0L);

        public static AsyncOperationHandle DownloadDependenciesAsync(IList<IResourceLocation> locations, bool autoReleaseHandle = false)
            => Later<object>(() => null);

        public static AsyncOperationHandle DownloadDependenciesAsync(object key, bool autoReleaseHandle = false) => Later<object>(() => null);

        /// <summary>
        /// Releasing only marks the handle invalid and unloads nothing, while Addressables drops a
        /// reference and frees the asset when none remain.
        /// </summary>
        public static void Release<TObject>(AsyncOperationHandle<TObject> handle) => handle.m_op?.Release();

        public static void Release(AsyncOperationHandle handle) => handle.m_op?.Release();

        public static void LogException(AsyncOperationHandle op, Exception ex) => Debug.LogException(ex);
    }

    public class InvalidKeyException : Exception
    {
        public InvalidKeyException(object key, Type type) : base("No asset found for key '" + key + "' of type " + type?.Name + ".")
        {
            Key = key;
            Type = type;
        }

        public object Key { get; }

        public Type Type { get; }
    }

    [Serializable]
    public class AssetReference
    {
        public AssetReference() { }

        public AssetReference(string guid) { AssetGUID = guid; }

        public string AssetGUID { get; set; }

        public object RuntimeKey => AssetGUID;

        public AsyncOperationHandle<TObject> LoadAssetAsync<TObject>() => Addressables.LoadAssetAsync<TObject>(RuntimeKey);

        public AsyncOperationHandle<GameObject> InstantiateAsync(Transform parent = null) => Addressables.InstantiateAsync(RuntimeKey, parent);
    }
}

namespace UnityEngine.AddressableAssets.ResourceLocators
{
    public interface IResourceLocator
    {
        string LocatorId { get; }
    }
}

namespace UnityEngine.ResourceManagement
{
    public class ResourceManager
    {
        // Called with every failed operation; when unset, the failure is logged.
        public static Action<AsyncOperationHandle, Exception> ExceptionHandler { get; set; }
    }
}

namespace UnityEngine.ResourceManagement.ResourceLocations
{
    public interface IResourceLocation
    {
        string PrimaryKey { get; }
        string InternalId { get; }
        Type ResourceType { get; }
    }

    public class ResourceLocationBase : IResourceLocation
    {
        public ResourceLocationBase(string primaryKey, string internalId, Type resourceType)
        {
            PrimaryKey = primaryKey;
            InternalId = internalId;
            ResourceType = resourceType;
        }

        public string PrimaryKey { get; }
        public string InternalId { get; }
        public Type ResourceType { get; }

        public override bool Equals(object obj) => obj is IResourceLocation l && l.PrimaryKey == PrimaryKey && l.InternalId == InternalId;
        public override int GetHashCode() => HashCode.Combine(PrimaryKey, InternalId);
        public override string ToString() => PrimaryKey;
    }
}

namespace UnityEngine.ResourceManagement.ResourceProviders
{
    public struct SceneInstance
    {
        public Scene Scene { get; set; }

        public AsyncOperation ActivateAsync()
        {
            var op = new AsyncOperation();
            op.SetDone();
            return op;
        }
    }
}

namespace UnityEngine.ResourceManagement.AsyncOperations
{
    public enum AsyncOperationStatus { None, Succeeded, Failed }

    public struct DownloadStatus
    {
        public long TotalBytes;
        public long DownloadedBytes;
        public bool IsDone;

        public float Percent => TotalBytes > 0 ? (float)DownloadedBytes / TotalBytes : (IsDone ? 1f : 0f);
    }

    internal sealed class Operation
    {
        public object Result;
        public AsyncOperationStatus Status;
        public Exception Error;
        public bool Released;
        public event Action Done;
        private readonly TaskCompletionSource<bool> m_task = new TaskCompletionSource<bool>();

        public bool IsDone => Status != AsyncOperationStatus.None;

        public Task Task => m_task.Task;

        public void Complete(object result, Exception error)
        {
            if (IsDone) return;
            Result = result;
            Error = error;
            Status = error == null ? AsyncOperationStatus.Succeeded : AsyncOperationStatus.Failed;
            if (error != null)
            {
                var handle = new AsyncOperationHandle(this);
                if (ResourceManager.ExceptionHandler != null) Engine.Guard(() => ResourceManager.ExceptionHandler(handle, error));
                else Debug.LogException(error);
            }
            Engine.Guard(() => Done?.Invoke());
            m_task.TrySetResult(true);
        }

        // A callback added after the end runs at the next frame.
        public void OnDone(Action callback)
        {
            if (IsDone) Engine.Post(callback); else Done += callback;
        }

        public void Release() => Released = true;
    }

    public struct AsyncOperationHandle : IEnumerator, IEquatable<AsyncOperationHandle>
    {
        internal readonly Operation m_op;

        internal AsyncOperationHandle(Operation op) { m_op = op; }

        public bool IsDone => m_op != null && m_op.IsDone;
        public AsyncOperationStatus Status => m_op?.Status ?? AsyncOperationStatus.None;
        public object Result => m_op?.Result;
        public Exception OperationException => m_op?.Error;
        /// <summary>
        /// Progress jumps from 0 to 1, with no partial value as in Addressables.
        /// </summary>
        public float PercentComplete => IsDone ? 1f : 0f;
        public Task Task => m_op.Task;
        public bool IsValid() => m_op != null && !m_op.Released;
        public DownloadStatus GetDownloadStatus() => new DownloadStatus { IsDone = IsDone };

        public event Action<AsyncOperationHandle> Completed
        {
            add { var self = this; m_op.OnDone(() => value(self)); }
            // Removing a handler does nothing here; in Addressables it unsubscribes.
            remove { }
        }

        public AsyncOperationHandle<T> Convert<T>() => new AsyncOperationHandle<T>(m_op);

        object IEnumerator.Current => null;
        bool IEnumerator.MoveNext() => !IsDone;
        void IEnumerator.Reset() { }

        public bool Equals(AsyncOperationHandle other) => m_op == other.m_op;
        public override bool Equals(object obj) => obj is AsyncOperationHandle h && Equals(h);
        public override int GetHashCode() => m_op?.GetHashCode() ?? 0;
    }

    public struct AsyncOperationHandle<TObject> : IEnumerator, IEquatable<AsyncOperationHandle<TObject>>
    {
        internal readonly Operation m_op;

        internal AsyncOperationHandle(Operation op) { m_op = op; }

        public bool IsDone => m_op != null && m_op.IsDone;
        public AsyncOperationStatus Status => m_op?.Status ?? AsyncOperationStatus.None;
        public TObject Result => m_op?.Result is TObject r ? r : default;
        public Exception OperationException => m_op?.Error;
        public float PercentComplete => IsDone ? 1f : 0f;
        public Task<TObject> Task { get { var op = m_op; return op.Task.ContinueWith(_ => op.Result is TObject r ? r : default(TObject)); } }
        public bool IsValid() => m_op != null && !m_op.Released;
        public DownloadStatus GetDownloadStatus() => new DownloadStatus { IsDone = IsDone };

        public event Action<AsyncOperationHandle<TObject>> Completed
        {
            add { var self = this; m_op.OnDone(() => value(self)); }
            remove { }
        }

        public static implicit operator AsyncOperationHandle(AsyncOperationHandle<TObject> h) => new AsyncOperationHandle(h.m_op);

        public static explicit operator AsyncOperationHandle<TObject>(AsyncOperationHandle h) => new AsyncOperationHandle<TObject>(h.m_op);

        object IEnumerator.Current => null;
        bool IEnumerator.MoveNext() => !IsDone;
        void IEnumerator.Reset() { }

        public bool Equals(AsyncOperationHandle<TObject> other) => m_op == other.m_op;
        public override bool Equals(object obj) => obj is AsyncOperationHandle<TObject> h && Equals(h);
        public override int GetHashCode() => m_op?.GetHashCode() ?? 0;
    }
}
