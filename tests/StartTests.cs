/*
 * Tests start-up and the round cycle: the bet table the game applies, joining in the middle of a
 * round, the main state moving through a round with its sounds, and how each of three seats is
 * wired.
 */
using System.Linq;
using RocketFootball.UI.Player;
using UnityEngine;
using Xunit;
using ZalmeNo.Internal.Proto.QuadaNia;

namespace RocketFootball.Tests
{
    public class StartTests
    {
        /// <summary>
        /// Main reaches Ready during the server's Bet phase, and BetDefault 20 is the second entry
        /// of the applied table.
        /// </summary>
        [Fact]
        public void StartUpAppliesTheBetsAndReachesReadyInABetPhase()
        {
            var game = new Game();
            game.Until(() => Game.Main == "Ready");
            Assert.Equal(new[] { 10, 20, 50, 100, 200, 500 }, Game.Model.Get<int[]>("BetArray"));
            Assert.Equal(20, Game.Model.GetInt("BetDefault"));
            Assert.Equal(PEventGameState.Bet, Game.State.GameState);
        }

        /// <summary>
        /// The server moves 10.5 seconds ahead before any frame, so the game starts in Play. Main
        /// stays Init and seat 1 stays in Wait until the next Bet phase brings both to Ready.
        /// </summary>
        [Fact]
        public void StartDuringPlayWaitsForTheNextBetPhase()
        {
            var game = new Game();
            game.Server.Update(10.5f);
            game.Frames(2f);
            Assert.Equal("Init", Game.Main);
            Assert.Equal("Wait", Game.Seat(1));
            game.Until(PEventGameState.Bet);
            game.Frames(0.2f);
            Assert.Equal("Ready", Game.Main);
            Assert.Equal("Ready", Game.Seat(1));
        }

        /// <summary>
        /// Sound entries read as an action and a name. The whistle plays and bg loops at Play, and
        /// bg stops by the next Ready.
        /// </summary>
        [Fact]
        public void RoundCycleGoesFromReadyToPlayToLoseAndBack()
        {
            var game = new Game();
            game.Ready();
            game.Until(PEventGameState.Play);
            game.Frames(0.2f);
            Assert.Equal("Play", Game.Main);
            Assert.Contains("play game_start_whistle", game.Sounds);
            Assert.Contains("loop bg", game.Sounds);
            game.Until(PEventGameState.Win);
            game.Frames(0.2f);
            Assert.Equal("Lose", Game.Main);
            game.Until(PEventGameState.Bet);
            game.Frames(0.2f);
            Assert.Equal("Ready", Game.Main);
            Assert.Contains("stop bg", game.Sounds);
        }

        /// <summary>
        /// Players is 0-based while each Index is 1-based. Only seat 1 shows its left border and
        /// only seat 3 its right, and each seat's anchors are the same Transforms the model holds.
        /// </summary>
        [Fact]
        public void EachSeatHasItsFsmIndexBordersAndAnchors()
        {
            var game = new Game(seats: 3);
            game.Until(() => Enumerable.Range(1, 3).All(i => Game.Seat(i) == "Ready"));
            Assert.Equal(3, Game.Model.GetInt("PlayersCount"));
            for (var i = 1; i <= 3; i++)
            {
                var player = game.Players[i - 1];
                Assert.Equal(i, player.Index);
                Assert.Same(Game.Field<Transform>(player, "_anchor"), Game.Model.Get<Transform>($"P{i}Anchor"));
                Assert.Same(Game.Field<Transform>(player, "_ballAnchor"), Game.Model.Get<Transform>($"P{i}BallAnchor"));
                Assert.Equal(i == 1, Game.Field<GameObject>(player, "_borderLeft").activeSelf);
                Assert.Equal(i == 3, Game.Field<GameObject>(player, "_borderRight").activeSelf);
            }
        }
    }
}
