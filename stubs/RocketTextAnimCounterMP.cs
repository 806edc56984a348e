// Stand-in for the maker's Rocket game counter (RocketGame.UI.Players.RocketTextAnimCounterMP): counts its
// text from the shown value to a new one.
using org.ElvoMex.Core;
using org.ElvoMex.Core.Path;
using SolreTec;
using TMPro;

namespace RocketGame.UI.Players
{
    public class RocketTextAnimCounterMP : MonoBehaviourTool
    {
        public TMP_Text text;

        private float _shown;

        public void SetTextAnim(float time, long value, string currency = null)
        {
            EasingPath.EasingLinear(CreateNewPath(), time, _shown, value, v =>
            {
                _shown = v;
                text.text = GameUtils.GetFormattedValueString((long)v, currency);
            });
        }
    }
}
