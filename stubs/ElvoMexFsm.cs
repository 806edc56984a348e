// Stand-in for the maker's state machine (org.ElvoMex.Core.FiniteStateMachine): states with enter and
// exit actions, timers and event binds. The main FSM also carries the seats' FSMs.
using System;
using System.Collections.Generic;
using System.Linq;

namespace org.ElvoMex.Core.FiniteStateMachine
{
    public class FSM
    {
        private readonly Dictionary<string, AState> _states = new Dictionary<string, AState>();

        public readonly Dictionary<int, FSM> Players = new Dictionary<int, FSM>();
        public string Name = "Main";

        public AState Current { get; private set; }

        public void Add(AState state, string group = "")
        {
            state.Parent = this;
            _states[state.StateName] = state;
        }

        public void Start(string stateName) => Change(stateName);

        public void Change(string stateName)
        {
            var next = _states[stateName];
            Current?.Exit();
            Log.Info($"[FSM {Name}] {Current?.StateName} -> {stateName}");
            Current = next;
            next.Enter();
        }

        public void Invoke(string name, params object[] args)
        {
            Current?.Binds.Invoke(name, args);
            foreach (var player in Players.Values.ToList())
                player.Invoke(name, args);
        }

        public void DoUpdate(float dt)
        {
            Current?.DoUpdate(dt);
            foreach (var player in Players.Values.ToList())
                player.DoUpdate(dt);
        }
    }

    public abstract class AState
    {
        private class Timer
        {
            public System.Action Action;
            public float Delay, Period, Next;
            public bool Once, Done;
        }

        private readonly List<System.Action> _enter = new List<System.Action>();
        private readonly List<System.Action> _exit = new List<System.Action>();
        private readonly List<Timer> _timers = new List<Timer>();
        private float _time;

        internal readonly EventManager Binds = new EventManager();

        public virtual string StateName => GetType().Name;
        public FSM Parent { get; internal set; }
        public GameModel Model => Settings.Model;

        public void AddEnter(System.Action action) => _enter.Add(action);
        public void AddExit(System.Action action) => _exit.Add(action);

        public void AddOne(System.Action action, float delay) =>
            _timers.Add(new Timer { Action = action, Delay = delay, Once = true });

        public void AddLoop(System.Action action, float period, float delay = 0f, string name = "") =>
            _timers.Add(new Timer { Action = action, Delay = delay, Period = period });

        public void Bind(string name, System.Action action) => Binds.Add(name, action);
        public void Bind<T>(string name, Action<T> action) => Binds.Add(name, action);
        public void Bind<T1, T2>(string name, Action<T1, T2> action) => Binds.Add(name, action);

        internal void Enter()
        {
            _time = 0f;
            foreach (var timer in _timers)
            {
                timer.Next = timer.Delay;
                timer.Done = false;
            }
            foreach (var action in _enter)
            {
                action();
                if (Parent.Current != this)
                    return;
            }
        }

        internal void Exit() => _exit.ForEach(a => a());

        internal void DoUpdate(float dt)
        {
            _time += dt;
            foreach (var timer in _timers)
            {
                while (!timer.Done && timer.Next <= _time)
                {
                    timer.Done = timer.Once;
                    timer.Next += timer.Period;
                    timer.Action();
                    if (Parent.Current != this)
                        return;
                }
            }
        }
    }
}
