/*
 * Main "Lose" state. Entering it stops the flight. It then waits for the game to return to the Bet
 * phase, checking once 0.1 s after entry and on each OnStateChanged. When that happens, it resets
 * the flight and moves to the reload state or "Ready". Leaving plays the end sound and stops the
 * background loop.
 */
using org.ElvoMex.Core;
using org.ElvoMex.Core.FiniteStateMachine;
using org.ElvoMex.Core.Utils;
using SolreTec;
using SolreTec.Sounds;
using ZalmeNo.Internal.Proto.QuadaNia;

namespace RocketFootball.FsmMain
{
    public class SFootballLose : AFootballMainState
    {
        public override string StateName => "Lose";

        public SFootballLose()
        {
            AddEnter(SendEvent);
            AddOne(OnStateChanged, 0.1f);
            Bind("OnStateChanged", OnStateChanged);
            AddExit(StopBgSound);
        }

        public void SendEvent()
        {
            Settings.Invoke("OnStopFlying");
        }

        private void StopBgSound()
        {
            Settings.Invoke("OnSoundManagerPlay", "bg_end");
            Settings.Invoke("OnSoundManagerStop", "bg");
        }

        public void OnStateChanged()
        {
            var state = Model.Get<PFootballState>("State");
            if (state.GameState == PEventGameState.Bet)
            {
                Settings.Invoke("OnResetFlying");
                // Falls back to "Ready" when no reload state name is returned.
                Parent.Change(CommonUtils.GetReloadStateName() ?? "Ready");
            }
        }
    }
}
