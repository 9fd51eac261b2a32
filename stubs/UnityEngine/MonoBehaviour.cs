// Stand-in for the Unity engine: MonoBehaviour (coroutines, InvokeRepeating) and the yield instructions the frame loop understands.
using System;
using System.Collections;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        // Unity refuses to start a coroutine on an inactive object; so does this stand-in.
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            var co = new Coroutine(this, routine);
            Engine.s_coroutines.Add(co);
            Engine.Step(co);
            return co;
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null && ReferenceEquals(routine.m_owner, this)) routine.Stop();
        }

        public void StopCoroutine(IEnumerator routine)
        {
            foreach (Coroutine co in Engine.s_coroutines.ToArray())
                if (ReferenceEquals(co.m_owner, this) && co.m_root == routine) co.Stop();
        }

        public void StopAllCoroutines()
        {
            foreach (Coroutine co in Engine.s_coroutines.ToArray())
                if (ReferenceEquals(co.m_owner, this)) co.Stop();
        }

        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            MethodInfo m = Engine.FindMessage(GetType(), methodName);
            if (m == null) { Debug.LogError("Trying to Invoke method: " + GetType().Name + "." + methodName + " couldn't be called."); return; }
            Engine.s_invokes.Add(new Engine.Invocation { Owner = this, Method = m, Next = Time.time + time, Rate = repeatRate });
        }

        public void Invoke(string methodName, float time) => InvokeRepeating(methodName, time, 0);

        public void CancelInvoke() => Engine.s_invokes.RemoveAll(i => ReferenceEquals(i.Owner, this));

        public void CancelInvoke(string methodName) => Engine.s_invokes.RemoveAll(i => ReferenceEquals(i.Owner, this) && i.Method.Name == methodName);
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;

        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current => null;

        public bool MoveNext() => keepWaiting;

        public virtual void Reset() { }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        private readonly Func<bool> m_Predicate;

        public WaitUntil(Func<bool> predicate) { m_Predicate = predicate; }

        public override bool keepWaiting => !m_Predicate();
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        private readonly Func<bool> m_Predicate;

        public WaitWhile(Func<bool> predicate) { m_Predicate = predicate; }

        public override bool keepWaiting => m_Predicate();
    }

    // A running coroutine: a stack of iterators (nested ones on top) and what the top one waits for.
    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour m_owner;
        internal readonly IEnumerator m_root;
        internal readonly System.Collections.Generic.Stack<IEnumerator> m_stack = new System.Collections.Generic.Stack<IEnumerator>();
        internal object m_wait;
        internal int m_frame;
        internal float m_until;
        internal bool m_done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            m_owner = owner;
            m_root = routine;
            m_stack.Push(routine);
        }

        internal void Stop()
        {
            m_done = true;
            Engine.s_coroutines.Remove(this);
        }
    }

    // Something that finishes later (a scene load, a web request); coroutines wait on isDone, and await works too.
    public class AsyncOperation : YieldInstruction
    {
        private bool m_isDone;
        private Action<AsyncOperation> m_completed;

        public bool isDone => m_isDone;

        /// <summary>
        /// Progress only ever reads 0 or 1 here; Unity reports values in between, such as up to 0.9
        /// while a scene loads.
        /// </summary>
        public virtual float progress => m_isDone ? 1f : 0f;

        /// <summary>
        /// Only stored here, and nothing reads it; in Unity, false holds a scene load at 0.9
        /// progress.
        /// </summary>
        public bool allowSceneActivation { get; set; } = true;

        public int priority { get; set; }

        public event Action<AsyncOperation> completed
        {
            add { if (m_isDone) Engine.Post(() => value(this)); else m_completed += value; }
            remove { m_completed -= value; }
        }

        internal void SetDone()
        {
            if (m_isDone) return;
            m_isDone = true;
            m_completed?.Invoke(this);
        }

        public System.Runtime.CompilerServices.TaskAwaiter GetAwaiter()
        {
            var tcs = new System.Threading.Tasks.TaskCompletionSource<bool>();
            if (m_isDone) tcs.SetResult(true); else m_completed += _ => tcs.TrySetResult(true);
            return ((System.Threading.Tasks.Task)tcs.Task).GetAwaiter();
        }
    }
}
