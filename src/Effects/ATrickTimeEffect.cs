/*
 * Ramps one 0–1 effect value while a trick is running, reacting to three named events bound on
 * Start. Progress updates set the value directly once past a threshold, the start event jumps it
 * to full, and the stop event tweens it back to zero. Subclasses only say how the value is read
 * from and written to their object. ShowEffect and HideEffect tween from whatever value is
 * current, stopping the previous Path first so only one tween drives the value.
 */
using org.ElvoMex.Core;
using org.ElvoMex.Core.Path;
using UnityEngine;

namespace RocketFootball.Effects
{
    public abstract class ATrickTimeEffect : Binder
    {
        protected bool _isEffectTurnedOn = false;

        [SerializeField]
        private float _startShowTrickEffectValue = 0.5f;

        protected const float SHOW_HIDE_TIME = 0.5f;
        
        public ATrickTimeEffect()
        {
            AddStart(StartThis);
        }

        private void StartThis()
        {
            this.AutoBind<float>("OnFootballTrickProgressChanged", OnProgressChanged);
            AutoBind("OnStartTrickTime", TurnOn);
            AutoBind("OnStopTrickTime", TurnOff);
        }

        private void OnProgressChanged(float progress)
        {
            // Exactly zero progress is treated as the trick resetting, so the effect is hidden.
            if (progress == 0f)
            {
                TurnOff();
            }
            else if (!_isEffectTurnedOn && progress > _startShowTrickEffectValue)
            {
                // Skipped while turned on, so later progress updates cannot pull the full value
                // back down.
                float value = Mathf.InverseLerp(_startShowTrickEffectValue, 1f, progress);
                SetEffectValue(value);
            }
        }

        private void TurnOn()
        {
            // Repeated start events are ignored until TurnOff clears the flag.
            if (_isEffectTurnedOn)
            {
                return;
            }
            _isEffectTurnedOn = true;

            // Jumps straight to full rather than tweening through ShowEffect.
            SetEffectValue(1f);
        }

        private void TurnOff()
        {
            _isEffectTurnedOn = false;
            HideEffect();
        }

        protected void ShowEffect()
        {
            Path?.StopPath();

            float currentEffectValue = GetCurrentEffectValue();
            // The duration scales with the distance left, so speed stays constant: from 0.6 the
            // tween to 1 lasts 0.5 × 0.4 = 0.2 s.
            float timeFactor = 1f - currentEffectValue;

            Path = EasingPath.EasingLinear(new CPath(), SHOW_HIDE_TIME * timeFactor, 
                        currentEffectValue, 1f, SetEffectValue);
        }

        protected void HideEffect()
        {
            Path?.StopPath();

            float currentEffectValue = GetCurrentEffectValue();
            // From 0.6 the hide lasts 0.3 s; from 0 the duration is zero.
            Path = EasingPath.EasingLinear(new CPath(), SHOW_HIDE_TIME * currentEffectValue, 
                        currentEffectValue, 0f, SetEffectValue);
        }
        
        protected abstract float GetCurrentEffectValue();
        protected abstract void SetEffectValue(float value);
    }
}
