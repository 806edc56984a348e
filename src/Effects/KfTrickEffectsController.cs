/*
 * Plays an open animation when trick time starts and a close animation when it stops. _isShowing
 * makes each transition fire once per toggle. Game status callbacks also act: bet status resets
 * both animations without playing either, lose status closes them as if the trick ended, and play
 * status does nothing.
 */
using org.ElvoMex.Tools.Anims.AnimCore;
using RocketFootball.UI.State;
using UnityEngine;

namespace RocketFootball.Effects
{
    public class KfTrickEffectsController : AFootballStateBehaviour
    {
        [SerializeField]
        private AxAnim _openEffect;

        [SerializeField]
        private AxAnim _closeEffect;

        private bool _isShowing = false;

        protected override void BindOnStart()
        {
            // Keeps the base class's own status bindings before adding the trick events.
            base.BindOnStart();

            AutoBind("OnStartTrickTime", TryShow);
            AutoBind("OnStopTrickTime", TryHide);
        }

        protected override void SetBetStatus()
        {
            if (_closeEffect)
            {
                _closeEffect.Stop();
                // Stopping and then resetting returns the animation to its initial pose for the
                // next round.
                _closeEffect.ResetThis();
            }
            if (_openEffect)
            {
                _openEffect.Stop();
                _openEffect.ResetThis();
            }
            _isShowing = false;
        }

        protected override void SetLoseStatus()
        {
            TryHide();
        }

        protected override void SetPlayStatus()
        {
        }
        
        private void TryShow()
        {
            if (_isShowing) return;

            _isShowing = true;
            if (_closeEffect)
            {
                // Stops the opposite animation first so the two don't play at once.
                _closeEffect.Stop();
            }
            if (_openEffect)
            {
                _openEffect.Play();
            }
        }

        private void TryHide()
        {
            if (!_isShowing) return;

            _isShowing = false;
            if (_openEffect)
            {
                _openEffect.Stop();
            }
            if (_closeEffect)
            {
                _closeEffect.Play();
            }
        }
    }
}
