/*
 * Asks the server to withdraw the player's current bet, identified by its Place and Id, as soon as
 * the state is entered. Success removes the bet's bot entry, clears FootballBet, hides the bet and
 * returns to Ready. Failure keeps the bet and picks a state from the error and the round. The
 * request uses the same retry rule as placing a bet, and OnDisconnect disposes it so no callback
 * runs after the link drops.
 */
using RocketFootball.Common;
using RocketFootball.InternalFootball;
using org.ElvoMex.Core;
using org.ElvoMex.Core.FiniteStateMachine;
using ZalmeNo.Internal.Proto.CubeGames;
using System;
using org.ElvoMex.Tools.Internal;
using UniRx;

namespace RocketFootball.FsmPlayer
{
    public class SCancelBetFootball : AStatePlayerBaseFootball
    {
        private IDisposable _request;

        public override string StateName => "BetCancel";

        public SCancelBetFootball(int playerIndex) : base(playerIndex)
        {
            AddEnter(Enter);
            Bind("OnDisconnect", OnDisconnect);
        }

        public void Enter()
        {
            CancelBet();
        }

        public void OnDisconnect()
        {
            _request?.Dispose();
        }

        private void CancelBet()
        {
            Log.Info($"<color=red>Start cancel bet</color> [{PlayerIndex}] {FootballBet}], player balance=[{BalanceReal}]");
            
            // FootballBet must be set on entry, since the request is built from its Place and Id.
            _request =  FootballGameClient.Instance.Request(new PFootballGameRequest
                {
                   UnBet =  new PFootballBet
                   {
                       Place = FootballBet.Place,
                       Id = FootballBet.Id
                   }
                })
                .OnErrorRetry((Exception error) =>
                {
                    // Status errors and disconnects skip the retries; other errors are retried
                    // after 500 ms up to the limit of 8.
                    if (error is GameTcpException<PFootballStatus>)
                        throw error;
                    if (error is DisconnectException)
                        throw error;
                }, 8, TimeSpan.FromMilliseconds(500))
                .ObserveOnMainThread()
                .Subscribe(res =>
                {
                    // The bot is removed before FootballBet is cleared, because its Id is needed.
                    FootballUtils.RemoveBot(FootballBet.Id);
                    FootballBet = null;
                    Settings.Invoke(Event("HidePlayerBet"));
                    Parent.Change("Ready");
                }, err =>
                {
                    Log.Error($"Cancel Bet Error {err}");
                    switch (err as GameTcpException<PFootballStatus>)
                    {
                        // When the game does not match or no game is found, the bet stays stored
                        // and the player moves to Play with it.
                        case var e when e != null && (e.Status == PFootballStatus.GameNotMatch 
                                                      || e.Status == PFootballStatus.NoGameFound):
                            Parent.Change("Play");
                            break;
                        case var e when e != null && e.Status == PFootballStatus.InsufficientBalance:
                            Model.Set(Field("Error"), org.ElvoMex.Core.Translation.Text.Get("app.error.balance"));
                            Parent.Change("Error");
                            break;
                        // Disconnects, exhausted retries and other statuses fall back to
                        // ReturnState.
                        default:
                            Parent.Change(ReturnState());
                            break;
                    }
                });
        }

        /// <summary>
        /// Override that keeps a still-active bet in view: Bet returns Ready, Play returns Play,
        /// and any other round state, such as Win, returns Lose.
        /// </summary>
        protected override string ReturnState()
        {
            switch (State.GameState)
            {
                case PEventGameState.Bet:
                    return "Ready";
                case PEventGameState.Play:
                    return "Play";
                default:
                    return "Lose";
            }
        }
    }
}
