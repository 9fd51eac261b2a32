// Stand-in for Animancer: states advance on the engine's frame loop and fire their events and OnEnd; nothing is animated.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Animancer
{
    public enum FadeMode { FixedSpeed, FixedDuration, FromStart, NormalizedSpeed, NormalizedDuration, NormalizedFromStart }

    public struct AnimancerEvent
    {
        public float normalizedTime;

        public Action callback;

        public AnimancerEvent(float normalizedTime, Action callback)
        {
            this.normalizedTime = normalizedTime;
            this.callback = callback;
        }

        public class Sequence : IEnumerable<AnimancerEvent>
        {
            private readonly List<AnimancerEvent> _events = new List<AnimancerEvent>();

            // Called once each time the state reaches its end; not one of the listed events.
            public Action OnEnd { get; set; }

            public int Count => _events.Count;

            public AnimancerEvent this[int index] => _events[index];

            public void Add(AnimancerEvent animancerEvent) => _events.Add(animancerEvent);

            public void RemoveAll() => _events.Clear();

            public IEnumerator<AnimancerEvent> GetEnumerator() => _events.GetEnumerator();

            IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

            public class Serializable
            {
                public Sequence Sequence { get; } = new Sequence();
            }
        }
    }

    public interface ITransition
    {
        AnimancerState CreateState();

        void Apply(AnimancerState state);
    }

    public abstract class AnimancerNode { }

    public abstract class AnimancerState : AnimancerNode
    {
        private float _time;
        private bool _ended;

        // Length of the clip in seconds.
        public float Length { get; internal set; } = 1f;

        public float Speed { get; set; } = 1f;

        public AnimancerEvent.Sequence Events { get; internal set; } = new AnimancerEvent.Sequence();

        public float Time
        {
            get => _time;
            set { _time = value; _ended = false; }
        }

        public float NormalizedTime => Length > 0 ? _time / Length : 1f;

        internal void Update(float deltaTime)
        {
            float before = NormalizedTime;
            _time += deltaTime * Speed;
            float after = NormalizedTime;
            AnimancerEvent.Sequence events = Events;
            foreach (AnimancerEvent e in new List<AnimancerEvent>(events))
                if (e.normalizedTime > before && e.normalizedTime <= after || before == 0 && e.normalizedTime <= 0) e.callback?.Invoke();
            // OnEnd fires only once per pass of the end in this stub, whereas Animancer keeps
            // invoking its end event every frame after the end time.
            if (after >= 1 && !_ended)
            {
                _ended = true;
                events.OnEnd?.Invoke();
            }
        }

        public abstract class Transition<TState> : ITransition where TState : AnimancerState
        {
            public AnimancerEvent.Sequence.Serializable Events { get; } = new AnimancerEvent.Sequence.Serializable();

            public float Speed { get; set; } = 1f;

            public abstract AnimancerState CreateState();

            public virtual void Apply(AnimancerState state)
            {
                state.Speed = Speed;
                state.Events = Events.Sequence;
            }
        }
    }

    public class ClipState : AnimancerState
    {
        public class Transition : Transition<ClipState>
        {
            // The clip asset; only whether one is set matters here (the engine stand-in has no AnimationClip).
            public UnityEngine.Object Clip { get; set; }

            // The clip's length in seconds.
            public float Length { get; set; } = 1f;

            public float MaximumDuration => Speed != 0 ? Length / Math.Abs(Speed) : float.PositiveInfinity;

            public override AnimancerState CreateState() => new ClipState();

            public override void Apply(AnimancerState state)
            {
                base.Apply(state);
                state.Length = Length;
            }
        }
    }

    public class AnimancerPlayable
    {
        public static float GetFadeOutDuration(float minDuration) => minDuration;
    }

    // Plays one state at a time: playing another state stops the current one and starts the new one from its beginning.
    public class AnimancerComponent : MonoBehaviour
    {
        public enum DisableAction { Stop, Pause, Continue, Reset, Destroy }

        private readonly Dictionary<ITransition, AnimancerState> _states = new Dictionary<ITransition, AnimancerState>();

        public DisableAction ActionOnDisable { get; set; }

        public AnimancerState CurrentState { get; private set; }

        public AnimancerState Play(ITransition transition) => Play(transition, 0f, FadeMode.FixedSpeed);

        /// <summary>
        /// fadeDuration is ignored in this stub, and the new state takes over at once, whereas
        /// Animancer cross-fades over that time.
        /// </summary>
        public AnimancerState Play(ITransition transition, float fadeDuration, FadeMode mode = FadeMode.FixedSpeed)
        {
            if (!_states.TryGetValue(transition, out AnimancerState state)) _states[transition] = state = transition.CreateState();
            transition.Apply(state);
            if (state != CurrentState || mode == FadeMode.FromStart || mode == FadeMode.NormalizedFromStart) state.Time = 0;
            CurrentState = state;
            return state;
        }

        private void Update() => CurrentState?.Update(Time.deltaTime);

        private void OnDisable()
        {
            if (ActionOnDisable == DisableAction.Reset || ActionOnDisable == DisableAction.Stop)
            {
                if (CurrentState != null) CurrentState.Time = 0;
                CurrentState = null;
            }
        }
    }
}
