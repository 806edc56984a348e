/*
 * First state of a player. It resets Status to Empty and BetIndex to 0, then polls the round state
 * in a loop instead of waiting for a change event, so it can leave even when the round was set
 * before entry. A betting round leads to Ready, and Play or Win lead to Wait. On exit it sets the
 * idle block and applies the default bet when the balance is below the smallest bet.
 */
using RocketFootball.Data;
using ZalmeNo.Internal.Proto.CubeGames;
using org.ElvoMex.Core;
using org.ElvoMex.Core.FiniteStateMachine;

namespace RocketFootball.FsmPlayer
{
    public class SPInitFootball : AStatePlayerBaseFootball
    {
        public override string StateName => "Init";

        public SPInitFootball(int playerIndex) : base(playerIndex)
        {
            AddOne(SetStatus, 0.05f);
            AddLoop(OnStateChecker, 1f, 0.1f);
            AddExit(Exit);
        }

        private void SetStatus()
        {
            Status = EFootballPlayerStateType.Empty;
            BetIndex = 0;
        }

        public void OnStateChecker()
        {
            var state = Model.Get<PFootballState>("State", null);
            if (state == null)
                return;
            switch (state.GameState)
            {
                case PEventGameState.Bet:
                    SetBetState();
                    break;
                case PEventGameState.Play:
                    SetPlayState();
                    break;
                case PEventGameState.Win:
                    SetLoseState();
                    break;
            }
        }

        protected override void SetBetState()
        {
            Parent.Change("Ready");
        }

        protected override void SetPlayState()
        {
            Parent.Change("Wait");
        }

        protected override void SetLoseState()
        {
            Parent.Change("Wait");
        }

        private void Exit()
        {
            // SetDefaultBet clears the block again if the balance covers the smallest bet.
            // Otherwise the block stays set, so the next Ready entry skips CheckBetDegradation.
            BetDegradationBlock = true;
            SetDefaultBet();
        }
    }
}
