// Stand-in for Peppermint.DataBinding: a list that raises collection-changed events.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Peppermint.DataBinding
{
    public enum NotifyCollectionChangedAction { Add, Remove, Replace, Move, Reset }

    public class NotifyCollectionChangedEventArgs : EventArgs
    {
        public NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction action) : this(action, null, null, -1, -1) { }

        public NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction action, IList changedItems)
            : this(action, action == NotifyCollectionChangedAction.Remove ? null : changedItems,
                   action == NotifyCollectionChangedAction.Remove ? changedItems : null, -1, -1) { }

        public NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction action, IList newItems, IList oldItems, int newStartingIndex, int oldStartingIndex)
        {
            Action = action;
            NewItems = newItems;
            OldItems = oldItems;
            NewStartingIndex = newStartingIndex;
            OldStartingIndex = oldStartingIndex;
        }

        public NotifyCollectionChangedAction Action { get; }

        public IList NewItems { get; }

        public IList OldItems { get; }

        public int NewStartingIndex { get; }

        public int OldStartingIndex { get; }
    }

    public interface INotifyCollectionChanged
    {
        event Action<object, NotifyCollectionChangedEventArgs> CollectionChanged;
    }

    // While IsNotifying is false no event is raised; NotifyCollectionChanged then reports a batch of changes at once.
    public class ObservableList<T> : IList<T>, IList, INotifyCollectionChanged, INotifyPropertyChanged
    {
        private readonly List<T> _items = new List<T>();

        public event Action<object, NotifyCollectionChangedEventArgs> CollectionChanged;

        public event Action<object, string> PropertyChanged;

        public bool IsNotifying { get; set; } = true;

        public int Count => _items.Count;

        public bool IsReadOnly => false;

        public T this[int index]
        {
            get => _items[index];
            set
            {
                T old = _items[index];
                _items[index] = value;
                Raise(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Replace, new[] { value }, new[] { old }, index, index), false);
            }
        }

        public void NotifyCollectionChanged(NotifyCollectionChangedEventArgs args)
        {
            CollectionChanged?.Invoke(this, args);
            PropertyChanged?.Invoke(this, "Count");
            PropertyChanged?.Invoke(this, "Item[]");
        }

        private void Raise(NotifyCollectionChangedEventArgs args, bool countChanged)
        {
            if (!IsNotifying) return;
            if (countChanged) PropertyChanged?.Invoke(this, "Count");
            PropertyChanged?.Invoke(this, "Item[]");
            CollectionChanged?.Invoke(this, args);
        }

        public void Add(T item) => Insert(_items.Count, item);

        public void AddRange(IEnumerable<T> items)
        {
            int start = _items.Count;
            var added = new List<T>(items);
            _items.AddRange(added);
            if (added.Count > 0) Raise(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, added, null, start, -1), true);
        }

        public void Insert(int index, T item)
        {
            _items.Insert(index, item);
            Raise(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, new[] { item }, null, index, -1), true);
        }

        public bool Remove(T item)
        {
            int index = _items.IndexOf(item);
            if (index < 0) return false;
            RemoveAt(index);
            return true;
        }

        public void RemoveAt(int index)
        {
            T old = _items[index];
            _items.RemoveAt(index);
            Raise(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, null, new[] { old }, -1, index), true);
        }

        public void Clear()
        {
            _items.Clear();
            Raise(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset), true);
        }

        public void Sort(Comparison<T> comparison)
        {
            _items.Sort(comparison);
            Raise(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset), false);
        }

        public bool Contains(T item) => _items.Contains(item);

        public int IndexOf(T item) => _items.IndexOf(item);

        public T[] ToArray() => _items.ToArray();

        public void CopyTo(T[] array, int arrayIndex) => _items.CopyTo(array, arrayIndex);

        public List<T>.Enumerator GetEnumerator() => _items.GetEnumerator();

        IEnumerator<T> IEnumerable<T>.GetEnumerator() => _items.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => _items.GetEnumerator();

        object IList.this[int index] { get => this[index]; set => this[index] = (T)value; }

        bool IList.IsFixedSize => false;

        bool ICollection.IsSynchronized => false;

        object ICollection.SyncRoot => this;

        int IList.Add(object value) { Add((T)value); return _items.Count - 1; }

        bool IList.Contains(object value) => value is T t && Contains(t);

        int IList.IndexOf(object value) => value is T t ? IndexOf(t) : -1;

        void IList.Insert(int index, object value) => Insert(index, (T)value);

        void IList.Remove(object value) { if (value is T t) Remove(t); }

        void ICollection.CopyTo(Array array, int index) => ((ICollection)_items).CopyTo(array, index);
    }
}
