/*
 * Per-player "Wait" state. Entry clears PlayBet and sets the status to Empty. Button and scroll
 * releases change BetIndex, playing a click sound and the player's bet animation. A bet pushed
 * from the main Play state is adopted and leads to "Play", and the Bet phase sends the player to
 * "Ready".
 */
using SolreTec;
using SolreTec.Common.Device;
using ZalmeNo.Internal.Proto.QuadaNia;
using System;
using org.ElvoMex.Core;
using RocketFootball.Data;

namespace RocketFootball.FsmPlayer
{
    public class SWaitFootball : AStatePlayerBaseFootball
    {
        public override string StateName => "Wait";
        
        private DateTime _lastClick = DateTime.Now;

        public SWaitFootball(int playerIndex) : base(playerIndex)
        {
            AddEnter(EnterThis);
            Bind<ECustomInputCode, bool>("OnDeviceEvent", OnDeviceEvent);
            Bind<PFootballBet>("OnPlayerBetRefresh", OnPlayerBetRefresh);
        }

        protected void EnterThis()
        {
            Model.Set(Field("PlayBet"), 0L);
            Status = EFootballPlayerStateType.Empty;
        }
        
        public void OnDeviceEvent(ECustomInputCode key, bool value)
        {
            // Events arriving within DetectInactiveSeconds of the last release, counted against
            // elapsed milliseconds, are dropped before the key is looked at.
            if ((DateTime.Now - _lastClick).TotalMilliseconds < DetectInactiveSeconds)
            {
                return;
            }
            // Only releases act; presses are ignored.
            if (!value)
            {
                // Reset on every release, including DoubleButton and keys with no case.
                _lastClick = DateTime.Now;
                switch (key)
                {
                    case ECustomInputCode.DoubleButton:
                        break;
                    case ECustomInputCode.SecondButton:
                        Model.EventManager.Invoke("OnSoundManagerPlay", "btn_any");
                        Model.EventManager.Invoke(CommonUtils.Field(PlayerIndex, "OnBetAnim"));
                        _lastClick = DateTime.Now;
                        // SecondButton and ScrollMoveUp both raise BetIndex; ScrollMoveDown lowers
                        // it.
                        BetIndex++;
                        break;
                    case ECustomInputCode.ScrollMoveDown:
                        Model.EventManager.Invoke("OnSoundManagerPlay", "btn_any");
                        Model.EventManager.Invoke(CommonUtils.Field(PlayerIndex, "OnBetAnim"));
                        BetIndex--;
                        break;
                    case ECustomInputCode.ScrollMoveUp:
                        Model.EventManager.Invoke("OnSoundManagerPlay", "btn_any");
                        Model.EventManager.Invoke(CommonUtils.Field(PlayerIndex, "OnBetAnim"));
                        BetIndex++;
                        break;
                }
            }
        }

        public void OnPlayerBetRefresh(PFootballBet bet)
        {
            // Reached when the main Play state reports a bet for this place while the player is
            // waiting.
            Log.Warn($"Found un-status bet {bet}");
            FootballBet = bet;
            Parent.Change("Play");
        }

        /// <summary>
        /// The Bet phase returns the player to "Ready".
        /// </summary>
        protected override void SetBetState()
        {
            Parent.Change("Ready");
        }
    }
}
