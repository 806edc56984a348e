/*
 * State for a player whose bet is in the running round. Enter marks Status as Play and shows the
 * bet, then checks the round at once, since the player can arrive after the round has already
 * moved on: Bet leads to Ready and Win to Lose. While the round plays, releasing the first button
 * moves the player to TakeWait.
 */
using SolreTec.Common.Device;
using RocketFootball.Data;
using RocketFootball.FsmPlayer;
using RocketFootball.UI.Player;
using SolreTec.Common.Application;
using SolreTec.Common.GameComponents.Timer;
using org.ElvoMex.Core;
using org.ElvoMex.Core.FiniteStateMachine;
using org.ElvoMex.Core.MonoBehaviourComponents;
using org.ElvoMex.Tools.Convert;
using SolreTec.Common.Directories.TransData;
using SolreTec.Common.Tools.Directories.TransData;
using SolreTec.SingleGameCommon.ProgressBar;
using SolreTec.SingleGameCommon.SoundPlayer;
using ZalmeNo.Internal.Proto.CubeGames;
using UnityEngine;
using TextChange = org.ElvoMex.Core.Utils.TextChange;

namespace RocketFootball.FsmPlayer
{
    public class SPlayFootball : AStatePlayerBaseFootball
    {
        public override string StateName => "Play";

        public SPlayFootball(int playerIndex) : base(playerIndex)
        {
            AddEnter(Enter);
            Bind<ECustomInputCode, bool>("OnDeviceEvent", OnDeviceEvent);
        }

        public void Enter()
        {
            Status = EFootballPlayerStateType.Play;
            // Shows the stored bet amount, or 0 if FootballBet is null.
            Model.Set(Field("PlayBet"), (long) (FootballBet?.Bet ?? 0));
            

            // A Play round is not handled here, so the player stays in this state.
            switch (State.GameState)
            {
                case PEventGameState.Bet:
                    SetBetState();
                    break;
                case PEventGameState.Win:
                    SetLoseState();
                    break;
            }
        }

        public void OnDeviceEvent(ECustomInputCode key, bool value)
        {
            Log.Debug($"Click {PlayerIndex}.{key}.{value}");
            // Only a release of the first button does anything here.
            if (!value)
            {
                switch (key)
                {
                    case ECustomInputCode.FirstButton:
                        Model.EventManager.Invoke("OnSoundManagerPlay", "btn_any");
                        Parent.Change("TakeWait");
                        break;
                }
            }
        }

        protected override void SetLoseState()
        {
            Parent.Change("Lose");
        }

        protected override void SetBetState()
        {
            Parent.Change("Ready");
        }
    }
}
