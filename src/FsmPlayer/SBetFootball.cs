/*
 * State held while a placed bet waits for the round to start. On entry it marks the player
 * WaitPlay and shows the bet amount. Releasing the first button sends the player to BetCancel, and
 * the round moving to Play or Win moves the player to Play or Lose.
 */
using SolreTec.Common.Device;
using SolreTec.Common.Tools.Directories.TransData;
using RocketFootball.Data;
using RocketFootball.FsmPlayer;

using org.ElvoMex.Core;
using org.ElvoMex.Core.FiniteStateMachine;
using org.ElvoMex.Tools.Factories;
using UnityEngine;
using SolreTec.SingleGameCommon.ProgressBar;
using SolreTec.SingleGameCommon.SoundPlayer;
using org.ElvoMex.Core.Utils;
using SolreTec.Common.GameComponents.Stats;
using SolreTec.Common.Internal.Client;
using ZalmeNo.Internal.Proto.CubeGames;

namespace RocketFootball.FsmPlayer
{
    public class SBetFootball : AStatePlayerBaseFootball
    {
        public override string StateName => "Bet";

        public SBetFootball(int playerIndex) : base(playerIndex)
        {
            AddEnter(Enter);
            Bind<ECustomInputCode, bool>("OnDeviceEvent", OnDeviceEvent);
        }

        public void Enter()
        {
            Status = EFootballPlayerStateType.WaitPlay;
            // PlayBet shows the amount of the accepted bet, or 0 when none is stored.
            Model.Set(Field("PlayBet"), (long) (FootballBet?.Bet ?? 0));
        }

        public void OnDeviceEvent(ECustomInputCode key, bool value)
        {
            Log.Debug($"Click {PlayerIndex}.{key}.{value}");
            // Only releases count; presses are ignored.
            if (!value)
            {
                switch (key)
                {
                    case ECustomInputCode.FirstButton:
                        // Clears the button's stored value before leaving for BetCancel.
                        PlayerDevice?.HardSetBtnValue(ECustomInputCode.FirstButton, false);
                        Model.EventManager.Invoke("OnSoundManagerPlay", "btn_any");
                        Parent.Change("BetCancel");
                        break;
                }
            }
        }

        protected override void SetLoseState()
        {
            Parent.Change("Lose");
        }

        protected override void SetPlayState()
        {
            Parent.Change("Play");
        }
    }
}
