// Stand-in for Doozy.Engine: a typed message bus and the game events sent over it.
using System;
using System.Collections.Generic;

namespace Doozy.Engine
{
    // A message reaches the listeners of its own type and of each base type up to Message.
    public class Message
    {
        private static readonly Dictionary<Type, List<(Delegate Key, Action<Message> Call)>> Listeners = new Dictionary<Type, List<(Delegate, Action<Message>)>>();

        public static void AddListener<T>(Action<T> callback) where T : Message
        {
            if (callback == null) return;
            if (!Listeners.TryGetValue(typeof(T), out var list)) Listeners[typeof(T)] = list = new List<(Delegate, Action<Message>)>();
            list.Add((callback, m => callback((T)m)));
        }

        public static void RemoveListener<T>(Action<T> callback) where T : Message
        {
            if (callback == null || !Listeners.TryGetValue(typeof(T), out var list)) return;
            int index = list.FindLastIndex(l => l.Key.Equals(callback));
            if (index >= 0) list.RemoveAt(index);
        }

        public static void Send<T>(T message) where T : Message
        {
            if (message == null) return;
            for (Type type = message.GetType(); type != null && typeof(Message).IsAssignableFrom(type); type = type.BaseType)
            {
                if (!Listeners.TryGetValue(type, out var list)) continue;
                foreach (var listener in list.ToArray()) listener.Call(message);
            }
        }
    }

    public enum SystemGameEvent { ApplicationQuit, Back }

    public class GameEventMessage : Message
    {
        public GameEventMessage(string eventName) { EventName = eventName; }

        public string EventName { get; }

        public static void SendEvent(string eventName) => Send(new GameEventMessage(eventName));

        public static void SendEvent(SystemGameEvent systemGameEvent) => SendEvent(systemGameEvent.ToString());
    }
}
