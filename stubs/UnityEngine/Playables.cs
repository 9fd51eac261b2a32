// Stand-in for the Unity engine: Playables and Timeline as plain data. Nothing plays a timeline here; graphs only hold their playables.
using System;
using System.Collections.Generic;
using UnityEngine.Playables;

namespace UnityEngine
{
    public interface IExposedPropertyTable
    {
        Object GetReferenceValue(string id, out bool idValid);
    }
}

namespace UnityEngine.Playables
{
    public interface IPlayable
    {
        PlayableHandle GetHandle();
    }

    public interface IPlayableBehaviour { }

    public interface IPlayableAsset { }

    // A node of a graph: its behaviour, inputs and local time.
    public sealed class PlayableHandle
    {
        internal PlayableGraph graph;
        internal object behaviour;
        internal readonly List<Playable> inputs = new List<Playable>();
        internal double time;
    }

    public struct FrameData
    {
        public float deltaTime { get; set; }
        public float weight { get; set; }
    }

    public struct PlayableGraph
    {
        private sealed class Data
        {
            public readonly List<Playable> roots = new List<Playable>();
            public IExposedPropertyTable resolver;
        }

        private Data m_data;

        public static PlayableGraph Create() => new PlayableGraph { m_data = new Data() };

        public IExposedPropertyTable GetResolver() => m_data?.resolver;

        public void SetResolver(IExposedPropertyTable resolver) { m_data ??= new Data(); m_data.resolver = resolver; }

        public Playable GetRootPlayable(int index) => m_data != null && index < m_data.roots.Count ? m_data.roots[index] : Playable.Null;

        internal void AddRoot(Playable p) { m_data ??= new Data(); m_data.roots.Add(p); }
    }

    public struct Playable : IPlayable, IEquatable<Playable>
    {
        internal PlayableHandle m_handle;

        internal Playable(PlayableHandle handle) { m_handle = handle; }

        public static Playable Null => new Playable(null);

        public PlayableHandle GetHandle() => m_handle;

        public bool Equals(Playable other) => m_handle == other.m_handle;
        public override bool Equals(object obj) => obj is Playable p && Equals(p);
        public override int GetHashCode() => m_handle?.GetHashCode() ?? 0;
    }

    public struct ScriptPlayable<T> : IPlayable, IEquatable<ScriptPlayable<T>> where T : class, IPlayableBehaviour, new()
    {
        private readonly PlayableHandle m_handle;

        private ScriptPlayable(PlayableHandle handle) { m_handle = handle; }

        public static ScriptPlayable<T> Create(PlayableGraph graph, int inputCount = 0) => Create(graph, new T(), inputCount);

        // The template is copied, so each playable has its own behaviour.
        public static ScriptPlayable<T> Create(PlayableGraph graph, T template, int inputCount = 0)
        {
            // OnPlayableCreate is never called here; Unity calls it on the new behaviour.
            T behaviour = template is ICloneable c ? (T)c.Clone() : template ?? new T();
            var handle = new PlayableHandle { graph = graph, behaviour = behaviour };
            for (int i = 0; i < inputCount; i++) handle.inputs.Add(Playable.Null);
            var playable = new ScriptPlayable<T>(handle);
            // Every created playable becomes a root here; Unity counts as roots only playables
            // with no outputs.
            graph.AddRoot(playable);
            return playable;
        }

        public T GetBehaviour() => m_handle?.behaviour as T;

        public PlayableHandle GetHandle() => m_handle;

        public static implicit operator Playable(ScriptPlayable<T> playable) => new Playable(playable.m_handle);

        public static explicit operator ScriptPlayable<T>(Playable playable) => new ScriptPlayable<T>(playable.GetHandle());

        public bool Equals(ScriptPlayable<T> other) => m_handle == other.m_handle;
        public override bool Equals(object obj) => obj is ScriptPlayable<T> p && Equals(p);
        public override int GetHashCode() => m_handle?.GetHashCode() ?? 0;
    }

