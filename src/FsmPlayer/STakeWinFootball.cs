/*
 * Per-player "Take" state entered after a confirmed take. Entry marks the player's status as Win
 * and records the time. On exit, if the state lasted under 2 s and State.Value is at least 200, a
 * stats event is posted with a tier chosen from the value. The Bet phase sends the player back to
 * "Ready".
 */
using System;
using org.ElvoMex.Core;

namespace RocketFootball.FsmPlayer
{
    public class STakeWinFootball : AStatePlayerBaseFootball
    {
        public override string StateName => "Take";

        private DateTime _timeTake = DateTime.Now;
        
        public STakeWinFootball(int playerIndex) : base(playerIndex)
        {
            AddEnter(Enter);
            AddExit(ExitThis);
        }

        public void Enter()
        {
            Status = Data.EFootballPlayerStateType.Win;
            _timeTake = DateTime.Now;
        }

        public void ExitThis()
        {
            // Example: a value of 7 500 left after 1 s posts the x50 event; a value of 150 posts
            // nothing.
            if ((DateTime.Now - _timeTake).TotalSeconds < 2 && State.Value >= 200)
            {
                Settings.GlobalModel.EventManager.Invoke("OnStatsEvent", PlayerIndex, GetEventTypeFromKf(State.Value));
            }
        }

        protected override void SetBetState()
        {
            Parent.Change("Ready");
        }

        private org.ElvoMex.Core.Internal.StatsEventType GetEventTypeFromKf(ulong value)
        {
            // Checked from the largest threshold down so the first match wins; values from 200 to
            // 499 fall through to x2.
            if (value >= 100_000) return org.ElvoMex.Core.Internal.StatsEventType.rocket_take_timeout_x1000;
            if (value >= 50_000) return org.ElvoMex.Core.Internal.StatsEventType.rocket_take_timeout_x500;
            if (value >= 10_000) return org.ElvoMex.Core.Internal.StatsEventType.rocket_take_timeout_x100;
            if (value >= 5_000) return org.ElvoMex.Core.Internal.StatsEventType.rocket_take_timeout_x50;
            if (value >= 1_000) return org.ElvoMex.Core.Internal.StatsEventType.rocket_take_timeout_x10;
            if (value >= 500) return org.ElvoMex.Core.Internal.StatsEventType.rocket_take_timeout_x5;
            return org.ElvoMex.Core.Internal.StatsEventType.rocket_take_timeout_x2;
        }
    }
}
