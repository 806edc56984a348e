/*
 * Places the player's bet with the game server and waits for the answer. On entry CreateTrx either
 * records that the client is offline, which CheckNotConnected turns into a return to Ready, or
 * creates a fresh transaction id and calls PlaceBet. The request's outcome chooses the next state:
 * Bet when the server returns a bet, Wait when the round no longer fits, Error for a short
 * balance, and otherwise the fallback from ReturnState. OnDisconnect disposes the pending request
 * so its callbacks do not run after the link drops.
 */
using Google.Protobuf;
using RocketFootball.Common;
using RocketFootball.FsmPlayer;
using RocketFootball.InternalFootball;
using org.ElvoMex.Core;
using org.ElvoMex.Core.FiniteStateMachine;
using SolreTec.Common.Internal.Client;
using ZalmeNo.Internal.Proto.CubeGames;
using System;
using org.ElvoMex.Tools.Internal;
using UniRx;

namespace RocketFootball.FsmPlayer
{
    public class SBetWaitFootball : AStatePlayerBaseFootball
    {
        /// <summary>
        /// Random GUID bytes made once per entry and sent as Trx with the request.
        /// </summary>
        private ByteString _trx;
        private IDisposable _request;
        /// <summary>
        /// Set by CreateTrx and read by CheckNotConnected.
        /// </summary>
        private bool _isNotConnected;

        public override string StateName => "BetWait";

        public SBetWaitFootball(int playerIndex) : base(playerIndex)
        {
            AddEnter(CreateTrx);
            AddOne(CheckNotConnected, 0.1f);
            Bind("OnDisconnect", OnDisconnect);
        }

        public void CreateTrx()
        {
            // Raised on each entry before the connection check, so it is set even when no bet is
            // sent.
            IsNeedCheckBetOnWait = true;
            _isNotConnected = !GameClient.Instance.Connected;
            if (_isNotConnected)
                return;
            _trx = ByteString.CopyFrom(Guid.NewGuid().ToByteArray());
            PlaceBet();
        }

        private void CheckNotConnected()
        {
            if (_isNotConnected)
                Parent.Change("Ready");
        }

        public void OnDisconnect()
        {
            _request?.Dispose();
        }

        public void PlaceBet()
        {
            Log.Info($"<color=red>Start placing bet...</color> [{PlayerIndex}] value:{Bet}], player balance=[{BalanceReal}]");
            
            // Both callbacks run on Unity's main thread because of ObserveOnMainThread, so they
            // may change state and the model.
            _request = FootballGameClient.Instance.Request(new PFootballGameRequest
                {
                    Trx = _trx,
                    Bet = new PFootballBet
                    {
                        Place = (uint) PlayerIndex,
                        Bet = (uint) Bet
                    }
                })
                .OnErrorRetry((Exception error) =>
                {
                    // Server status errors and disconnects are rethrown so they skip the retries
                    // and reach the error handler at once. Other failures are retried after 500 ms
                    // until the limit of 8 is used up.
                    if (error is GameTcpException<PFootballStatus> || error is DisconnectException)
                        throw error;
                }, 8, TimeSpan.FromMilliseconds(500))
                .ObserveOnMainThread()
                .Subscribe(res =>
                {
                    // A reply without a bet sends the player to Wait instead of Bet.
                    if (res.Football.Bet == null)
                    {
                        GoToWait();
                        return;
                    }

                    Log.Debug($"Place Bet {res.Football.Bet}");
                    FootballBet = res.Football.Bet;

                    Log.Debug($"<color=green>Place bet</color> [{PlayerIndex}] {FootballBet}], player balance=[{BalanceReal}]");
                    // The accepted bet is also added as a bot entry; SPReadyFootball and
                    // SCancelBetFootball later remove it by the bet Id.
                    FootballUtils.InsertBot(FootballUtils.CreateBot(res.Football.Bet, PlayerIndex));
                    Parent.Change("Bet");
                }, err =>
                {
                    Log.Error($"Place Bet Error {err}");
                    // Errors that are not status errors make the cast null and fall to default,
                    // which also raises HelpHardSetActive before returning.
                    switch (err as GameTcpException<PFootballStatus>)
                    {
                        case var e when e != null && e.Status == PFootballStatus.InsufficientBalance:
                            Model.Set(Field("Error"), org.ElvoMex.Core.Translation.Text.Get("app.error.balance"));
                            Parent.Change("Error");
                            break;
                        case var e when e != null 
                            && (e.Status == PFootballStatus.GameNotMatch 
                            || e.Status == PFootballStatus.NoGameFound):
                            GoToWait();
                            break;
                        case var e when e != null:
                            Parent.Change(ReturnState());
                            break;
                        default:
                            Model.EventManager.Invoke(Event("HelpHardSetActive"), true);
                            Parent.Change(ReturnState());
                            break;
                    }
                });
        }


        /// <summary>
        /// A round moving to Play or Win while in this state sends the player to Wait.
        /// </summary>
        protected override void SetLoseState()
        {
            GoToWait();
        }

        protected override void SetPlayState()
        {
            GoToWait();
        }

        private void GoToWait()
        {
            Parent.Change("Wait");
        }
    }
}
