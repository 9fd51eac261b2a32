// Stand-in for DOTween and MEC: tweens advance on the engine's frame loop (a hidden MonoBehaviour's Update), set their
// values and call their completion callbacks; nothing is drawn.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening.Plugins.Options
{
    public interface IPlugOptions { }

    public struct VectorOptions : IPlugOptions { }

    public struct ColorOptions : IPlugOptions { }

    public struct FloatOptions : IPlugOptions { }
}

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public abstract class Tween
    {
        public TweenCallback onComplete;

        internal object target;
        internal bool killed;
        internal bool started;

        // Moves the tween on by deltaTime; true once it has reached its end.
        internal abstract bool Advance(float deltaTime);

        internal bool TargetDestroyed => target is UnityEngine.Object o && o == null;

        internal void Complete()
        {
            killed = true;
            try { onComplete?.Invoke(); }
            catch (Exception e) { Debug.LogException(e); }
        }
    }

    public abstract class Tweener : Tween { }

    public sealed class Sequence : Tween
    {
        internal readonly Queue<Tween> Steps = new Queue<Tween>();

        internal override bool Advance(float deltaTime)
        {
            while (Steps.Count > 0)
            {
                Tween step = Steps.Peek();
                if (step.killed || step.TargetDestroyed) { Steps.Dequeue(); continue; }
                if (!step.Advance(deltaTime)) return false;
                Steps.Dequeue();
                step.Complete();
                deltaTime = 0;
            }
            return true;
        }
    }

    public static class DOTween
    {
        public static Sequence Sequence() => TweenRunner.Add(new Sequence());
    }

    // The hidden object whose Update moves every running tween.
    internal class TweenRunner : MonoBehaviour
    {
        private static TweenRunner _runner;
        private static readonly List<Tween> Running = new List<Tween>();

        internal static T Add<T>(T tween) where T : Tween
        {
            if (_runner == null)
            {
                Running.Clear();
                var go = new GameObject("[DOTween]");
                DontDestroyOnLoad(go);
                _runner = go.AddComponent<TweenRunner>();
            }
            Running.Add(tween);
            return tween;
        }

        internal static void Remove(Tween tween) => Running.Remove(tween);

        private void Update()
        {
            foreach (Tween tween in Running.ToArray())
            {
                if (tween.killed || tween.TargetDestroyed) { Running.Remove(tween); continue; }
                if (!tween.Advance(Time.deltaTime)) continue;
                Running.Remove(tween);
                tween.Complete();
            }
        }
    }

    public static class TweenSettingsExtensions
    {
        public static Sequence Append(this Sequence sequence, Tween tween)
        {
            TweenRunner.Remove(tween);
            sequence.Steps.Enqueue(tween);
            return sequence;
        }

        public static T OnComplete<T>(this T tween, TweenCallback action) where T : Tween
        {
            tween.onComplete = action;
            return tween;
        }
    }

    public static class TweenExtensions
    {
        public static void Kill(this Tween tween, bool complete = false)
        {
            if (tween == null || tween.killed) return;
            TweenRunner.Remove(tween);
            if (complete)
            {
                while (!tween.Advance(float.MaxValue)) { }
                tween.Complete();
            }
            tween.killed = true;
        }
    }

    public static class ShortcutExtensions
    {
        public static TweenerCore<Vector3, Vector3, VectorOptions> DOScale(this Transform target, Vector3 endValue, float duration)
            => TweenerCore<Vector3, Vector3, VectorOptions>.To(target, () => target.localScale, v => target.localScale = v, endValue, duration, Vector3.Lerp);

        /// <summary>
        /// snapping is ignored here and in DOLocalMoveX, whereas DOTween rounds the values to whole
        /// numbers when it is true.
        /// </summary>
        public static TweenerCore<Vector3, Vector3, VectorOptions> DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
            => TweenerCore<Vector3, Vector3, VectorOptions>.To(target, () => target.localPosition, v => target.localPosition = v, endValue, duration, Vector3.Lerp);

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOLocalMoveX(this Transform target, float endValue, float duration, bool snapping = false)
            => TweenerCore<Vector3, Vector3, VectorOptions>.To(target, () => target.localPosition, v => target.localPosition = v,
                new Vector3(endValue, 0, 0), duration, (from, to, t) => new Vector3(from.x + (to.x - from.x) * t, from.y, from.z));
    }

    public static class DOTweenModuleUI
    {
        public static TweenerCore<Color, Color, ColorOptions> DOFade(this Graphic target, float endValue, float duration)
            => TweenerCore<Color, Color, ColorOptions>.To(target, () => target.color, c => target.color = c, new Color(0, 0, 0, endValue), duration,
                (from, to, t) => new Color(from.r, from.g, from.b, from.a + (to.a - from.a) * t));

        public static TweenerCore<float, float, FloatOptions> DOFade(this CanvasGroup target, float endValue, float duration)
            => TweenerCore<float, float, FloatOptions>.To(target, () => target.alpha, a => target.alpha = a, endValue, duration, (from, to, t) => from + (to - from) * t);
    }
}

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();

    public delegate void DOSetter<in T>(T pNewValue);

    // Takes its start value from the getter on its first frame, then sets the interpolated value each frame.
    public class TweenerCore<T1, T2, TPlugOptions> : Tweener where TPlugOptions : struct, IPlugOptions
    {
        private DOGetter<T1> _getter;
        private DOSetter<T1> _setter;
        private T2 _endValue;
        private float _duration, _elapsed;
        private Func<T1, T2, float, T1> _lerp;
        private T1 _startValue;

        internal static TweenerCore<T1, T2, TPlugOptions> To(object target, DOGetter<T1> getter, DOSetter<T1> setter, T2 endValue, float duration, Func<T1, T2, float, T1> lerp)
            => TweenRunner.Add(new TweenerCore<T1, T2, TPlugOptions>
            {
                target = target, _getter = getter, _setter = setter, _endValue = endValue, _duration = duration, _lerp = lerp
            });

        internal override bool Advance(float deltaTime)
        {
            if (!started) { started = true; _startValue = _getter(); }
            _elapsed += deltaTime;
            // t grows linearly in this stub, whereas DOTween applies its default ease (OutQuad)
            // when none is set.
            float t = _duration <= 0 ? 1 : Math.Min(1, _elapsed / _duration);
            _setter(_lerp(_startValue, _endValue, t));
            return t >= 1;
        }
    }
}

namespace MEC
{
    public struct CoroutineHandle : IEquatable<CoroutineHandle>
    {
        public CoroutineHandle(int key) { Key = key; }

        public int Key { get; }

        public bool Equals(CoroutineHandle other) => Key == other.Key;

        public override bool Equals(object obj) => obj is CoroutineHandle other && Equals(other);

        public override int GetHashCode() => Key;
    }

    public class Timing : MonoBehaviour
    {
        public static float LocalTime => Time.time;

        // The time at which the wait ends, which is what an MEC coroutine yields.
        public static float WaitForSeconds(float waitTime) => LocalTime + waitTime;
    }
}
