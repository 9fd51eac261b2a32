// Stand-in for Peppermint.DataBinding: bindings that copy a source path to a target member, data contexts and the source registry.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace Peppermint.DataBinding
{
    public interface IBinding
    {
        bool IsBound { get; }

        void Bind(object source);

        void Unbind();

        void UpdateTarget();
    }

    public interface IDataContext
    {
        object Source { get; }

        void AddBinding(IBinding binding);

        void RemoveBinding(IBinding binding);
    }

    public interface IDynamicBindingAccessor
    {
        bool IsBound { get; }

        int ItemCount { get; }

        object GetItem(int index);

        void UpdateDynamicList();
    }

    public interface IDynamicController
    {
        void Init(IDynamicBindingAccessor accessor, object args);

        void GetDynamicItems(List<object> dynamicList);

        void UpdateView();
    }

    public struct IndexRange : IEquatable<IndexRange>
    {
        public static readonly IndexRange Empty = new IndexRange(-1, -1);

        public int Min;

        public int Max;

        public IndexRange(int min, int max)
        {
            Min = min;
            Max = max;
        }

        public bool Equals(IndexRange other) => Min == other.Min && Max == other.Max;

        public override bool Equals(object obj) => obj is IndexRange other && Equals(other);

        public override int GetHashCode() => Min * 397 ^ Max;

        public static bool operator ==(IndexRange a, IndexRange b) => a.Equals(b);

        public static bool operator !=(IndexRange a, IndexRange b) => !a.Equals(b);

        public override string ToString() => "[" + Min + ", " + Max + "]";
    }

    // Copies the value at sourcePath (dotted, e.g. "Player.Name") to the target's member, once when bound
    // and again whenever an object along the path raises PropertyChanged for its part of the path.
    public class Binding : IBinding
    {
        private const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        private readonly string[] _path;
        private readonly object _target;
        private readonly string _targetPath;
        private readonly List<(INotifyPropertyChanged Owner, Action<object, string> Handler)> _subscriptions = new List<(INotifyPropertyChanged, Action<object, string>)>();
        private object _source;

        public Binding(string sourcePath, object target, string targetPath)
        {
            _path = (sourcePath ?? "").Split('.');
            _target = target;
            _targetPath = targetPath;
        }

        public bool IsBound => _source != null;

        public void Bind(object source)
        {
            if (IsBound) Unbind();
            _source = source;
            Subscribe();
            UpdateTarget();
        }

        public void Unbind()
        {
            foreach (var s in _subscriptions) s.Owner.PropertyChanged -= s.Handler;
            _subscriptions.Clear();
            _source = null;
        }

        private void Subscribe()
        {
            foreach (var s in _subscriptions) s.Owner.PropertyChanged -= s.Handler;
            _subscriptions.Clear();
            object current = _source;
            for (int i = 0; i < _path.Length && current != null; i++)
            {
                if (current is INotifyPropertyChanged owner)
                {
                    string part = _path[i];
                    bool last = i == _path.Length - 1;
                    Action<object, string> handler = (sender, name) =>
                    {
                        if (!string.IsNullOrEmpty(name) && name != part) return;
                        if (!last) Subscribe();
                        UpdateTarget();
                    };
                    owner.PropertyChanged += handler;
                    _subscriptions.Add((owner, handler));
                }
                if (i < _path.Length - 1) current = GetMember(current, _path[i], out _);
            }
        }

        public void UpdateTarget()
        {
            if (_source == null || _target == null) return;
            if (_target is UnityEngine.Object unityTarget && unityTarget == null) return;
            object value = _source;
            foreach (string part in _path)
            {
                if (value == null) return;
                value = GetMember(value, part, out bool found);
                if (!found) return;
            }
            SetTarget(value);
        }

        private static object GetMember(object owner, string name, out bool found)
        {
            found = false;
            if (owner == null) return null;
            Type type = owner.GetType();
            PropertyInfo p = type.GetProperty(name, Members);
            if (p != null && p.CanRead && p.GetIndexParameters().Length == 0) { found = true; return p.GetValue(owner); }
            FieldInfo f = type.GetField(name, Members);
            if (f != null) { found = true; return f.GetValue(owner); }
            Debug.LogWarningFormat("Binding: {0} has no member {1}", type.Name, name);
            return null;
        }

        private void SetTarget(object value)
        {
            Type type = _target.GetType();
            PropertyInfo p = type.GetProperty(_targetPath, Members);
            FieldInfo f = p == null ? type.GetField(_targetPath, Members) : null;
            Type memberType = p?.PropertyType ?? f?.FieldType;
            if (memberType == null || (p != null && !p.CanWrite))
            {
                Debug.LogErrorFormat("Binding: {0} has no writable member {1}", type.Name, _targetPath);
                return;
            }
            object converted = Convert(value, memberType);
            if (p != null) p.SetValue(_target, converted); else f.SetValue(_target, converted);
        }

        private static object Convert(object value, Type type)
        {
            if (value == null) return type.IsValueType ? Activator.CreateInstance(type) : null;
            if (type.IsInstanceOfType(value)) return value;
            if (type == typeof(string)) return value.ToString();
            Type plain = Nullable.GetUnderlyingType(type) ?? type;
            if (plain.IsEnum) return Enum.ToObject(plain, value);
            return System.Convert.ChangeType(value, plain);
        }
    }

    // Named view models (BindingHelper.AddSource) and the data contexts waiting for them by name.
    public class BindingManager
    {
        public static BindingManager Instance { get; } = new BindingManager();

        private readonly Dictionary<string, object> _sources = new Dictionary<string, object>();
        private readonly List<DataContext> _contexts = new List<DataContext>();

        public void AddSource(object source, string name)
        {
            _sources[name] = source;
            foreach (DataContext context in _contexts.ToArray())
                if (context != null && context.sourceName == name) context.Source = source;
        }

        public object GetSource(string name) => name != null && _sources.TryGetValue(name, out object source) ? source : null;

        internal void Register(DataContext context)
        {
            if (!_contexts.Contains(context)) _contexts.Add(context);
            object source = GetSource(context.sourceName);
            if (source != null) context.Source = source;
        }

        internal void Unregister(DataContext context) => _contexts.Remove(context);
    }

    public static class BindingHelper
    {
        public static void AddSource(string name, object source) => BindingManager.Instance.AddSource(source, name);
    }

    // The binding scope of an object and its children. Its source is either set directly or is the
    // view model registered under sourceName.
    public class DataContext : MonoBehaviour, IDataContext
    {
        public string sourceName;

        private readonly List<IBinding> _bindings = new List<IBinding>();
        private object _source;

        public object Source
        {
            get => _source;
            set
            {
                if (ReferenceEquals(_source, value)) return;
                foreach (IBinding b in _bindings) b.Unbind();
                _source = value;
                if (value != null) foreach (IBinding b in _bindings.ToArray()) b.Bind(value);
            }
        }

        private void Awake() => Register();

        private void OnDestroy()
        {
            BindingManager.Instance.Unregister(this);
            foreach (IBinding b in _bindings) b.Unbind();
        }

        private void Register()
        {
            if (!string.IsNullOrEmpty(sourceName)) BindingManager.Instance.Register(this);
        }

        public void AddBinding(IBinding binding)
        {
            if (binding == null || _bindings.Contains(binding)) return;
            _bindings.Add(binding);
            if (_source == null) Register();
            if (_source != null && !binding.IsBound) binding.Bind(_source);
        }

        public void RemoveBinding(IBinding binding)
        {
            if (binding != null && _bindings.Remove(binding)) binding.Unbind();
        }
    }

    public static class BindingUtility
    {
        // The nearest DataContext on the transform or one of its parents.
        private static IDataContext FindDataContext(Transform transform)
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                DataContext context = t.GetComponent<DataContext>();
                if (context != null) return context;
            }
            return null;
        }

        public static void AddBinding(IBinding binding, Transform transform, out IDataContext dataContext)
            => AddBinding(new List<IBinding> { binding }, transform, out dataContext);

        public static void AddBinding(List<IBinding> bindingList, Transform transform, out IDataContext dataContext)
        {
            dataContext = FindDataContext(transform);
            if (dataContext == null)
            {
                Debug.LogError("Failed to find IDataContext for " + (transform != null ? transform.name : "null"));
                return;
            }
            foreach (IBinding binding in bindingList) dataContext.AddBinding(binding);
        }

        public static void RemoveBinding(IBinding binding, IDataContext dataContext)
        {
            if (binding != null) dataContext?.RemoveBinding(binding);
        }

        public static void RemoveBinding(List<IBinding> bindingList, IDataContext dataContext)
        {
            if (bindingList == null || dataContext == null) return;
            foreach (IBinding binding in bindingList) dataContext.RemoveBinding(binding);
        }
    }
}
