/*
 * Stores each new "State" from the model. When the game state differs from the previous one, it
 * calls the subclass's handler for that state.
 */
using org.ElvoMex.Core;

namespace RocketFootball.UI.State
{
    public abstract class AFootballStateBehaviour : Binder
    {
        public PFootballState StateCurrent { get; private set; }

        protected override void BindOnStart()
        {
            base.BindOnStart();
            AutoBind<PFootballState>("State", OnStateChanged);
        }

        private void OnStateChanged(PFootballState state)
        {
            var previous = StateCurrent;
            StateCurrent = state;
            // The first state received always dispatches. Later states dispatch only when
            // GameState changes, though StateCurrent is updated every time.
            if (previous != null && previous.GameState == state.GameState)
                return;
            switch (state.GameState)
            {
                case PEventGameState.Bet:
                    SetBetStatus();
                    break;
                case PEventGameState.Play:
                    SetPlayStatus();
                    break;
                // The Win game state calls SetLoseStatus. Any game state other than these three
                // calls no handler.
                case PEventGameState.Win:
                    SetLoseStatus();
                    break;
            }
        }

        protected abstract void SetBetStatus();

        protected abstract void SetPlayStatus();

        protected abstract void SetLoseStatus();
    }
}
