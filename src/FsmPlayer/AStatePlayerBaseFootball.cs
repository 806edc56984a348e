/*
 * Shared base for the football player states. Each state built on it reads the round from the
 * model's "State" entry, and OnStateChanged turns that round's GameState into a call to
 * SetBetState, SetPlayState or SetLoseState. Subclasses override those hooks to pick their next
 * state by name. Per-player values such as Status and FootballBet live in the model under Field
 * keys, so every state of one player reads and writes the same data. A recurring
 * UpdateActivePlayer check and the BetDegradationBlock flag together reset the bet of an idle
 * player whose balance is below the smallest bet; any input clears the flag again.
 */
using System;
using System.Linq;
using Google.Protobuf;
using RocketFootball.Common;
using RocketFootball.Data;
using RocketFootball.InternalFootball;
using SolreTec.Common.Device;
using SolreTec.Common.Internal.Client;
using SolreTec.Common.SingleGames;
using ZalmeNo.Internal.Proto.CubeGames;
using org.ElvoMex.Core;
using org.ElvoMex.Core.FiniteStateMachine;
using org.ElvoMex.Core.Utils;
using org.ElvoMex.Tools.Internal;
using UniRx;
using UnityEngine;
using Log = org.ElvoMex.Core.Log;
using Text = org.ElvoMex.Core.Translation.Text;

namespace RocketFootball.FsmPlayer
{
    public abstract class AStatePlayerBaseFootball : AStatePlayerBase
    {
        /// <summary>
        /// Idle limit used by UpdateActivePlayer: 300 seconds without input.
        /// </summary>
        public const double DetectInactiveSeconds = 300.0;

        protected AStatePlayerBaseFootball(int playerIndex) : base(playerIndex)
        {
            // Registered in the base constructor, so every derived state carries the idle check.
            AddLoop(UpdateActivePlayer, 1f, 1f, "");
            Bind("OnStateChanged", OnStateChanged);
        }

        /// <summary>
        /// Read from the model on each access; null until a round state has been stored.
        /// </summary>
        public PFootballState State => Model.Get<PFootballState>("State", null);

        public EFootballPlayerStateType Status
        {
            get => Model.Get(Field("Status"), EFootballPlayerStateType.Empty);
            set => Model.Set(Field("Status"), value);
        }

        public PFootballBet FootballBet
        {
            get => Model.Get<PFootballBet>(Field("FootballBet"), null);
            set => Model.Set(Field("FootballBet"), value);
        }

        public bool IsNeedCheckBetOnWait
        {
            get => Model.GetBool("IsNeedCheckBetOnWait", false);
            set => Model.Set("IsNeedCheckBetOnWait", value);
        }

        /// <summary>
        /// Block to prevent player degradation
        /// </summary>
        protected bool BetDegradationBlock
        {
            get => Model.GetBool(Field("BetDegradationBlock"), false);
            set => Model.Set(Field("BetDegradationBlock"), value);
        }


        /// <summary>
        /// StateChanged runs before the switch so subclasses see the new state before any
        /// transition. A Win round goes to SetLoseState, and any other GameState leaves the player
        /// where it is.
        /// </summary>
        public void OnStateChanged()
        {
            var state = State;
            if (state == null)
                return;

            StateChanged(state);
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


        protected virtual void SetBetState()
        {
        }

        protected virtual void SetPlayState()
        {
        }

        protected virtual void SetLoseState()
        {
        }

        /// <summary>
        /// Check Player bet save issue, if shortage balance
        /// </summary>
        public void CheckBetDegradation()
        {
            // Skipped while an idle reset is in force, so it does not undo the default bet chosen
            // by SetDefaultBet.
            if (BetDegradationBlock)
                return;
            var balance = Model.GetLong(Field("Balance"), 0);
            if (balance >= Bet)
                return;

            var arr = Model.Get<int[]>("BetArray", null);
            // Picks the largest bet the balance covers, else the smallest bet. With BetArray {10,
            // 20, 50, 100}, balance 35 and Bet 50, matching is {10, 20} and BetIndex becomes 1;
            // with balance 5, matching is empty and the index of 10, which is 0, is used.
            var matching = arr.Where(b => balance >= b).ToList();
            var value = arr.Min();
            if (matching.Count() != 0)
                value = matching.Max();
            BetIndex = arr.ToList().IndexOf(value);
        }

        protected virtual void StateChanged(PFootballState state)
        {
        }

        /// <summary>
        /// Fallback state after a failed request: Ready while bets are open, otherwise Wait.
        /// </summary>
        protected virtual string ReturnState()
        {
            if (State.GameState == PEventGameState.Bet)
                return "Ready";
            return "Wait";
        }

        protected override void CheckLastInput(ECustomInputCode key, bool value)
        {
            base.CheckLastInput(key, value);
            // Any recorded input lifts the idle block so bet degradation checks resume.
            BetDegradationBlock = false;
        }

        protected void SetDefaultBet()
        {
            // With the real balance below the smallest bet, BetIndex moves to BetDefault's
            // position, or 0 when BetDefault is not in BetArray; otherwise the block is lifted,
            // since no reset is needed.
            if (BalanceReal < BetArray.Min())
            {
                var defaultBet = Model.GetInt("BetDefault", 0);

                BetIndex = BetArray.Contains(defaultBet)
                    ? StaticUtils.IndexOf(BetArray, defaultBet)
                    : 0;
            }
            else
            {
                BetDegradationBlock = false;
            }
        }

        protected void UpdateActivePlayer()
        {
            if (BetDegradationBlock)
                return;
            // Acts only after more than 300 seconds without input and with the real balance below
            // the smallest bet. The block is set first, so later loop runs do not repeat the
            // reset.
            if ((DateTime.Now - LastInputTime).TotalSeconds <= DetectInactiveSeconds ||
                BalanceReal >= BetArray.Min())
                return;

            Log.Info($"Player {PlayerIndex} set default bet");

            BetDegradationBlock = true;
            SetDefaultBet();
        }
    }
}
