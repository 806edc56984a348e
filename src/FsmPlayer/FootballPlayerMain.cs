/*
 * Unity component for one player seat that builds the football state machine and passes seat
 * settings down to its children. On awake it gathers every IIndexed component below it, inactive
 * ones included. SetIndexToComponents later copies the seat Index into each of them, so an index
 * set before awake reaches nothing. Border settings go both to the base and to the linked
 * FootballPlayer view.
 */
using System.Collections.Generic;
using SolreTec.Common.Tools.Build;
using RocketFootball.FsmPlayer;
using RocketFootball.UI.Player;
using SolreTec.Common.Tools.Indexing;
using SolreTec.SingleGameCommon.Players;
using org.ElvoMex.Core.FiniteStateMachine;
using org.ElvoMex.Core.MonoBehaviourComponents;
using UnityEngine;
using UnityEngine.UI;
using Log = org.ElvoMex.Core.Log;
using Settings = org.ElvoMex.Core.Settings;

namespace RocketFootball.FsmPlayer
{
    public class FootballPlayerMain : PlayerMain
    {
        [SerializeField] private FootballPlayer _footballPlayer;
        /// <summary>
        /// Filled once by SetupIndexed; GetComponentsInChildren writes into this existing list.
        /// </summary>
        private List<IIndexed> _indexedSubscribers = new List<IIndexed>();

        public FootballPlayerMain()
        {
            AddAwake(SetupIndexed);
        }

        private void SetupIndexed()
        {
            GetComponentsInChildren<IIndexed>(true, _indexedSubscribers);
        }

        /// <summary>
        /// Registers one instance of each state per player. Transitions elsewhere pick states by
        /// their StateName strings, so those names must match the states added here.
        /// </summary>
        protected override FSM CreatePlayerFsm(int playerIndex)
        {
            var fsm = new FSM();
            fsm.Add(new SPInitFootball(playerIndex), "");
            fsm.Add(new SPReadyFootball(playerIndex), "");
            fsm.Add(new SWaitFootball(playerIndex), "");
            fsm.Add(new SBetWaitFootball(playerIndex), "");
            fsm.Add(new SBetFootball(playerIndex), "");
            fsm.Add(new SCancelBetFootball(playerIndex), "");
            fsm.Add(new SPlayFootball(playerIndex), "");
            fsm.Add(new STakeWaitFootball(playerIndex), "");
            fsm.Add(new STakeWinFootball(playerIndex), "");
            fsm.Add(new SLoseFootball(playerIndex), "");
            fsm.Add(new SErrorFootball(playerIndex), "");
            return fsm;
        }

        public override void SetBorderSettings(int all, int current)
        {
            base.SetBorderSettings(all, current);
            _footballPlayer.SetBorderSettings(all, current);
        }

        protected override void SetIndexToComponents()
        {
            foreach (var subscriber in _indexedSubscribers)
            {
                subscriber.Index = Index;
            }
        }
    }
}
