// Stand-in for the maker's component base classes (org.ElvoMex.Core MonoBehaviourTool and Binder) and
// its animation component (org.ElvoMex.Tools.Anims.AnimCore.AxAnim).
using System;
using System.Collections.Generic;
using org.ElvoMex.Core.Path;
using UnityEngine;

namespace org.ElvoMex.Core
{
    public class MonoBehaviourTool : MonoBehaviour
    {
        private readonly List<System.Action> _awake = new List<System.Action>();
        private readonly List<System.Action> _start = new List<System.Action>();
        private readonly List<System.Action> _update = new List<System.Action>();
        private readonly List<System.Action> _destroy = new List<System.Action>();
        private readonly List<CPath> _paths = new List<CPath>();
        private CPath _path;

        public GameModel Model => Settings.Model;

        // Setting a path adds it to the ones updated each frame; the old one runs on unless stopped.
        public CPath Path
        {
            get => _path;
            set
            {
                _path = value;
                _paths.Add(value);
            }
        }

        public CPath CreateNewPath(bool stopAll = true)
        {
            if (stopAll)
                _paths.ForEach(p => p.StopPath());
            return Path = CPath.Create();
        }

        public void AddAwake(params System.Action[] actions) => _awake.AddRange(actions);
        public void AddStart(params System.Action[] actions) => _start.AddRange(actions);
        public void AddUpdate(params System.Action[] actions) => _update.AddRange(actions);
        public void AddDestroy(params System.Action[] actions) => _destroy.AddRange(actions);

        internal override void Awake() => _awake.ForEach(a => a());
        internal override void Start() => _start.ForEach(a => a());
        internal override void OnDestroy() => _destroy.ForEach(a => a());

        internal override void Update()
        {
            _update.ForEach(a => a());
            foreach (var path in _paths.ToArray())
                path.DoUpdate(Time.deltaTime);
            _paths.RemoveAll(p => !p.IsPlaying && p != _path);
        }
    }

    public class Binder : MonoBehaviourTool
    {
        private readonly List<(EventManager, string, Delegate)> _bound = new List<(EventManager, string, Delegate)>();

        public Binder()
        {
            AddStart(BindOnStart);
            AddDestroy(UnbindAll);
        }

        protected virtual void BindOnStart()
        {
        }

        public void AutoBind(string name, System.Action action) => Bind(name, action);
        public void AutoBind<T1>(string name, Action<T1> action) => Bind(name, action);
        public void AutoBind<T1, T2>(string name, Action<T1, T2> action) => Bind(name, action);
        public void AutoBind<T1, T2, T3>(string name, Action<T1, T2, T3> action) => Bind(name, action);
        public void AutoBind<T1, T2, T3, T4>(string name, Action<T1, T2, T3, T4> action) => Bind(name, action);

        private void Bind(string name, Delegate action)
        {
            Model.EventManager.Add(name, action);
            _bound.Add((Model.EventManager, name, action));
        }

        private void UnbindAll()
        {
            foreach (var (events, name, action) in _bound)
                events.Remove(name, action);
            _bound.Clear();
        }
    }
}

namespace org.ElvoMex.Tools.Anims.AnimCore
{
    // Plays over its own time, for timeAnim seconds.
    public class AxAnim : MonoBehaviour
    {
        public float timeAnim = 1f;

        public bool IsPlaying { get; private set; }
        public float Elapsed { get; private set; }

        protected virtual float Duration => timeAnim;

        public void Play()
        {
            if (Elapsed >= Duration)
                Elapsed = 0f;
            IsPlaying = true;
        }

        public void Stop() => IsPlaying = false;

        public void ResetThis() => Elapsed = 0f;

        internal override void Update()
        {
            if (IsPlaying && (Elapsed += Time.deltaTime) >= Duration)
            {
                Elapsed = Duration;
                IsPlaying = false;
            }
        }
    }
}
