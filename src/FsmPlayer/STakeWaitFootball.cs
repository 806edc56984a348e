/*
 * Per-player state that takes the current FootballBet off the table. It sends a Take request, and
 * on confirmation creates a bot, announces the drop and changes to "Take"; otherwise the next
 * state follows the game phase. Failures are retried at three layers. Not being connected throws
 * synchronously and is retried every 0.2 s through _path. Request errors are retried up to 10
 * times, 250 ms apart, except status and disconnect errors. The final error callback picks the
 * next state from the status. A 0.5 s loop also scans the model's bet list for this bet marked as
 * won and applies it directly, cancelling the pending request.
 */
using System;
using System.Linq;
using org.ElvoMex.Core;
using org.ElvoMex.Core.Path;
using org.ElvoMex.Tools.Internal;
using RocketFootball.InternalFootball;
using SolreTec.Common.Internal.Client;
using ZalmeNo.Internal.Proto.QuadaNia;
using UniRx;

namespace RocketFootball.FsmPlayer
{
    public class STakeWaitFootball : AStatePlayerBaseFootball
    {
        public override string StateName => "TakeWait";

        /// <summary>
        /// Kept so OnDisconnect can cancel the pending take.
        /// </summary>
        private IDisposable _requestTake;
        
        /// <summary>
        /// A single timer used both for reconnect retries and the WrongBetState timeout; it only
        /// advances through UpdateState.
        /// </summary>
        private CPath _path;

        public STakeWaitFootball(int playerIndex) : base(playerIndex)
        {
            AddEnter(Enter);
            // The 0.1 s loop interval matches the step passed to DoUpdate, so path time follows
            // real time.
            AddLoop(UpdateState, 0.1f);
            AddLoop(CheckFootballBet, 0.5f);
            Bind("OnDisconnect", OnDisconnect);
        }

        public void Enter()
        {
            if (FootballBet == null)
            {
                Log.Error("Current BET IS NULL!");
                Parent.Change("Play");
            }

            TakeBet();
        }

        private void CheckFootballBet()
        {
            // Defaults to an empty list when the key is missing; a match needs both the player's
            // place and the current bet Id.
            var unhandledBet = Settings.Model.GetList<PFootballBet>("FootballPlayerBets", new System.Collections.Generic.List<PFootballBet>()).FirstOrDefault(
                b =>
                {
                    return b.Place == PlayerIndex && FootballBet.Id == b.Id;
                });
            if (unhandledBet != null)
            {
                // Applied only outside the Bet phase and only with a positive Win; a matching bet
                // with Win 0 is ignored.
                if (State.GameState != PEventGameState.Bet)
                {
                    if (unhandledBet.Win > 0)
                    {
                        Log.Warn($"Found unhandled win bet [p:{PlayerIndex}] [bet:{unhandledBet}]");
                        // Disposes the pending request first so its reply cannot apply the same
                        // bet again.
                        OnDisconnect();
                        ApplyPlayerBet(unhandledBet);
                    }
                }
            }
        }

        public void OnDisconnect()
        {
            _requestTake?.Dispose();
        }

        public void UpdateState()
        {
            _path?.DoUpdate(0.1f);
        }

        private void TakeBet()
        {
            // TakeBetRequest throws while the client is disconnected; each catch replaces _path
            // with a new 0.2 s retry, repeating until the request can be sent.
            try
            {
                TakeBetRequest();
            }
            catch (Exception e)
            {
                Log.Error(e);
                _path = CPath.Create()
                    .Wait(0.2f)
                    .Action(TakeBet);
            }
        }

