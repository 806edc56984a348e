// Stand-in for the maker's game library (SolreTec): field names, value formatting, config, bet statuses,
// indexing and player colours.
using org.ElvoMex.Core.FiniteStateMachine;
using SolreTec.Common.Device;
using UnityEngine;

namespace SolreTec
{
    public static class CommonUtils
    {
        public static string Field(int index, string name) => $"P{index}{name}";

        // No service menu here: no state is added and no reload is ever pending.
        public static void AddServiceStates(FSM fsm)
        {
        }

        public static string GetReloadStateName() => null;
    }

    public static class GameUtils
    {
        public static string GetFormattedValueString(long value, string currency = null) =>
            string.IsNullOrEmpty(currency) ? value.ToString() : $"{value} {currency}";
    }

    public static class Cfg
    {
        public static bool TestMode;
    }
}

namespace SolreTec.Common.GameComponents.Stats
{
    public enum BetStatus
    {
        Win,
        Lose
    }
}

namespace SolreTec.Common.Tools.Indexing
{
    public interface IIndexed
    {
        int Index { get; set; }
    }
}

namespace SolreTec.Common.GameComponents.Colors
{
    public class PlayerColorSpriteCollection
    {
        public Sprite[] sprites;

        public Sprite GetSprite(APlayerDevice device) => sprites[(device.PlayerIndex - 1) % sprites.Length];
    }
}
