using org.ElvoMex.Core;
using SolreTec;
using SolreTec.Common.Tools.Indexing;
using UnityEngine;

namespace RocketFootball.UI.Player
{
    public class FootballPlayer : MonoBehaviourTool, IIndexed
    {
        [SerializeField]
        private Transform _anchor;

        [SerializeField]
        private Transform _ballAnchor;

        [SerializeField]
        private GameObject _borderLeft;

        [SerializeField]
        private GameObject _borderRight;

        public int Index { get; set; }

        /// <summary>
        /// Outer borders on the first and last seats; the seat's drop anchors go to the model
        /// </summary>
        public void SetBorderSettings(int all, int current)
        {
            _borderLeft.SetActive(current == 1);
            _borderRight.SetActive(current == all);
            Model.Set(CommonUtils.Field(Index, "Anchor"), _anchor);
            Model.Set(CommonUtils.Field(Index, "BallAnchor"), _ballAnchor);
        }
    }
}
