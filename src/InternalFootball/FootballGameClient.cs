/*
 * Sends football requests through the shared game client and turns any response whose status is
 * not Ok into an observable error. Game events received from the same client update the stored
 * "State" and raise named model events. These fire when trick progress changes and when trick time
 * starts or stops, and take events are passed on as drop events.
 */
using System;
using org.ElvoMex.Core;
using org.ElvoMex.Tools.Internal;
using SolreTec.Common.Internal.Client;
using UniRx;
using ZalmeNo.Internal.Proto.CubeGames;
using ZalmeNo.Internal.Proto.QuadaNia;

namespace RocketFootball.InternalFootball
{
    public class FootballGameClient
    {
        private static FootballGameClient _instance;

        /// <summary>
        /// Created on first use. The private constructor subscribes to game events, so each
        /// subscription is made once per instance.
        /// </summary>
        public static FootballGameClient Instance => _instance ??= new FootballGameClient();

        private FootballGameClient()
        {
            GameClient.Instance.OnGameEvent += OnGameEvent;
        }

        public IObservable<PClientResponse> Request(PFootballGameRequest request)
        {
            return GameClient.Instance.Request(new PClientRequest { Football = request })
                .Select(res =>
                {
                    // Bets from an info request are stored before the status check, so they are
                    // saved even when the same response then fails.
                    if (request.Info)
                    {
                        Settings.Model.Set("FootballPlayerBets", res.Football.Bets);
                    }
                    if (res.Football.Status != PFootballStatus.Ok)
                    {
                        // An exception thrown inside Select reaches subscribers as OnError, not as
                        // a result.
                        throw new GameTcpException<PFootballStatus>(res.Football.Status);
                    }
                    return res;
                });
        }

        private void OnGameEvent(PGameEvent ev)
        {
            if (ev.FootballState != null)
            {
                // The previous state has to be read before Set replaces it, because the events
                // below compare old values with new ones.
                var previous = Settings.Model.Get<PFootballState>("State");
                var state = ev.FootballState;
                Settings.Model.Set("State", state);
                if (previous.TrickProgress != state.TrickProgress)
                {
                    Settings.Invoke("OnFootballTrickProgressChanged", state.TrickProgress);
                }
                // Only a crossing of zero raises an event. For example, trick time going 0 → 3
                // starts it, 3 → 2 raises nothing, and 2 → 0 stops it.
                if (previous.TrickTime <= 0f && state.TrickTime > 0f)
                {
                    Settings.Invoke("OnStartTrickTime");
                }
                else if (previous.TrickTime > 0f && state.TrickTime <= 0f)
                {
                    Settings.Invoke("OnStopTrickTime");
                }
            }
            if (ev.FootballTake != null)
            {
                Settings.Invoke("OnManDropEvent", ev.FootballTake.Win, "", ev.TakeName);
            }
        }
    }
}
