/*
 * Tests the drop objects: bot drops over the field, the cashier ball shown on a short balance, the
 * linear skin's take and a hand-made 2D ball. Each test counts active components under the game's
 * containers with Game.Actives and checks the recorded sound names.
 */
using System.Linq;
using org.ElvoMex.Core;
using RocketFootball.Drop;
using UnityEngine;
using Xunit;
using ZalmeNo.Internal.Proto.QuadaNia;

namespace RocketFootball.Tests
{
    public class DropTests
    {
        /// <summary>
        /// Drops appear during Play with the cup_silver sound, and none is still active 2 seconds
        /// after Win.
        /// </summary>
        [Fact]
        public void BotsDropsFlyInPlayAndComeBackToThePool()
        {
            var game = new Game();
            game.Ready();
            game.Until(PEventGameState.Play);
            game.Until(() => Game.Actives<FootballDrop>(game.ManContainer).Count > 0);
            Assert.Contains("play cup_silver", game.Sounds);
            game.Until(PEventGameState.Win);
            game.Frames(2f);
            Assert.Empty(Game.Actives<FootballDrop>(game.ManContainer));
        }

        /// <summary>
        /// A drop event sent during Win (777) never shows, even after the next Play starts. One
        /// sent during Play (555) shows within 0.3 seconds.
        /// </summary>
        [Fact]
        public void BotsDropsAreHeldOutsidePlayAndClearedAtBet()
        {
            var game = new Game(seed: 3);
            game.Ready();
            game.Until(PEventGameState.Win);
            Settings.Invoke("OnManDropEvent", 777UL, "", "late");
            game.Frames(0.2f);
            Assert.Empty(Game.Actives<FootballDrop>(game.ManContainer));
            game.Until(PEventGameState.Bet);
            game.Until(PEventGameState.Play);
            Settings.Invoke("OnManDropEvent", 555UL, "", "bot");
            game.Frames(0.3f);
            var values = Game.Actives<FootballDrop>(game.ManContainer).Select(d => d.tValue.text).ToList();
            Assert.Contains("555", values);
            Assert.DoesNotContain("777", values);
        }

        /// <summary>
        /// Assert.True(ball) uses the Unity object's bool conversion, which is false once the
        /// object is destroyed. The ball outlives 3 seconds and seat 2's balance change, and goes
        /// within 0.5 seconds of seat 1's change.
        /// </summary>
        [Fact]
        public void CashierBallStaysUntilTheSeatsBalanceChanges()
        {
            var game = new Game(balance: 5);
            game.Ready();
            game.Tap(1);
            Assert.Equal("Ready", Game.Seat(1));
            Assert.Equal("app.error.balance", Game.Model.Get<string>("P1Error"));
            var ball = Assert.Single(Game.Actives<FootballDropBallPlayer>(game.ManPlayerContainer));
            Assert.Contains("play visit_cashier_ball_appears", game.Sounds);
            game.Frames(3f);
            Assert.True(ball);
            game.Server.SetBalance(2, 100);
            game.Frames(0.5f);
            Assert.True(ball);
            game.Server.SetBalance(1, 100);
            game.Frames(0.5f);
            Assert.False(ball);
        }

        /// <summary>
        /// Taking the win after one second of Play shows one linear drop. Its coins sound plays
        /// within a second, and the drop is gone 5 seconds later.
        /// </summary>
        [Fact]
        public void LinearPlayerSkinFliesTheTakeAndComesBack()
        {
            var game = new Game(linear: true);
            game.Ready();
            game.Tap(1);
            game.Until(PEventGameState.Play);
            game.Frames(1f);
            game.Tap(1);
            Assert.Single(Game.Actives<FootballDropLinearPlayer>(game.ManPlayerContainer));
            game.Frames(1f);
            Assert.Contains("play cup_gold_coins", game.Sounds);
            game.Frames(5f);
            Assert.Empty(Game.Actives<FootballDropLinearPlayer>(game.ManPlayerContainer));
        }

        /// <summary>
        /// The ball is made by hand and moved toward seat 1's anchor. It lands within 1.1 seconds
        /// and raises P1NewBallShow. Three seconds later it clears the flag and rests at
        /// P1BallAnchor.
        /// </summary>
        [Fact]
        public void Ball2DFliesToTheSeatAndSettlesAtItsBallAnchor()
        {
            var game = new Game();
            game.Ready();
            var ball = Game.SetBallFields(new GameObject("Ball2D").AddComponent<FootballDropBall2DPlayer>());
            ball.SetPlayerIndex(1);
            ball.SetMove(Game.Model.Get<Transform>("P1Anchor"));
            game.Frames(1.1f);
            Assert.Contains("play spaceman_land", game.Sounds);
            Assert.True(Game.Model.GetBool("P1NewBallShow"));
            game.Frames(3f);
            Assert.False(Game.Model.GetBool("P1NewBallShow"));
            Assert.Equal(Game.Model.Get<Transform>("P1BallAnchor").position, ball.transform.position);
        }
    }
}