    public static class PlayableExtensions
    {
        public static PlayableGraph GetGraph<U>(this U playable) where U : struct, IPlayable => playable.GetHandle()?.graph ?? default;

        public static Playable GetInput<U>(this U playable, int inputIndex) where U : struct, IPlayable => playable.GetHandle().inputs[inputIndex];

        public static int GetInputCount<U>(this U playable) where U : struct, IPlayable => playable.GetHandle()?.inputs.Count ?? 0;

        public static void SetInputCount<U>(this U playable, int value) where U : struct, IPlayable
        {
            var inputs = playable.GetHandle().inputs;
            while (inputs.Count < value) inputs.Add(Playable.Null);
            if (inputs.Count > value) inputs.RemoveRange(value, inputs.Count - value);
        }

        public static double GetTime<U>(this U playable) where U : struct, IPlayable => playable.GetHandle()?.time ?? 0;

        public static void SetTime<U>(this U playable, double value) where U : struct, IPlayable => playable.GetHandle().time = value;
    }

    [Serializable]
    public abstract class PlayableBehaviour : IPlayableBehaviour, ICloneable
    {
        public virtual void OnGraphStart(Playable playable) { }
        public virtual void OnGraphStop(Playable playable) { }
        public virtual void OnPlayableCreate(Playable playable) { }
        public virtual void OnPlayableDestroy(Playable playable) { }
        public virtual void OnBehaviourPlay(Playable playable, FrameData info) { }
        public virtual void OnBehaviourPause(Playable playable, FrameData info) { }
        public virtual void PrepareFrame(Playable playable, FrameData info) { }
        public virtual void ProcessFrame(Playable playable, FrameData info, object playerData) { }
        public virtual object Clone() => MemberwiseClone();
    }

    public abstract class PlayableAsset : ScriptableObject, IPlayableAsset
    {
        public abstract Playable CreatePlayable(PlayableGraph graph, GameObject owner);

        public virtual double duration => 0;
    }

    [Serializable]
    public struct ExposedReference<T> where T : Object
    {
        public string exposedName;
        public Object defaultValue;

        public T Resolve(IExposedPropertyTable resolver)
        {
            if (resolver != null && exposedName != null)
            {
                Object value = resolver.GetReferenceValue(exposedName, out bool valid);
                if (valid) return value as T;
            }
            return defaultValue as T;
        }
    }
}

namespace UnityEngine.Timeline
{
    [Flags]
    public enum ClipCaps { None = 0, Looping = 1, Extrapolation = 2, ClipIn = 4, SpeedMultiplier = 8, Blending = 16, All = 31 }

    public interface ITimelineClipAsset
    {
        ClipCaps clipCaps { get; }
    }

    public class TimelineClip
    {
        public Object asset { get; set; }
        public string displayName { get; set; }
        public double start { get; set; }
        public double duration { get; set; }
        public double end => start + duration;
    }

    public abstract class TrackAsset : PlayableAsset
    {
        private readonly List<TimelineClip> m_Clips = new List<TimelineClip>();

        public IEnumerable<TimelineClip> GetClips() => m_Clips;

        public TimelineClip CreateDefaultClip()
        {
            var clip = new TimelineClip();
            m_Clips.Add(clip);
            return clip;
        }

        /// <summary>
        /// Gives Playable.Null here; Unity builds a mixer playable with inputCount inputs.
        /// </summary>
        public virtual Playable CreateTrackMixer(PlayableGraph graph, GameObject go, int inputCount) => Playable.Null;

        public override Playable CreatePlayable(PlayableGraph graph, GameObject owner) => CreateTrackMixer(graph, owner, m_Clips.Count);
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class TrackColorAttribute : Attribute
    {
        public TrackColorAttribute(float r, float g, float b) { color = new Color(r, g, b); }

        public Color color { get; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class TrackClipTypeAttribute : Attribute
    {
        public TrackClipTypeAttribute(Type clipClass) { inspectedType = clipClass; }

        public readonly Type inspectedType;
    }
}
