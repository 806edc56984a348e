/*
 * Main "Play" state. On entry it plays the whistle, loops the background sound, starts the flight
 * and requests game info. The reply refreshes the bet list and pushes each reported bet to the FSM
 * of its place. The state moves to "Lose" once the game reaches Bet or Win, checked 0.1 s after
 * entry and on each OnStateChanged.
 */
using org.ElvoMex.Core;
using org.ElvoMex.Core.Utils;
using RocketFootball.InternalFootball;
using System;
using System.Linq;
using UniRx;

namespace RocketFootball.FsmMain
{
    public class SFootballPlay : AFootballMainState
    {
        public override string StateName => "Play";

        public SFootballPlay()
        {

            AddEnter(SendEvent);
            AddEnter(RefreshBet);
            AddOne(OnStateChanged, 0.1f);
            Bind("OnStateChanged", OnStateChanged);
        }


        public void SendEvent()
        {
            Settings.Invoke("OnSoundManagerPlay", "game_start_whistle");
            Settings.Invoke("OnSoundManagerLoop", "bg");
            Settings.Invoke("OnStartFlying");
        }

        public void RefreshBet()
        {
            FootballGameClient.Instance.Request(new ZalmeNo.Internal.Proto.QuadaNia.PFootballGameRequest
            {                
                Info = true
            })
                .ObserveOnMainThread()
                .Subscribe((ZalmeNo.Internal.Proto.QuadaNia.PClientResponse res) => 
                {
                    if (res.Football.Info != null)
                    {
                        // Stores the offered bets as an int array under "BetArray"; when Info is
                        // null, the previous array stays.
                        Model.Set("BetArray", res.Football.Info.Bets.Select(i => (int)i).ToArray());                        
                    }
                    // Runs even when Info is null. Each bet goes to the player FSM for its Place,
                    // where SWaitFootball adopts it and changes to "Play".
                    res.Football.Bets.ForEach(bet => 
                    {
                        GetFSM((int)bet.Place).Invoke("OnPlayerBetRefresh", bet);
                    });
                });
        }

        public void OnStateChanged()
        {
            var state = Model.Get<ZalmeNo.Internal.Proto.QuadaNia.PFootballState>("State");
            switch (state.GameState)
            {
                // Both a new Bet phase and a Win end play here; the Lose state then waits for Bet.
                case ZalmeNo.Internal.Proto.QuadaNia.PEventGameState.Bet:
                case ZalmeNo.Internal.Proto.QuadaNia.PEventGameState.Win:                    
                    Parent.Change("Lose");
                    break;
            }
        }

        enum TrickProgressMode
        {
            None,
            Add,
            Subtract
        }
    }
}
