/*
 * Betting state where the player picks a bet amount and starts a bet. Enter clears any leftover
 * bet, its bot entry and its display, then lowers BetIndex if the balance cannot cover the current
 * bet. Button releases change BetIndex or, after a balance check, move to BetWait. A bet refresh
 * from the server takes the player straight to Play with that bet, and a round moving to Play or
 * Win sends the player to Wait.
 */
using System;
using SolreTec;
using SolreTec.Common.Device;
using RocketFootball.Data;
using RocketFootball.FsmPlayer;
using SolreTec.Common.GameComponents.Timer;
using org.ElvoMex.Core;
using org.ElvoMex.Core.FiniteStateMachine;
using org.ElvoMex.Core.MonoBehaviourComponents;
using SolreTec.Common.Directories.TransData;
using SolreTec.Common.Tools.Directories.TransData;
using SolreTec.SingleGameCommon.ProgressBar;
using SolreTec.SingleGameCommon.SoundPlayer;
using ZalmeNo.Internal.Proto.CubeGames;
using RocketFootball.Common;
using RocketFootball.UI.Player;
using TextChange = org.ElvoMex.Core.Utils.TextChange;

namespace RocketFootball.FsmPlayer
{
    public class SPReadyFootball : AStatePlayerBaseFootball
    {
        public override string StateName => "Ready";

        /// <summary>
        /// Time of the last accepted release, used to drop events that arrive too soon after it.
        /// </summary>
        private DateTime _lastClick = DateTime.Now;

        public SPReadyFootball(int playerIndex) : base(playerIndex)
        {
            AddEnter(Enter);
            Bind<PFootballBet>("OnPlayerBetRefresh", OnPlayerBetRefresh);
            Bind<ECustomInputCode, bool>("OnDeviceEvent", OnDeviceEvent);
        }

        public void Enter()
        {
            Model.Set(Field("PlayBet"), 0L);
            Status = EFootballPlayerStateType.Ready;
            // RemoveBot runs before FootballBet is nulled because it needs the bet Id.
            if (FootballBet != null)
                FootballUtils.RemoveBot(FootballBet.Id);
            FootballBet = null;
            Settings.Invoke(Event("HidePlayerBet"));
            // Runs last so the check sees the state after the cleanup; it does nothing while the
            // idle block is set.
            CheckBetDegradation();
        }

        public void OnPlayerBetRefresh(PFootballBet bet)
        {
            Log.Warn($"Found un-status bet {bet}");
            FootballBet = bet;
            Parent.Change("Play");
        }

        public void OnDeviceEvent(ECustomInputCode key, bool value)
        {
            // Any event within 300 milliseconds of the last accepted release is dropped, presses
            // included; DetectInactiveSeconds is read here as milliseconds.
            if ((DateTime.Now - _lastClick).TotalMilliseconds < DetectInactiveSeconds)
                return;
            if (!value)
            {
                _lastClick = DateTime.Now;

                // A release counts as player activity, so the idle block is lifted.
                BetDegradationBlock = false;
                switch (key)
                {
                    case ECustomInputCode.FirstButton:
                        Model.EventManager.Invoke("OnSoundManagerPlay", "btn_any");
                        // When CheckAvailableBalance rejects Bet, the player stays in Ready.
                        if (!CheckAvailableBalance(Bet))
                            return;
                        Parent.Change("BetWait");
                        break;
                    case ECustomInputCode.SecondButton:
                        Model.EventManager.Invoke("OnSoundManagerPlay", "btn_any");
                        Model.EventManager.Invoke(CommonUtils.Field(PlayerIndex, "OnBetAnim"));
                        // SecondButton and ScrollMoveUp both raise the bet index and
                        // ScrollMoveDown lowers it. Each also plays the click sound and this
                        // player's bet animation.
                        BetIndex += 1;
                        break;
                    case ECustomInputCode.ScrollMoveDown:
                        Model.EventManager.Invoke("OnSoundManagerPlay", "btn_any");
                        Model.EventManager.Invoke(CommonUtils.Field(PlayerIndex, "OnBetAnim"));
                        BetIndex -= 1;
                        break;
                    case ECustomInputCode.ScrollMoveUp:
                        Model.EventManager.Invoke("OnSoundManagerPlay", "btn_any");
                        Model.EventManager.Invoke(CommonUtils.Field(PlayerIndex, "OnBetAnim"));
                        BetIndex += 1;
                        break;
                }
            }
        }

        protected override void SetLoseState()
        {
            Parent.Change("Wait");
        }

        protected override void SetPlayState()
        {
            Parent.Change("Wait");
        }
    }
}
