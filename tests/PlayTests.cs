/*
 * Tests taking a win during Play and losing when the round stops. Each test starts from a 10 bet
 * placed with the first button in Ready.
 */
using System.Linq;
using RocketFootball.Drop;
using TMPro;
using UnityEngine.UI;
using Xunit;
using ZalmeNo.Internal.Proto.QuadaNia;

namespace RocketFootball.Tests
{
    public class PlayTests
    {
        /// <summary>
        /// Runs until Play, then until the round value reaches at least 150.
        /// </summary>
        private static Game PlayingWithABet()
        {
            var game = new Game();
            game.Ready();
            game.Tap(1);
            game.Until(PEventGameState.Play);
            game.Until(() => Game.State.Value >= 150);
            return game;
        }

        /// <summary>
        /// The win is expected to be 15 to 20 and is added to the 990 left after the bet. The
        /// seat's single drop shows that amount on a red sprite.
        /// </summary>
        [Fact]
        public void FirstButtonInPlayTakesTheWin()
        {
            var game = PlayingWithABet();
            game.Tap(1);
            Assert.Equal("Take", Game.Seat(1));
            var win = Game.SeatBet(1).Win;
            Assert.InRange(win, 15UL, 20UL);
            Assert.Equal(990 + (long)win, Game.Balance(1));
            var drop = Assert.Single(Game.Actives<FootballDropPlayer>(game.ManPlayerContainer));
            Assert.Equal(win.ToString(), Game.Actives<TMP_Text>(drop.transform).Single().text);
            Assert.Equal("red", Game.Actives<Image>(drop.transform).Single().sprite.name);
            Assert.Contains("play cup_gold", game.Sounds);
            game.Frames(1f);
            Assert.Contains("play cup_gold_coins", game.Sounds);
        }

        /// <summary>
        /// With no state pushed and the server 60 seconds ahead, the take ends in Lose, and the
        /// balance stays at 990.
        /// </summary>
        [Fact]
        public void TakeRefusedAsWrongStateLoses()
        {
            var game = PlayingWithABet();
            game.Reconnect();
            game.Server.Update(60f);
            game.Tap(1, server: false);
            Assert.Equal("Lose", Game.Seat(1));
            Assert.Equal(990, Game.Balance(1));
        }

        /// <summary>
        /// The take is sent straight to the server first, so the seat's own take is refused, yet
        /// the seat still reaches Take with a win of at least 15.
        /// </summary>
        [Fact]
        public void TakeRefusedAsWrongBetStateRecoversTheWonBet()
        {
            var game = PlayingWithABet();
            game.Server.Handle(new PClientRequest { Football = new PFootballGameRequest { Take = new PFootballBet { Id = Game.SeatBet(1).Id } } });
            game.Tap(1);
            Assert.Equal("Take", Game.Seat(1));
            Assert.True(Game.SeatBet(1).Win >= 15);
        }

        /// <summary>
        /// An untaken bet loses at Win and the balance stays 990. The seat is back in Ready at the
        /// next Bet.
        /// </summary>
        [Fact]
        public void BetNotTakenLosesWhenTheRoundStops()
        {
            var game = new Game();
            game.Ready();
            game.Tap(1);
            game.Until(PEventGameState.Win);
            game.Frames(0.1f);
            Assert.Equal("Lose", Game.Seat(1));
            Assert.Equal(990, Game.Balance(1));
            game.Until(PEventGameState.Bet);
            game.Frames(0.1f);
            Assert.Equal("Ready", Game.Seat(1));
        }
    }
}
