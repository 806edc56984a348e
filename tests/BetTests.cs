/*
 * Tests a seat's bet: choosing its size with the second button and the scroll codes, placing and
 * cancelling it with the first button, and where the seat goes when the balance is short, the
 * connection is gone or the server refuses. Each test builds a fresh Game, waits for Ready, then
 * drives it with Tap, Frames, Until and direct Server calls, and reads the seat through Game's
 * static helpers.
 */
using System;
using System.Collections.Generic;
using RocketFootball.Data;
using SolreTec.Common.Device;
using ZalmeNo.Internal.Proto.QuadaNia;
using Xunit;

namespace RocketFootball.Tests
{
    public class BetTests
    {
        /// <summary>
        /// The seat starts on the first entry of BetArray {10, 20, 50, 100, 200, 500}. The second
        /// button moves it to 20, scrolling up moves it to 50, and scrolling down moves it back to
        /// 20.
        /// </summary>
        [Fact]
        public void ButtonsChooseTheBetInReady()
        {
            var game = new Game();
            game.Ready();
            game.Tap(1, ECustomInputCode.SecondButton);
            Assert.Equal(20, Game.Bet(1));
            game.Tap(1, ECustomInputCode.ScrollMoveUp);
            Assert.Equal(50, Game.Bet(1));
            game.Tap(1, ECustomInputCode.ScrollMoveDown);
            Assert.Equal(20, Game.Bet(1));
        }

        /// <summary>
        /// With no bet placed, the seat is in Wait once Play comes. Scrolling down from 10 wraps to
        /// the last entry, 500, and the second button wraps from 500 back to 10.
        /// </summary>
        [Fact]
        public void BetIndexWrapsAroundInWait()
        {
            var game = new Game();
            game.Ready();
            game.Until(PEventGameState.Play);
            game.Frames(0.1f);
            Assert.Equal("Wait", Game.Seat(1));
            game.Tap(1, ECustomInputCode.ScrollMoveDown);
            Assert.Equal(500, Game.Bet(1));
            game.Tap(1, ECustomInputCode.SecondButton);
            Assert.Equal(10, Game.Bet(1));
        }

        /// <summary>
        /// The 10 bet is taken from the 1000 balance at once, leaving 990.
        /// </summary>
        [Fact]
        public void FirstButtonPlacesTheBet()
        {
            var game = new Game();
            game.Ready();
            game.Tap(1);
            Assert.Equal("Bet", Game.Seat(1));
            Assert.Equal(10UL, Game.SeatBet(1).Bet);
            Assert.Equal(990, Game.Balance(1));
        }

        /// <summary>
        /// The game is built with a balance of 5, but the model is made to show 1000. In the
        /// cashier-ball test in DropTests the model keeps 5 and the seat stays in Ready; here the
        /// seat goes to Error, and it leaves Error after 2 seconds or on the second button.
        /// </summary>
        [Fact]
        public void InsufficientBalanceShowsErrorUntilTwoSecondsOrAButton()
        {
            var game = new Game(balance: 5);
            game.Ready();
            Game.Model.Set("P1Balance", 1000L);
            game.Tap(1);
            Assert.Equal("Error", Game.Seat(1));
            Assert.True(Game.Model.GetBool("P1ErrorVisible"));
            game.Frames(2f);
            Assert.Equal("Ready", Game.Seat(1));
            game.Tap(1);
            Assert.Equal("Error", Game.Seat(1));
            game.Tap(1, ECustomInputCode.SecondButton);
            Assert.Equal("Ready", Game.Seat(1));
        }

        /// <summary>
        /// After Reconnect no state is pushed, while the server runs 10 seconds ahead. The bet is
        /// refused, the seat goes to Wait, and the balance stays 1000.
        /// </summary>
        [Fact]
        public void BetRefusedAsGameNotMatchGoesToWait()
        {
            var game = new Game();
            game.Ready();
            game.Reconnect();
            game.Server.Update(10f);
            game.Tap(1);
            Assert.Equal("Wait", Game.Seat(1));
            Assert.Equal(1000, Game.Balance(1));
        }

