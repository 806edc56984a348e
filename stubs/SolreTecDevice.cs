// Stand-in for the maker's seat devices (SolreTec.Common.Device), with a device whose buttons are pressed
// by the example's typed commands.
using System;
using System.Collections.Generic;

namespace SolreTec.Common.Device
{
    public enum ECustomInputCode
    {
        FirstButton,
        SecondButton,
        DoubleButton,
        ScrollMoveUp,
        ScrollMoveDown
    }

    public abstract class APlayerDevice
    {
        private readonly Dictionary<ECustomInputCode, bool> _buttons = new Dictionary<ECustomInputCode, bool>();

        public int PlayerIndex;

        public event Action<ECustomInputCode, bool> OnButton;

        // Sets a button's value without sending it.
        public void HardSetBtnValue(ECustomInputCode code, bool value) => _buttons[code] = value;

        protected void SetBtnValue(ECustomInputCode code, bool value)
        {
            _buttons[code] = value;
            OnButton?.Invoke(code, value);
        }
    }

    public class StubPlayerDevice : APlayerDevice
    {
        public StubPlayerDevice(int playerIndex) => PlayerIndex = playerIndex;

        public void Press(ECustomInputCode code)
        {
            SetBtnValue(code, true);
            SetBtnValue(code, false);
        }
    }
}
