// Stand-in for the game's server: runs in-process, driven by Update(dt) from the example's frame loop.
using System;
using System.Collections.Generic;
using ZalmeNo.Internal.Proto.CubeGames;
using ZalmeNo.Internal.Proto.QuadaNia;

namespace ZalmeNo.Internal.Server
{
    public class FootballGameServer
    {
        static readonly ulong[] BetList = { 10, 20, 50, 100, 200, 500 };
        static readonly string[] Names = { "Alex", "Maria", "Ivan", "Olga", "Sam", "Nina", "Leo", "Eva" };

        readonly Random rnd;
        readonly long[] balance;
        readonly PFootballState st = new PFootballState();
        readonly List<PFootballBet> bets = new List<PFootballBet>();
        readonly List<PFootballBet> bots = new List<PFootballBet>();
        readonly string[] botNames = new string[3];
        Action<PGameEvent> push;
        bool asked;
        ulong nextId, stop;
        double t;

        public FootballGameServer(int places, long balance, int? seed = null)
        {
            rnd = seed.HasValue ? new Random(seed.Value) : new Random();
            this.balance = new long[places + 1];
            for (int p = 1; p <= places; p++)
                this.balance[p] = balance;
            NewRound();
        }

        public void Connect(Action<PGameEvent> push)
        {
            this.push = push;
            asked = false;
            for (uint p = 1; p < balance.Length; p++)
                SetBalance(p, balance[p]);
        }

        public void Disconnect()
        {
            push = null;
        }

        public void SetBalance(uint place, long value)
        {
            balance[place] = value;
            push?.Invoke(new PGameEvent { Balance = new PBalance { Place = place, Value = value } });
        }

        public PClientResponse Handle(PClientRequest request)
        {
            var r = new PFootballGameResponse();
            r.Status = Do(request.Football, r);
            // Info is answered whatever the other parts gave.
            if (request.Football.Info)
            {
                asked = true;
                r.Info = new PFootballInfo { Bets = new List<ulong>(BetList), BetDefault = 20 };
                r.Bets = bets.ConvertAll(Copy);
            }
            r.State = Copy(st);
            return new PClientResponse { Football = r };
        }

        PFootballStatus Do(PFootballGameRequest q, PFootballGameResponse r)
        {
            if (q.Bet != null)
            {
                if (st.GameState != PEventGameState.Bet)
                    return PFootballStatus.GameNotMatch;
                if (balance[q.Bet.Place] < (long)q.Bet.Bet)
                    return PFootballStatus.InsufficientBalance;
                SetBalance(q.Bet.Place, balance[q.Bet.Place] - (long)q.Bet.Bet);
                var b = new PFootballBet { Id = ++nextId, Place = q.Bet.Place, Bet = q.Bet.Bet };
                bets.Add(b);
                r.Bet = Copy(b);
            }
            if (q.UnBet != null)
            {
                var b = bets.Find(x => x.Id == q.UnBet.Id);
                if (b == null)
                    return PFootballStatus.NoGameFound;
                if (st.GameState != PEventGameState.Bet)
                    return PFootballStatus.GameNotMatch;
                SetBalance(b.Place, balance[b.Place] + (long)b.Bet);
                bets.Remove(b);
                r.Bet = b;
            }
            if (q.Take != null)
            {
                if (st.GameState != PEventGameState.Play)
                    return PFootballStatus.WrongState;
                var b = bets.Find(x => x.Id == q.Take.Id);
                if (b == null)
                    return PFootballStatus.NoGameFound;
                if (b.Win > 0)
                    return PFootballStatus.WrongBetState;
                b.Win = b.Bet * st.Value / 100;
                b.Kf = st.Value;
                SetBalance(b.Place, balance[b.Place] + (long)b.Win);
                r.Bet = Copy(b);
            }
            return PFootballStatus.Ok;
        }

        public void Update(float dt)
        {
            t += dt;
            if (st.GameState == PEventGameState.Bet && t >= 10)
            {
                st.GameState = PEventGameState.Play;
                t -= 10;
            }
            if (st.GameState == PEventGameState.Play)
            {
                st.Value = Math.Min((ulong)(100 * Math.Exp(0.1 * t)), stop);
                for (int i = 0; i < bots.Count; i++)
                {
                    var b = bots[i];
                    if (b.Win == 0 && st.Value >= b.Kf)
                    {
                        b.Win = b.Bet * b.Kf / 100;
                        Send(new PGameEvent { FootballTake = Copy(b), TakeName = botNames[i] });
                    }
                }
                // Value reaches 200 at t = 10 ln 2
                st.TrickProgress = Math.Min(1f, (st.Value - 100) / 100f);
                st.TrickTime = st.Value >= 200 ? (float)Math.Max(0, t - 10 * Math.Log(2)) : 0;
                if (st.Value == stop)
                {
                    st.GameState = PEventGameState.Win;
                    st.TrickProgress = st.TrickTime = 0;
                    t = 0;
                }
            }
            else if (st.GameState == PEventGameState.Win && t >= 3)
                NewRound();
            Send(new PGameEvent { FootballState = Copy(st) });
        }

        void NewRound()
        {
            st.Id++;
            st.GameState = PEventGameState.Bet;
            st.Value = 100;
            t = 0;
            stop = Math.Clamp((ulong)(99 / (1 - rnd.NextDouble())), 100UL, 2000UL);
            bets.Clear();
            bots.Clear();
            for (uint n = 0; n < 3; n++)
            {
                botNames[n] = Names[rnd.Next(Names.Length)];
                bots.Add(new PFootballBet { Id = ++nextId, Place = 101 + n, Bet = BetList[rnd.Next(BetList.Length)], Kf = (ulong)rnd.Next(110, 401) });
            }
        }

        void Send(PGameEvent e)
        {
            if (asked)
                push?.Invoke(e);
        }

        static PFootballState Copy(PFootballState s) =>
            new PFootballState { GameState = s.GameState, Id = s.Id, Value = s.Value, TrickProgress = s.TrickProgress, TrickTime = s.TrickTime };

        static PFootballBet Copy(PFootballBet b) =>
            new PFootballBet { Id = b.Id, Place = b.Place, Bet = b.Bet, Win = b.Win, Kf = b.Kf };
    }
}
