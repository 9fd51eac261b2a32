// Stand-ins for small Unity plugins: TMPro texts, PoolManager pools that spawn by instantiating, MoreMountains,
// ProCamera2D and Cinemachine as plain members that keep what is set, the ARPG camera controllers, and one type for each namespace used only in using lines.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public abstract class TMP_Text : MaskableGraphic
    {
        public virtual string text { get; set; } = "";

        public void SetText(string sourceText) => text = sourceText;
    }

    public class TextMeshProUGUI : TMP_Text { }

    public class TMP_Dropdown : Selectable
    {
        public int value { get; set; }
    }
}

namespace PathologicalGames
{
    // Instances are made by instantiating the prefab; despawned ones are deactivated and reused.
    public sealed class SpawnPool : MonoBehaviour, IList<Transform>
    {
        public string poolName = "";

        private readonly List<Transform> _spawned = new List<Transform>();
        private readonly Dictionary<Transform, List<Transform>> _despawned = new Dictionary<Transform, List<Transform>>();
        private readonly Dictionary<Transform, Transform> _prefabOf = new Dictionary<Transform, Transform>();

        private void Awake()
        {
            if (string.IsNullOrEmpty(poolName)) poolName = gameObject.name.Replace("Pool", "");
            PoolManager.Pools.Add(this);
        }

        private void OnDestroy() => PoolManager.Pools.Remove(poolName);

        public Transform Spawn(Transform prefab, Vector3 pos, Quaternion rot)
        {
            Transform instance = null;
            if (_despawned.TryGetValue(prefab, out List<Transform> idle))
                while (instance == null && idle.Count > 0) { instance = idle[idle.Count - 1]; idle.RemoveAt(idle.Count - 1); }
            if (instance == null)
            {
                instance = Instantiate(prefab.gameObject, pos, rot, transform).transform;
                _prefabOf[instance] = prefab;
            }
            instance.position = pos;
            instance.rotation = rot;
            instance.gameObject.SetActive(true);
            _spawned.Add(instance);
            return instance;
        }

        public T Spawn<T>(T prefab, Vector3 pos, Quaternion rot) where T : Component
            => Spawn(prefab.transform, pos, rot).GetComponent<T>();

        public T Spawn<T>(T prefab) where T : Component => Spawn(prefab, Vector3.zero, Quaternion.identity);

        public void Despawn(Transform instance)
        {
            if (!_spawned.Remove(instance)) return;
            instance.gameObject.SetActive(false);
            Transform prefab = _prefabOf[instance];
            if (!_despawned.TryGetValue(prefab, out List<Transform> idle)) _despawned[prefab] = idle = new List<Transform>();
            idle.Add(instance);
        }

        public void Despawn(Transform instance, float seconds) => StartCoroutine(DespawnLater(instance, seconds));

        private IEnumerator DespawnLater(Transform instance, float seconds)
        {
            yield return new WaitForSeconds(seconds);
            Despawn(instance);
        }

        public Transform this[int index] { get => _spawned[index]; set => throw new NotSupportedException(); }

        public int Count => _spawned.Count;

        public bool IsReadOnly => true;

        public int IndexOf(Transform item) => _spawned.IndexOf(item);

        public bool Contains(Transform item) => _spawned.Contains(item);

        public void CopyTo(Transform[] array, int arrayIndex) => _spawned.CopyTo(array, arrayIndex);

        public IEnumerator<Transform> GetEnumerator() => _spawned.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        void IList<Transform>.Insert(int index, Transform item) => throw new NotSupportedException();

        void IList<Transform>.RemoveAt(int index) => throw new NotSupportedException();

        void ICollection<Transform>.Add(Transform item) => throw new NotSupportedException();

        void ICollection<Transform>.Clear() => throw new NotSupportedException();

        bool ICollection<Transform>.Remove(Transform item) => throw new NotSupportedException();
    }

    public static class PoolManager
    {
        public static readonly SpawnPoolsDict Pools = new SpawnPoolsDict();
    }

    // The pools by name; a delegate added for a name runs when that pool is created, or at once if it exists.
    public class SpawnPoolsDict : Dictionary<string, SpawnPool>
    {
        public delegate void OnCreatedDelegate(SpawnPool pool);

        private readonly Dictionary<string, OnCreatedDelegate> _onCreated = new Dictionary<string, OnCreatedDelegate>();

