/*
 * Shows the player's error message and then returns to the state that ReturnState picks from the
 * round. Enter shows the error flag and Exit hides it, so every way out clears it. The state ends
 * through the GoBack step registered with AddOne, through any button release, or through a bet
 * refresh, which goes straight to Play.
 */
using SolreTec.Common.Device;
using RocketFootball.Data;
using org.ElvoMex.Core;
using org.ElvoMex.Core.FiniteStateMachine;
using ZalmeNo.Internal.Proto.CubeGames;

namespace RocketFootball.FsmPlayer
{
    public class SErrorFootball : AStatePlayerBaseFootball
    {
        public override string StateName => "Error";

        public SErrorFootball(int playerIndex) : base(playerIndex)
        {
            AddEnter(Enter);
            AddExit(Exit);
            AddOne(GoBack, 2f);
            Bind<PFootballBet>("OnPlayerBetRefresh", OnPlayerBetRefresh);
            Bind<ECustomInputCode, bool>("OnDeviceEvent", OnDeviceEvent);
        }

        public void Enter()
        {
            Status = EFootballPlayerStateType.Ready;
            Model.Set(Field("ErrorVisible"), true);
        }

        /// <summary>
        /// Unlike the Ready state, this state does not store the refreshed bet in FootballBet
        /// before moving to Play.
        /// </summary>
        public void OnPlayerBetRefresh(PFootballBet bet)
        {
            Log.Warn($"Found un-status bet {bet}");
            Parent.Change("Play");
        }

        public void Exit()
        {
            Model.Set(Field("ErrorVisible"), false);
        }

        public void GoBack()
        {
            Parent.Change(ReturnState());
        }

        public void OnDeviceEvent(ECustomInputCode key, bool value)
        {
            Log.Debug($"Click {PlayerIndex}.{(int)key}.{value}");
            if (!value)
            {
                Parent.Change(ReturnState());
            }
        }
    }
}
