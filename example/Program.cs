/*
 * Runs the scene in a loop about every 20 ms and gives each frame the time since the previous one.
 * A background thread queues typed console lines. Each pass drains that queue into button presses
 * on numbered seats, prints any sound events that are new since the last pass, and at most once a
 * second prints a status line read from the shared model. Typing "quit" ends the program with exit
 * code 0.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using org.ElvoMex.Core;
using SolreTec.Common.Device;
using ZalmeNo.Internal.Proto.QuadaNia;

namespace RocketFootball.Example
{
    /// <summary>
    /// The start: builds the scene and runs its frames in real time; typed lines press the seats' buttons.
    /// Options: --seats N (default 2), --balance N (default 1000), --seed N.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Maps the second typed word to a device input code. The lookup uses the default comparer,
        /// so "First" is not recognised.
        /// </summary>
        private static readonly Dictionary<string, ECustomInputCode> Buttons = new Dictionary<string, ECustomInputCode>
        {
            ["first"] = ECustomInputCode.FirstButton,
            ["second"] = ECustomInputCode.SecondButton,
            ["up"] = ECustomInputCode.ScrollMoveUp,
            ["down"] = ECustomInputCode.ScrollMoveDown,
            ["double"] = ECustomInputCode.DoubleButton
        };

        public static int Main(string[] args)
        {
            // The value is parsed as long and cast to int. With no "--seats" option the default of
            // 2 seats applies.
            var seats = (int)Option(args, "--seats", 2);
            // The seed stays null unless "--seed" appears. If "--seed" is the last argument,
            // Option falls back to 0, so the seed becomes 0.
            var seed = args.Contains("--seed") ? (int?)Option(args, "--seed", 0) : null;
            var scene = new Scene(seats, Option(args, "--balance", 1000), seed);
            Console.WriteLine($"Rocket Football, {seats} seats. Type '<seat> first|second|up|down|double' or 'quit'.");

            var input = new ConcurrentQueue<string>();
            // Console.ReadLine blocks, so reading runs on its own thread and only hands lines over
            // through the concurrent queue. Because it is a background thread it does not keep the
            // process alive after Main returns. When input closes, ReadLine gives null and the
            // thread ends, but the frame loop keeps running.
            new Thread(() =>
            {
                string line;
                while ((line = Console.ReadLine()) != null)
                {
                    input.Enqueue(line);
                }
            }) { IsBackground = true }.Start();

            var clock = Stopwatch.StartNew();
            double last = 0, lastStatus = 0;
            var soundsPrinted = 0;
            while (true)
            {
                // Every queued line is handled before the frame, so presses typed since the last
                // pass all reach this frame.
                while (input.TryDequeue(out var line))
                {
                    var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                    if (words.Length == 1 && words[0] == "quit")
                    {
                        return 0;
                    }
                    // Seats are 1-based and checked against the seat count here, which keeps
                    // Scene.Press's Devices[seat - 1] in range.
                    if (words.Length == 2 && int.TryParse(words[0], out var seat) && seat >= 1 && seat <= seats
                        && Buttons.TryGetValue(words[1], out var button))
                    {
                        scene.Press(seat, button);
                    }
                    else if (words.Length > 0)
                    {
                        Console.WriteLine("Usage: '<seat> first|second|up|down|double' or 'quit'");
                    }
                }

                // The delta is the wall time since the previous pass. For example, passes at 1.00
                // s and 1.03 s give a frame of 0.03 s. The first frame's delta is measured from
                // when the clock started.
                var now = clock.Elapsed.TotalSeconds;
                scene.Frame((float)(now - last));
                last = now;
                // Sounds only grows, so soundsPrinted marks how far it has been printed, and only
                // entries added during this frame are written.
                for (; soundsPrinted < scene.Sounds.Count; soundsPrinted++)
                {
                    Console.WriteLine($"[SOUND] {scene.Sounds[soundsPrinted]}");
                }
                if (now - lastStatus >= 1)
                {
                    lastStatus = now;
                    Console.WriteLine(Status(scene, seats));
                }
                Thread.Sleep(20);
            }
        }

        private static string Status(Scene scene, int seats)
        {
            var model = Settings.Model;
            var state = model.Get<PFootballState>("State");
            var bets = model.Get<int[]>("BetArray");
            var line = $"[STATUS] {state.GameState} #{state.Id} x{state.Value / 100.0:0.00}";
            for (var i = 1; i <= seats; i++)
            {
                // BetArray is null until the bet info has been stored, and the bet then shows as
                // 0. Otherwise each seat's stored bet index selects its bet amount.
                var bet = bets == null ? 0 : bets[model.GetInt($"P{i}BetIndex")];
                line += $" | P{i} {Settings.Fsm.Players[i].Current?.StateName} bet {bet} balance {model.GetLong($"P{i}Balance")}";
            }
            return line + $" | fov {scene.MainCamera.fieldOfView:0.0}";
        }

        /// <summary>
        /// Returns the argument that follows the option name, parsed as long. For example,
        /// "--balance 500" gives 500. A missing option, or a name with nothing after it, gives the
        /// default. A value that is not a number makes long.Parse throw.
        /// </summary>
        private static long Option(string[] args, string name, long value)
        {
            var i = Array.IndexOf(args, name);
            return i >= 0 && i + 1 < args.Length ? long.Parse(args[i + 1]) : value;
        }
    }
}
