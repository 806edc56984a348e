// Stand-in for the maker's single-game framework (SolreTec.Common.SingleGames, SolreTec.SingleGameCommon):
// the main and seat state bases, the Init state and the seat component.
using System;
using System.Collections.Generic;
using System.Linq;
using org.ElvoMex.Core;
using org.ElvoMex.Core.FiniteStateMachine;
using SolreTec.Common.Device;
using SolreTec.Common.Internal.Client;

namespace SolreTec.Common.SingleGames
{
    public class AMainState : AState
    {
        public FSM GetFSM(int index) => Parent.Players[index];
    }

    public abstract class SInit : AMainState
    {
        protected bool InfoRequested;
        protected bool InfoApplied;

        protected SInit()
        {
            AddLoop(CheckInit, 0.1f);
        }

        public abstract void RequestGameInfo();

        public virtual bool CheckGameReady() => true;

        private void CheckInit()
        {
            if (!InfoRequested && GameClient.Instance.Connected)
            {
                InfoRequested = true;
                RequestGameInfo();
            }
            if (InfoApplied && CheckGameReady())
                Parent.Change("Ready");
        }
    }

    public abstract class AStatePlayerBase : AState
    {
        protected AStatePlayerBase(int playerIndex)
        {
            PlayerIndex = playerIndex;
            Bind<ECustomInputCode, bool>("OnDeviceEvent", CheckLastInput);
        }

        public int PlayerIndex { get; }

        public int[] BetArray => Model.Get<int[]>("BetArray");

        // Per seat; wraps around the bet list once there is one.
        public int BetIndex
        {
            get => Model.GetInt(Field("BetIndex"));
            set => Model.Set(Field("BetIndex"), BetArray == null ? value : (value % BetArray.Length + BetArray.Length) % BetArray.Length);
        }

        public int Bet => BetArray[BetIndex];

        public long BalanceReal => Model.GetLong(Field("Balance"));

        public DateTime LastInputTime => Model.Get(Field("LastInputTime"), DateTime.MinValue);

        public APlayerDevice PlayerDevice =>
            Settings.GlobalModel.Get("PlayersDevices", new List<APlayerDevice>()).FirstOrDefault(d => d.PlayerIndex == PlayerIndex);

        public string Field(string name) => CommonUtils.Field(PlayerIndex, name);

        public string Event(string name) => Field(name);

        protected virtual void CheckLastInput(ECustomInputCode key, bool value) => Model.Set(Field("LastInputTime"), DateTime.Now);

        // Too little balance: the error is set and the visit-the-cashier ball is dropped on the seat.
        public bool CheckAvailableBalance(long bet)
        {
            if (BalanceReal >= bet)
                return true;
            Model.Set(Field("Error"), org.ElvoMex.Core.Translation.Text.Get("app.error.balance"));
            Model.EventManager.Invoke("OnBallDrop", PlayerDevice);
            return false;
        }
    }
}

namespace SolreTec.SingleGameCommon.Players
{
    public abstract class PlayerMain : MonoBehaviourTool
    {
        public int Index;

        protected PlayerMain()
        {
            AddStart(StartThis);
        }

        protected abstract FSM CreatePlayerFsm(int playerIndex);

        public virtual void SetBorderSettings(int all, int current)
        {
        }

        protected virtual void SetIndexToComponents()
        {
        }

        private void StartThis()
        {
            SetIndexToComponents();
            var fsm = CreatePlayerFsm(Index);
            fsm.Name = $"P{Index}";
            Settings.Fsm.Players[Index] = fsm;
            fsm.Start("Init");
            var devices = Settings.GlobalModel.Get("PlayersDevices", new List<APlayerDevice>());
            Model.Set("PlayersCount", devices.Count);
            SetBorderSettings(devices.Count, Index);
            var device = devices.FirstOrDefault(d => d.PlayerIndex == Index);
            if (device != null)
                device.OnButton += (code, value) => fsm.Invoke("OnDeviceEvent", code, value);
        }
    }
}
