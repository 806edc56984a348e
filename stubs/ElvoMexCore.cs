// Stand-in for the maker's core library (org.ElvoMex.Core): settings, the data model with its events,
// logging, translation and small utilities.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using org.ElvoMex.Core.FiniteStateMachine;
using UnityEngine;

namespace org.ElvoMex.Core
{
    public static class Settings
    {
        public static GameModel Model;
        public static GameModel GlobalModel = new GameModel();
        public static FSM Fsm;

        public static void Invoke(string name, params object[] args) => Model.EventManager.Invoke(name, args);
    }

    public class EventManager
    {
        private readonly Dictionary<string, List<Delegate>> _listeners = new Dictionary<string, List<Delegate>>();

        public void Add(string name, Delegate listener)
        {
            if (!_listeners.TryGetValue(name, out var list))
                _listeners[name] = list = new List<Delegate>();
            list.Add(listener);
        }

        public void Remove(string name, Delegate listener)
        {
            if (_listeners.TryGetValue(name, out var list))
                list.Remove(listener);
        }

        // Calls the listeners of that name that take as many arguments.
        public void Invoke(string name, params object[] args)
        {
            if (!_listeners.TryGetValue(name, out var list))
                return;
            foreach (var listener in list.Where(l => l.Method.GetParameters().Length == args.Length).ToList())
            {
                try
                {
                    listener.DynamicInvoke(args);
                }
                catch (TargetInvocationException e)
                {
                    ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                }
            }
        }
    }

    public class GameModel
    {
        private readonly Dictionary<string, object> _attributes;

        public EventManager EventManager { get; } = new EventManager();

        public GameModel(Dictionary<string, object> attributes = null)
        {
            _attributes = attributes ?? new Dictionary<string, object>();
        }

        public T Get<T>(string key, T def = default) => _attributes.TryGetValue(key, out var value) && value is T t ? t : def;
        public long GetLong(string key, long def = 0) => _attributes.TryGetValue(key, out var value) && value is IConvertible c ? Convert.ToInt64(c) : def;
        public int GetInt(string key, int def = 0) => (int)GetLong(key, def);
        public bool GetBool(string key, bool def = false) => Get(key, def);
        public List<T> GetList<T>(string key, List<T> def = null) => Get(key, def);

        // Stores the value, then hands it to the listeners of that key.
        public void Set(string key, object value)
        {
            _attributes[key] = value;
            EventManager.Invoke(key, value);
        }
    }

    public static class Log
    {
        public static void Debug(object message) => Console.WriteLine($"[DEBUG] {message}");
        public static void Info(object message) => Console.WriteLine($"[INFO] {message}");
        public static void Warn(object message) => Console.WriteLine($"[WARN] {message}");
        public static void Error(object message) => Console.WriteLine($"[ERROR] {message}");
    }
}

namespace org.ElvoMex.Core.Translation
{
    public static class Text
    {
        // No translation tables here: the key is the text.
        public static string Get(string key) => key;
    }
}

namespace org.ElvoMex.Core.Utils
{
    public static class VectorExtensions
    {
        public static Vector3 SetZ(this Vector3 v, float z) => new Vector3(v.x, v.y, z);
    }

    public static class StaticUtils
    {
        public static int IndexOf<T>(T[] array, T value) => Array.IndexOf(array, value);
    }

    public class TextChange
    {
    }
}

namespace org.ElvoMex.Core.Internal
{
    public enum StatsEventType
    {
        rocket_take_timeout_x2,
        rocket_take_timeout_x5,
        rocket_take_timeout_x10,
        rocket_take_timeout_x50,
        rocket_take_timeout_x100,
        rocket_take_timeout_x500,
        rocket_take_timeout_x1000
    }
}

namespace org.ElvoMex.Tools.Internal
{
    public class DisconnectException : Exception
    {
        public DisconnectException() : base("Not connected")
        {
        }
    }

    public class GameTcpException<T> : Exception
    {
        public T Status { get; }

        public GameTcpException(T status) : base($"Server status {status}") => Status = status;
    }
}
