/*
 * Main "Ready" state, between rounds. On entry it flags ReadyState and DeviceAvailable in the
 * model, resets the flight, requests game info to apply through FootballUtils.ApplyInfo, and
 * checks the game state at once. Later OnStateChanged events repeat that check, moving to "Play"
 * when the game is in Play or Prepare.
 */
using SolreTec;
using SolreTec.Common.GameComponents;
using ZalmeNo.Internal.Proto.QuadaNia;
using org.ElvoMex.Core;
using org.ElvoMex.Core.Utils;
using RocketFootball.Common;
using RocketFootball.Data;
using RocketFootball.InternalFootball;
using UniRx;
using UnityEngine;

namespace RocketFootball.FsmMain
{
    public class SFootballReady : AFootballMainState
    {
        public override string StateName => "Ready";

        public SFootballReady()
        {
            AddEnter(Enter);
            AddEnter(RefreshBetList);
            // The immediate check moves on without waiting for an event when the server is already
            // past the Bet phase.
            AddEnter(OnStateChanged);
            Bind("OnStateChanged", OnStateChanged);
        }

        public void Enter()
        {
            Model.Set("ReadyState", true);
            Model.Set("DeviceAvailable", true);
            Settings.Invoke("OnResetFlying");
        }

        public void RefreshBetList()
        {
            Log.Debug("Refresh info ...");
            FootballGameClient.Instance.Request(new PFootballGameRequest
            {
                Info = true
            })
                .ObserveOnMainThread()
                .Subscribe((PClientResponse res) =>
                {
                    Log.Debug($"<color=yellow>Response</color> {res}");
                    // The reply is handled on the main thread; a null Info is only logged and the
                    // model keeps its earlier values.
                    if (res.Football.Info != null)
                    {
                        FootballUtils.ApplyInfo(Model, res.Football.Info);
                    }
                    else
                    {
                        Log.Warn("Info is NULL");
                    }
                });
        }

        public void OnStateChanged()
        {
            var state = Model.Get<PFootballState>("State");
            switch (state.GameState)
            {
                case PEventGameState.Play:
                // Prepare also enters "Play", so the flight starts before the Play phase proper.
                case PEventGameState.Prepare:
                    Parent.Change("Play");
                    break;
                default:
                    break;
            }
        }
    }
}
