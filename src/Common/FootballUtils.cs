/*
 * Stores the bet list and default bet from the server info in a model, and keeps the round's
 * bettors as a list in the shared model. An insert replaces any bettor with the same Id, and a
 * removal drops them by Id.
 */
using System.Collections.Generic;
using System.Linq;
using org.ElvoMex.Core;
using ZalmeNo.Internal.Proto.QuadaNia;

namespace RocketFootball.Common
{
    public class FootballBot
    {
        public ulong Id;
        public string Name;
        public PFootballBet Bet;
    }

    public static class FootballUtils
    {
        private const string BotsKey = "FootballBots";

        public static void ApplyInfo(GameModel model, PFootballInfo info)
        {
            // Bet values are cast to int. Program's status line reads BetArray by each seat's
            // stored bet index.
            model.Set("BetArray", info.Bets.Select(b => (int)b).ToArray());
            model.Set("BetDefault", (int)info.BetDefault);
        }

        public static FootballBot CreateBot(PFootballBet bet, int playerIndex)
        {
            return new FootballBot { Id = bet.Id, Name = $"Player {playerIndex}", Bet = bet };
        }

        /// <summary>
        /// The round's bettors, by bet Id
        /// </summary>
        public static void InsertBot(FootballBot bot)
        {
            // A missing list starts empty. Any bettor with the same Id is removed first, so the
            // new one moves to the end instead of appearing twice. The list is then stored back
            // under the same key.
            var bots = Settings.Model.GetList<FootballBot>(BotsKey, new List<FootballBot>());
            bots.RemoveAll(b => b.Id == bot.Id);
            bots.Add(bot);
            Settings.Model.Set(BotsKey, bots);
        }

        public static void RemoveBot(ulong id)
        {
            // An Id that is not in the list leaves the list unchanged, but the list is still
            // stored again.
            var bots = Settings.Model.GetList<FootballBot>(BotsKey, new List<FootballBot>());
            bots.RemoveAll(b => b.Id == id);
            Settings.Model.Set(BotsKey, bots);
        }
    }
}
