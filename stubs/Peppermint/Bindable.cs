// Stand-in for Peppermint.DataBinding: view-model bases that raise PropertyChanged from SetProperty, commands and attributes.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace Peppermint.DataBinding
{
    public interface INotifyPropertyChanged
    {
        event Action<object, string> PropertyChanged;
    }

    // The shared body of SetProperty. The optional bool that callers pass under several names
    // forces the notification when the value is unchanged.
    internal static class PropertySetter
    {
        public static bool Set<T>(object sender, Action<object, string> handler, ref T field, T value, string propertyName, bool forceNotify)
        {
            bool changed = !EqualityComparer<T>.Default.Equals(field, value);
            if (!changed && !forceNotify) return false;
            field = value;
            handler?.Invoke(sender, propertyName);
            return changed;
        }
    }

    public abstract class BindableObject : INotifyPropertyChanged
    {
        public event Action<object, string> PropertyChanged;

        protected bool SetProperty<T>(ref T field, T value, [CallerMemberName] string propertyName = null, bool updateNotify = false, bool bForcedNotify = false)
            => PropertySetter.Set(this, PropertyChanged, ref field, value, propertyName, updateNotify || bForcedNotify);

        protected bool SetProperty<T>(ref T field, T value, bool notifyChanged, [CallerMemberName] string propertyName = null)
            => PropertySetter.Set(this, PropertyChanged, ref field, value, propertyName, notifyChanged);

        protected bool SetProperty<T>(ref T field, T value, bool? isNotifying, [CallerMemberName] string propertyName = null)
            => PropertySetter.Set(this, PropertyChanged, ref field, value, propertyName, isNotifying == true);
    }

    public abstract class BindableMonoBehaviour : MonoBehaviour, INotifyPropertyChanged
    {
        public event Action<object, string> PropertyChanged;

        protected bool SetProperty<T>(ref T field, T value, [CallerMemberName] string propertyName = null, bool updateNotify = false, bool bForcedNotify = false)
            => PropertySetter.Set(this, PropertyChanged, ref field, value, propertyName, updateNotify || bForcedNotify);

        protected bool SetProperty<T>(ref T field, T value, bool notifyChanged, [CallerMemberName] string propertyName = null)
            => PropertySetter.Set(this, PropertyChanged, ref field, value, propertyName, notifyChanged);

        protected bool SetProperty<T>(ref T field, T value, bool? isNotifying, [CallerMemberName] string propertyName = null)
            => PropertySetter.Set(this, PropertyChanged, ref field, value, propertyName, isNotifying == true);
    }

    public interface ICommand
    {
        bool CanExecute();

        void Execute();
    }

    public class DelegateCommand : ICommand
    {
        private readonly Action _execute;
        private readonly Func<bool> _canExecute;

        public DelegateCommand(Action execute, Func<bool> canExecute = null)
        {
            _execute = execute ?? throw new ArgumentNullException(nameof(execute));
            _canExecute = canExecute;
        }

        public bool CanExecute() => _canExecute == null || _canExecute();

        public void Execute()
        {
            if (CanExecute()) _execute();
        }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class BindableAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Class)]
    public class BinderAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public class ObservableAttribute : Attribute { }

    public class SpriteSet : ScriptableObject
    {
        public List<Sprite> spriteList = new List<Sprite>();
    }
}

namespace Peppermint.DataBinding.UnityPersistence
{
    public static class PersistenceNamespace { }
}
