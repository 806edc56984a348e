// Stand-in for the game server's protocol (ZalmeNo.Internal.Proto.*): the messages as plain classes,
// with only the fields the game reads and writes.
using System.Collections.Generic;
using Google.Protobuf;

namespace ZalmeNo.Internal.Proto.QuadaNia
{
    public enum PEventGameState { None, Bet, Prepare, Play, Win }

    public enum PFootballStatus { Ok, InsufficientBalance, GameNotMatch, NoGameFound, WrongState, WrongBetState }

    public class PFootballState
    {
        public PEventGameState GameState;
        public ulong Id;
        public ulong Value;
        public float TrickProgress;
        public float TrickTime;

        public override string ToString() => $"{{{GameState} #{Id} x{Value / 100.0:0.00}}}";
    }

    public class PFootballBet
    {
        public ulong Id;
        public uint Place;
        public ulong Bet;
        public ulong Win;
        public ulong Kf;

        public override string ToString() => $"{{Id:{Id} Place:{Place} Bet:{Bet} Win:{Win} Kf:{Kf}}}";
    }

    public class PFootballInfo
    {
        public List<ulong> Bets = new List<ulong>();
        public ulong BetDefault;

        public override string ToString() => $"{{Bets:[{string.Join(",", Bets)}] BetDefault:{BetDefault}}}";
    }

    public class PFootballGameRequest
    {
        public ByteString Trx;
        public PFootballBet Bet;
        public PFootballBet UnBet;
        public PFootballBet Take;
        public bool Info;
    }

    public class PFootballGameResponse
    {
        public PFootballStatus Status;
        public PFootballInfo Info;
        public PFootballBet Bet;
        public List<PFootballBet> Bets = new List<PFootballBet>();
        public PFootballState State;
    }

    public class PClientRequest
    {
        public PFootballGameRequest Football;
    }

    public class PClientResponse
    {
        public PFootballGameResponse Football;

        public override string ToString() => $"{{{Football.Status} State:{Football.State} Info:{Football.Info} Bet:{Football.Bet}}}";
    }
}

namespace ZalmeNo.Internal.Proto.CubeGames
{
    using ZalmeNo.Internal.Proto.QuadaNia;

    public class PBalance
    {
        public uint Place;
        public long Value;
    }

    public class PGameEvent
    {
        public PBalance Balance;
        public PFootballState FootballState;
        public PFootballBet FootballTake;
        public string TakeName;
    }
}
