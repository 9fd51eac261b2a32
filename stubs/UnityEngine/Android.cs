// Stand-in for the Unity engine: the Android bridge. There is no Android here: every call does nothing and answers its type's default (false, 0, null).
using System;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        public AndroidJavaObject(string className, params object[] args) { this.className = className; }

        internal string className { get; }

        public void Call(string methodName, params object[] args) { }

        public T Call<T>(string methodName, params object[] args) => default;

        public void CallStatic(string methodName, params object[] args) { }

        public T CallStatic<T>(string methodName, params object[] args) => default;

        public T Get<T>(string fieldName) => default;

        public T GetStatic<T>(string fieldName) => default;

        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