        private void TakeBetRequest()
        {
            if (!GameClient.Instance.Connected)
            {
                throw new Exception("TakeBet Error: [GameFootballClient is not connected]");
            }
            Log.Info($"<color=blue>Start take bet</color> [{PlayerIndex}]... {FootballBet}, player balance=[{BalanceReal}]");
            _requestTake = FootballGameClient.Instance.Request(new PFootballGameRequest
            {
                Take = new PFootballBet
                {
                    Place = FootballBet.Place,
                    Id = FootballBet.Id
                },
                Info = true
            })
                .OnErrorRetry((Exception error) =>
                {
                    Log.Error($"Take Error, [P:{PlayerIndex}], {error}");
                    // Status and disconnect errors are rethrown rather than only logged; other
                    // errors are retried up to 10 times, 250 ms apart.
                    if (error is GameTcpException<PFootballStatus> || error is DisconnectException)
                    {
                        // this is validate error
                        throw error;
                    }
                },
                    10,
                    TimeSpan.FromMilliseconds(250))
                .ObserveOnMainThread()
                .Subscribe((PClientResponse res) =>
                    {
                        // Overwritten even with null, so a rejected take clears the current bet.
                        FootballBet = res.Football.Bet;
                        if (res.Football.Bet != null)
                        {
                            ApplyPlayerBet(res.Football.Bet);
                        }
                        else
                        {
                            // With no bet returned, a game already in Win means this player lost;
                            // otherwise the state depends on whether play continues.
                            if (res.Football.State.GameState == PEventGameState.Win)
                            {
                                Parent.Change("Lose");
                                return;
                            }
                            else
                            {
                                Parent.Change(ReturnStateAfterTake());
                            }                            
                        }
                    },
                    err =>
                    {
                        Log.Error($"Take Error {err}");
                        if (err is GameTcpException<PFootballStatus> gt)
                        {
                            switch (gt.Status)
                            {
                                // The game is no longer in a phase that accepts takes.
                                case PFootballStatus.WrongState:
                                    Parent.Change("Lose");
                                    return;
                                case PFootballStatus.WrongBetState:
                                    // Starts a 5 s timeout only if none is running. Meanwhile it
                                    // checks whether the model already records this bet as won.
                                    // When the timeout ends, the request is cancelled and the
                                    // player returns to "Wait" or "Ready".
                                    if (_path == null || !_path.IsPlaying)
                                    {
                                        _path = CPath.Create()
                                            .Wait(5f)
                                            .Action(() =>
                                            {
                                                OnDisconnect();
                                                Parent.Change(ReturnStateAfterTake());
                                            });
                                    }
                                    CheckFootballBet();
                                    break;
                                default:
                                    // Any other status goes by the current game phase.
                                    Parent.Change(ReturnState());
                                    break;
                            }
                        }
                        else
                        {
                            Parent.Change(ReturnState());
                        }
                    });

        }

        private void ApplyPlayerBet(PFootballBet bet)
        {
            FootballBet = bet;

            // Defaults to an empty list, in which case no device is found and the player goes to
            // "Lose".
            var players = Settings.GlobalModel.Get("PlayersDevices", new System.Collections.Generic.List<SolreTec.Common.Device.APlayerDevice>());
            var device = players.FirstOrDefault(p => p.PlayerIndex == PlayerIndex);

            Log.Info($"<color=green>confirm take bet</color> [{PlayerIndex}], bet kf [{bet.Kf}], player balance=[{BalanceReal}]");
            Model.EventManager.Invoke("OnLogAction", PlayerIndex, SolreTec.Common.GameComponents.Stats.BetStatus.Win, State.Id, bet, 1.35f);
            // The action is logged before this check, even when no device is found.
            if (device == null)
            {
                Parent.Change("Lose");
                return;
            }
            var footballBot = RocketFootball.Common.FootballUtils.CreateBot(bet, PlayerIndex);
            RocketFootball.Common.FootballUtils.InsertBot(footballBot);
            // Announces the drop with the win amount, the bot's name and the player's device.
            Settings.Invoke("OnManDropPlayer", bet.Win, footballBot.Name, "", device);
            Parent.Change("Take");
        }

        protected override string ReturnState()
        {
            switch (State.GameState)
            {
                // Bet phase → "Ready", Play → "Play", any other phase → "Lose".
                case PEventGameState.Bet:
                    return "Ready";
                case PEventGameState.Play:
                    return "Play";
                default:
                    return "Lose";
            }
        }

        protected string ReturnStateAfterTake()
        {
            // After a take, a round still in Play sends the player to "Wait"; any other phase goes
            // to "Ready".
            if (State.GameState == PEventGameState.Play)
            {
                return "Wait";
            }
            return "Ready";
        }
    }

}
