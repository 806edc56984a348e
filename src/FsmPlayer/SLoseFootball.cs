/*
 * End-of-round state for a player without a winning bet. It logs the loss on entry and leaves when
 * the next round state arrives: Bet leads to Ready, while Play and Win lead to Wait.
 */
using RocketFootball.Data;
using ZalmeNo.Internal.Proto.CubeGames;
using SolreTec.Common.GameComponents.Stats;
using org.ElvoMex.Core.FiniteStateMachine;

namespace RocketFootball.FsmPlayer
{
    public class SLoseFootball : AStatePlayerBaseFootball
    {
        public override string StateName => "Lose";

        public SLoseFootball(int playerIndex) : base(playerIndex)
        {
            AddEnter(ShowLose);
        }

        public void ShowLose()
        {
            Status = EFootballPlayerStateType.Lose;
            // The loss is logged only when no bet is stored or its Win is 0. The log carries the
            // round Id and the current Bet value wrapped in a new PFootballBet.
            if (FootballBet == null || FootballBet.Win <= 0)
                Model.EventManager.Invoke("OnLogAction", PlayerIndex, BetStatus.Lose, State.Id,
                    new PFootballBet
                    {
                        Bet = (ulong) Bet
                    }, 0.5f);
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
    }
}
