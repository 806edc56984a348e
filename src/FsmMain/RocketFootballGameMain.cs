/*
 * Hosts the game's main state machine. Awake builds the shared model, holding an initial state and
 * a player limit of 8, and the FSM with four game states plus the service states. Start launches
 * it in "Init", and Update ticks it every frame. Each status callback forwards "OnStateChanged" to
 * the FSM, so the active state decides the transition.
 */
using org.ElvoMex.Core;
using org.ElvoMex.Core.FiniteStateMachine;
using RocketFootball.UI.State;
using SolreTec;
using SolreTec.BaseCore;
using SolreTec.Common.GameComponents;
using SolreTec.Common.SingleGames;
using SolreTec.Sounds;
using ZalmeNo.Internal.Proto.QuadaNia;
using System.Collections.Generic;
using UnityEngine;

namespace RocketFootball.FsmMain
{
    /// <summary>
    /// Common base for the main game states.
    /// </summary>
    public class AFootballMainState : AMainState
    {
    }
    
    public class RocketFootballGameMain : AFootballStateBehaviour
    {
        public RocketFootballGameMain()
        {
            AddAwake(Init);
            AddStart(StartFsm);
            AddDestroy(ReturnCursor);
            AddUpdate(UpdateFsm);
        }

        private void Init()
        {
            Dictionary<string, object> attributes = new Dictionary<string, object>();
            attributes.Add("State", new PFootballState());
            attributes.Add("MaxPlayerCount", 8);
            // Stored on Settings, where the states read the model and FSM through Settings.
            Settings.Model = new GameModel(attributes);
            Settings.Fsm = new FSM();
            CreateFsm(Settings.Fsm);
        }

        protected virtual void CreateFsm(FSM fsm)
        {
            fsm.Add(new SInitFootball());
            fsm.Add(new SFootballReady());
            fsm.Add(new SFootballPlay());
            fsm.Add(new SFootballLose());
            // Uses Settings.Fsm rather than the parameter; they are the same object when called
            // from Init.
            CommonUtils.AddServiceStates(Settings.Fsm);
        }

        private void StartFsm()
        {
            // "Init" matches the StateName of SInitFootball.
            Settings.Fsm.Start("Init");
            Cursor.visible = false;
        }

        public void ReturnCursor()
        {
            // On destroy, the cursor is hidden again unless test mode is on.
            if (!Cfg.TestMode)
            {
                Cursor.visible = false;
            }
        }

        private void UpdateFsm()
        {
            // The null-conditional skips ticking when no FSM has been assigned.
            Settings.Fsm?.DoUpdate(Time.deltaTime);
        }

        protected override void SetBetStatus()
        {
            Settings.Fsm.Invoke("OnStateChanged");
        }

        protected override void SetPlayStatus()
        {
            Settings.Fsm.Invoke("OnStateChanged");
        }

        protected override void SetLoseStatus()
        {
            Settings.Fsm.Invoke("OnStateChanged");
        }
    }
}