        [Fact]
        public void BetWithoutConnectionGoesBackToReady()
        {
            var game = new Game();
            game.Ready();
            SolreTec.Common.Internal.Client.GameClient.Instance.Disconnect();
            game.Tap(1);
            Assert.Equal("Ready", Game.Seat(1));
            Assert.Null(Game.SeatBet(1));
        }

        [Fact]
        public void SecondFirstButtonCancelsTheBet()
        {
            var game = new Game();
            game.Ready();
            game.Tap(1);
            Assert.Equal(990, Game.Balance(1));
            game.Tap(1);
            Assert.Equal("Ready", Game.Seat(1));
            Assert.Equal(1000, Game.Balance(1));
            Assert.Null(Game.SeatBet(1));
        }

        /// <summary>
        /// Statuses are recorded from when the bet stands. With server set to false, nothing new
        /// arrives during the cancel, so the first status published is Play and the 10 stays spent.
        /// </summary>
        [Fact]
        public void CancelRefusedAsGameNotMatchGoesToPlay()
        {
            var game = new Game();
            game.Ready();
            game.Tap(1);
            var statuses = new List<EFootballPlayerStateType>();
            Game.Model.EventManager.Add("P1Status", (Action<EFootballPlayerStateType>)statuses.Add);
            game.Reconnect();
            game.Server.Update(10f);
            game.Tap(1, server: false);
            Assert.Equal(EFootballPlayerStateType.Play, statuses[0]);
            Assert.Equal(990, Game.Balance(1));
        }

        /// <summary>
        /// The bet of 50 for place 1 is sent straight to the server, so the seat never placed it.
        /// The seat still reaches Play with that bet.
        /// </summary>
        [Fact]
        public void ServerBetUnknownToTheSeatTakesItToPlay()
        {
            var game = new Game();
            game.Ready();
            game.Server.Handle(new PClientRequest { Football = new PFootballGameRequest { Bet = new PFootballBet { Place = 1, Bet = 50 } } });
            game.Until(PEventGameState.Play);
            game.Frames(0.3f);
            Assert.Equal("Play", Game.Seat(1));
            Assert.Equal(50UL, Game.SeatBet(1).Bet);
        }

        /// <summary>
        /// With a balance of 5 the seat shows the default bet, 20. A chosen 50 holds while input is
        /// recent, but moving the last input time back 301 seconds returns it to 20 within 1.1
        /// seconds.
        /// </summary>
        [Fact]
        public void IdleSeatWithTooLittleBalanceFallsBackToTheDefaultBet()
        {
            var game = new Game(balance: 5);
            game.Ready();
            game.Frames(0.2f);
            Assert.Equal(20, Game.Bet(1));
            game.Tap(1, ECustomInputCode.SecondButton);
            Assert.Equal(50, Game.Bet(1));
            game.Frames(1.1f);
            Assert.Equal(50, Game.Bet(1));
            Game.Model.Set("P1LastInputTime", DateTime.Now.AddSeconds(-301));
            game.Frames(1.1f);
            Assert.Equal(20, Game.Bet(1));
        }

        /// <summary>
        /// Four scroll-ups go 10, 20, 50, 100, 200. At the next bet phase 200 drops to the balance
        /// of 100. Once the server balance is 5, the following phase drops the bet to 10, not the
        /// default 20.
        /// </summary>
        [Fact]
        public void BetTooBigForTheBalanceDegradesOnReady()
        {
            var game = new Game(seats: 1, balance: 100);
            game.Ready();
            for (var i = 0; i < 4; i++)
            {
                game.Tap(1, ECustomInputCode.ScrollMoveUp, 0.05f);
            }
            Assert.Equal(200, Game.Bet(1));
            game.Until(PEventGameState.Play);
            game.Until(PEventGameState.Bet);
            game.Frames(0.1f);
            Assert.Equal(100, Game.Bet(1));
            game.Server.SetBalance(1, 5);
            game.Until(PEventGameState.Play);
            game.Until(PEventGameState.Bet);
            game.Frames(0.1f);
            Assert.Equal(10, Game.Bet(1));
        }
    }
}
