/*
 * Init state that fills in two hooks of SInit: fetching game info and reporting readiness. A reply
 * without Info is turned into an error, so every failure reaches the same handler, which clears
 * InfoRequested and logs. Readiness needs a state in the model whose phase is Bet.
 */
using org.ElvoMex.Core;
using RocketFootball.Common;
using RocketFootball.InternalFootball;
using SolreTec;
using SolreTec.BaseCore;
using SolreTec.Common.SingleGames;
using ZalmeNo.Internal.Proto.QuadaNia;
using System;
using System.Linq;
using UniRx;

namespace RocketFootball.FsmMain
{
    public class SInitFootball : SInit
    {
        public override string StateName => "Init";

        public override void RequestGameInfo()
        {
            FootballGameClient.Instance.Request(new PFootballGameRequest
            {
                Info = true
            })
                .Select((PClientResponse res) =>
                {
                    if (res.Football.Info == null)
                    {
                        // Throwing inside Select makes the Rx chain end with OnError, so this case
                        // goes to the error callback below.
                        throw new NullReferenceException("Info is NULL");
                    }
                    return res;
                })
                .ObserveOnMainThread()
                .Subscribe((PClientResponse res) =>
                {
                    Log.Info($"Football config: {res.Football.Info}");
                    FootballUtils.ApplyInfo(Model, res.Football.Info);

                    // Set only after the info has been applied on the main thread.
                    InfoApplied = true;

                },
                error =>
                {
                    InfoRequested = false;
                    Log.Error(error);
                });
        }

        public override bool CheckGameReady()
        {
            var state = Model.Get<PFootballState>("State");
            // A missing state counts as not ready rather than failing.
            return state != null && state.GameState == PEventGameState.Bet;
        }
    }
}
