/*
 * Runs the example scene in fixed 0.05-second frames, with static readers for the main and seat
 * state names, balances, bets and the football state held in the shared model. Until runs frames
 * to a condition with a 60-second cap. Tap presses a seat's button and then runs frames. Actives
 * and Field read components and private fields for the asserts.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using org.ElvoMex.Core;
using RocketFootball.Example;
using SolreTec.Common.Device;
using SolreTec.Common.Internal.Client;
using UnityEngine;
using Xunit;
using ZalmeNo.Internal.Proto.QuadaNia;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace RocketFootball.Tests
{
    /// <summary>The example's scene, its frames run without waiting.</summary>
    public class Game : Scene
    {
        private const float Step = 0.05f;

        public Game(int seats = 2, long balance = 1000, int seed = 2, bool linear = false) : base(seats, balance, seed, linear)
        {
        }

        public static GameModel Model => Settings.Model;
        public static PFootballState State => Model.Get<PFootballState>("State");
        public static string Main => Settings.Fsm.Current.StateName;
        public static string Seat(int i) => Settings.Fsm.Players[i].Current.StateName;
        public static long Balance(int i) => Model.GetLong($"P{i}Balance");
        /// <summary>
        /// The seat's bet index picks from BetArray; for example, index 1 of {10, 20, 50, 100, 200,
        /// 500} gives 20.
        /// </summary>
        public static int Bet(int i) => Model.Get<int[]>("BetArray")[Model.GetInt($"P{i}BetIndex")];
        public static PFootballBet SeatBet(int i) => Model.Get<PFootballBet>($"P{i}FootballBet");

        /// <summary>Frames of the game; without the server, nothing new is pushed.</summary>
        public void Frames(float seconds, bool server = true)
        {
            // Steps run while the total is below seconds, so 1 second is about 20 frames and any
            // positive value under 0.05 still gets one frame.
            for (var t = 0f; t < seconds; t += Step)
            {
                if (server)
                {
                    Frame(Step);
                }
                else
                {
                    Engine.RunFrame(Step);
                }
            }
        }

        public void Until(Func<bool> done, float seconds = 60f)
        {
            var t = 0f;
            // The loop runs at least one frame even when done already holds, and it fails after
            // about 1200 frames, when 60 seconds of game time have passed.
            do
            {
                Assert.True((t += Step) < seconds, "timed out");
                Frame(Step);
            }
            while (!done());
        }

        public void Until(PEventGameState state) => Until(() => State.GameState == state);

        public void Ready() => Until(() => Main == "Ready" && Seat(1) == "Ready");

        /// <summary>Ready and Wait ignore a button within 300 ms (real time) of the last one.</summary>
        public void Tap(int seat, ECustomInputCode code = ECustomInputCode.FirstButton, float seconds = 0.3f, bool server = true)
        {
            // Sleeps 310 ms of real time to get past that 300 ms gap.
            Thread.Sleep(310);
            Press(seat, code);
            Frames(seconds, server);
        }

        /// <summary>A new connection that has not asked for info: the server pushes no state to it.</summary>
        public void Reconnect() => GameClient.Instance.Connect(Server);

        public static List<T> Actives<T>(Transform container)
        {
            var list = new List<T>();
            // Because includeInactive is false, only active components are listed, including one
            // on the container itself.
            container.GetComponentsInChildren(false, list);
            return list;
        }

        public static T Field<T>(object target, string name)
        {
            // Finds only a non-public instance field declared on the target's own runtime type; an
            // unknown name gives a null FieldInfo and then a NullReferenceException.
            return (T)target.GetType().GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(target);
        }
    }
}