        public void AddOnCreatedDelegate(string poolName, OnCreatedDelegate createdDelegate)
        {
            if (TryGetValue(poolName, out SpawnPool pool)) { createdDelegate(pool); return; }
            _onCreated.TryGetValue(poolName, out OnCreatedDelegate existing);
            _onCreated[poolName] = existing + createdDelegate;
        }

        internal void Add(SpawnPool pool)
        {
            this[pool.poolName] = pool;
            if (_onCreated.TryGetValue(pool.poolName, out OnCreatedDelegate created)) created(pool);
        }
    }
}

namespace MoreMountains.Tools
{
    public class MMSingleton<T> : MonoBehaviour where T : Component
    {
        protected static T _instance;

        // The living instance; one is made on a new object when there is none.
        public static T Instance
        {
            get
            {
                // Unlike the MoreMountains singleton, no existing instance in the scene is looked
                // for first, so asking before that object's Awake has run makes a second one.
                if (_instance == null) _instance = new GameObject(typeof(T).Name).AddComponent<T>();
                return _instance;
            }
        }

        protected virtual void Awake() => _instance = this as T;
    }
}

namespace MoreMountains.Feedbacks
{
    // Plays nothing; counts what it was asked to play.
    public class MMFeedbacks : MonoBehaviour
    {
        public int PlayCount { get; private set; }

        public void PlayFeedbacks() => PlayCount++;

        public void PlayFeedbacks(Vector3 position, float feedbacksIntensity = 1.0f) => PlayCount++;
    }
}

namespace MoreMountains.TopDownEngine
{
    public static class TopDownEngineNamespace { }
}

namespace Com.LuisPedroFonseca.ProCamera2D
{
    public class CameraTarget
    {
        public Transform TargetTransform;
    }

    public class ProCamera2D : MonoBehaviour
    {
        public static ProCamera2D Instance { get; private set; }

        public List<CameraTarget> CameraTargets = new List<CameraTarget>();

        private void Awake() => Instance = this;

        /// <summary>
        /// Influences, duration and offset are ignored here, as is duration on removal; ProCamera2D
        /// uses them to weight and offset the target and to ease it in or out.
        /// </summary>
        public CameraTarget AddCameraTarget(Transform targetTransform, float targetInfluenceH = 1f, float targetInfluenceV = 1f, float duration = 0f, Vector2 targetOffset = default)
        {
            var target = new CameraTarget { TargetTransform = targetTransform };
            CameraTargets.Add(target);
            return target;
        }

        public void RemoveCameraTarget(Transform targetTransform, float duration = 0f)
            => CameraTargets.RemoveAll(t => t.TargetTransform == targetTransform);
    }

    public abstract class BasePC2D : MonoBehaviour { }

    public class ProCamera2DNumericBoundaries : BasePC2D
    {
        public bool UseLeftBoundary, UseRightBoundary, UseTopBoundary, UseBottomBoundary;
        public float LeftBoundary, RightBoundary, TopBoundary, BottomBoundary;
    }
}

namespace Com.LuisPedroFonseca.ProCamera2D.TimelineExtension
{
    public enum PC2DAddOrRemoveCameraTarget { Add, Remove }
}

namespace Cinemachine
{
    public abstract class CinemachineVirtualCameraBase : MonoBehaviour
    {
        public int Priority = 10;
    }

    public class CinemachineVirtualCamera : CinemachineVirtualCameraBase
    {
        public Transform Follow, LookAt;
    }
}

namespace I2.Loc { public static class LocalizationManager { public static string CurrentLanguage = "Chinese"; } }

namespace I2.MiniJSON { public static class Json { } }

namespace Sirenix.OdinInspector { [AttributeUsage(AttributeTargets.All)] public class ButtonAttribute : Attribute { } }

namespace DamageNumbersPro { public class DamageNumber : MonoBehaviour { } }

namespace Lean.Gui { public class LeanButton : MonoBehaviour { } }

namespace UltimateJoystickSystem { public class UltimateJoystick : MonoBehaviour { } }

namespace Fishlabs { public static class FishlabsNamespace { } }

namespace Ez.Pooled { public static class EzPooledNamespace { } }

namespace Photon.Pun { public class MonoBehaviourPun : MonoBehaviour { } }

namespace Bright { public static class BrightNamespace { } }

namespace ByteDance.Union { public static class UnionNamespace { } }

/// <summary>Third-party orbit camera controllers the hero's camera carries; fetched with GetComponent only.</summary>
public class ARPGCameraController : MonoBehaviour { }

public class MobileARPGCameraController : MonoBehaviour
{
    public float startingDistance;
    public Transform target;
}
