// Stand-in for the maker's path library (org.ElvoMex.Core.Path): a CPath runs its steps in order over
// DoUpdate(dt); EasingPath appends tweens to it.
using System;
using System.Collections.Generic;

namespace org.ElvoMex.Core.Path
{
    public class CPath
    {
        // A step takes the frame's time and gives back what it left over, or -1 while it goes on.
        private readonly List<Func<float, float>> _steps = new List<Func<float, float>>();
        private int _index;
        private bool _stopped;

        public bool IsPlaying => !_stopped && _index < _steps.Count;

        public static CPath Create() => new CPath();

        public CPath Wait(float time)
        {
            var left = time;
            return Add(dt => (left -= dt) > 0f ? -1f : -left);
        }

        public CPath Action(System.Action action) => Add(dt =>
        {
            action();
            return dt;
        });

        public void StopPath() => _stopped = true;

        public void DoUpdate(float dt)
        {
            while (IsPlaying)
            {
                var left = _steps[_index](dt);
                if (left < 0f)
                    return;
                _index++;
                dt = left;
            }
        }

        internal CPath Add(Func<float, float> step)
        {
            _steps.Add(step);
            return this;
        }
    }

    public static class EasingPath
    {
        public static CPath EasingLinear(CPath path, float time, float from, float to, Action<float> onValue) =>
            Tween(path, time, from, to, onValue, f => f);

        public static CPath EasingQuadEaseIn(CPath path, float time, float from, float to, Action<float> onValue) =>
            Tween(path, time, from, to, onValue, f => f * f);

        private static CPath Tween(CPath path, float time, float from, float to, Action<float> onValue, Func<float, float> ease)
        {
            var elapsed = 0f;
            return path.Add(dt =>
            {
                elapsed += dt;
                if (elapsed < time)
                {
                    onValue(from + (to - from) * ease(elapsed / time));
                    return -1f;
                }
                onValue(to);
                return elapsed - time;
            });
        }
    }
}
