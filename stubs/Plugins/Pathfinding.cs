// Stand-in for the A* Pathfinding Project: there is no navigation graph, a path is the straight line to its end, and a
// path follower moves along it on the engine's frame loop until it reaches its destination.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Pathfinding
{
    [AttributeUsage(AttributeTargets.Class)]
    public class UniqueComponentAttribute : Attribute
    {
        public string tag;
    }

    public abstract class VersionedMonoBehaviour : MonoBehaviour
    {
        protected virtual void Awake() { }
    }

    public class Path
    {
        public readonly List<Vector3> vectorPath = new List<Vector3>();

        // Paths are found at once here, so there is nothing to wait for.
        public void BlockUntilCalculated() { }
    }

    public class Seeker : VersionedMonoBehaviour
    {
        // The path goes to the AI on the same object, as a path it asked for would.
        public Path StartPath(Vector3 start, Vector3 end)
        {
            var path = new Path();
            path.vectorPath.Add(start);
            path.vectorPath.Add(end);
            GetComponent<AIBase>()?.OnPathComplete(path);
            return path;
        }
    }

    public abstract class MonoModifier : VersionedMonoBehaviour { }

    public class SimpleSmoothModifier : MonoModifier { }

    public interface IAstarAI
    {
        Vector3 destination { get; set; }

        bool canSearch { get; set; }

        bool canMove { get; set; }

        bool isStopped { get; set; }

        Action onSearchPath { get; set; }
    }

    [RequireComponent(typeof(Seeker))]
    public abstract class AIBase : VersionedMonoBehaviour
    {
        public bool canMove = true;

        public bool canSearch = true;

        public float repathRate = 0.5f;

        public float maxSpeed = 1f;

        public float endReachedDistance = 0.2f;

        public Seeker seeker;

        public Action onSearchPath;

        private float _lastRepath = float.NegativeInfinity;

        protected Vector3? PathEnd;
        protected bool Reached;

        public bool isStopped { get; set; }

        public Vector3 destination { get; set; } = new Vector3(float.PositiveInfinity, float.PositiveInfinity, float.PositiveInfinity);

        protected override void Awake()
        {
            base.Awake();
            seeker = GetComponent<Seeker>();
        }

        protected virtual void Start() { }

        public void SearchPath()
        {
            _lastRepath = Time.time;
            onSearchPath?.Invoke();
            if (!float.IsPositiveInfinity(destination.x)) (seeker ?? GetComponent<Seeker>()).StartPath(transform.position, destination);
        }

        internal void OnPathComplete(Path path)
        {
            PathEnd = path.vectorPath[path.vectorPath.Count - 1];
            Reached = false;
        }

        public virtual void OnTargetReached() { }

        // Moves toward the end of the current path at maxSpeed.
        protected virtual void MovementUpdateInternal(float deltaTime, out Vector3 nextPosition, out Quaternion nextRotation)
        {
            nextRotation = transform.rotation;
            nextPosition = PathEnd.HasValue ? Vector3.MoveTowards(transform.position, PathEnd.Value, maxSpeed * deltaTime) : transform.position;
        }

        private void Update()
        {
            if (canSearch && Time.time >= _lastRepath + repathRate) SearchPath();
            if (!canMove || isStopped || !PathEnd.HasValue) return;
            MovementUpdateInternal(Time.deltaTime, out Vector3 nextPosition, out Quaternion nextRotation);
            if (!canMove) return;
            transform.position = nextPosition;
            if (!Reached && Vector3.Distance(transform.position, PathEnd.Value) <= endReachedDistance)
            {
                Reached = true;
                OnTargetReached();
            }
        }
    }

    public class AIPath : AIBase, IAstarAI
    {
        public bool enableRotation = true;

        public float speed { get => maxSpeed; set => maxSpeed = value; }

        public float remainingDistance => PathEnd.HasValue ? Vector3.Distance(transform.position, PathEnd.Value) : float.PositiveInfinity;

        public void Teleport(Vector3 newPosition, bool clearPath = true)
        {
            transform.position = newPosition;
            if (clearPath) PathEnd = null;
        }

        bool IAstarAI.canSearch { get => canSearch; set => canSearch = value; }

        bool IAstarAI.canMove { get => canMove; set => canMove = value; }

        Action IAstarAI.onSearchPath { get => onSearchPath; set => onSearchPath = value; }
    }

    // Sends the AI on this object toward the target once the target is farther away than StartMoveDistance.
    [UniqueComponent(tag = "ai.destination")]
    public class AIDestinationSetter : VersionedMonoBehaviour
    {
        public Transform target;

        public float StartMoveDistance;

        private IAstarAI _ai;

        private void OnEnable()
        {
            _ai = GetComponent<IAstarAI>();
            if (_ai != null) _ai.onSearchPath += Update;
        }

        private void OnDisable()
        {
            if (_ai != null) _ai.onSearchPath -= Update;
        }

        private void Update()
        {
            if (target == null || _ai == null) return;
            if (Vector3.Distance(transform.position, target.position) <= StartMoveDistance) return;
            _ai.destination = target.position;
            _ai.isStopped = false;
            _ai.canMove = true;
        }
    }
}

// The scene's pathfinding object; with no navigation graph there is nothing to scan.
public class AstarPath : MonoBehaviour
{
    public static AstarPath active;

    private void Awake() => active = this;

    public void Scan() { }
}
