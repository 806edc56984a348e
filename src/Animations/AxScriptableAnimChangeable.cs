/*
 * Plays for a length read from its config's TimeAnim on each use. The default is one second, and
 * changing TimeAnim changes the duration.
 */
using org.ElvoMex.Tools.Anims.AnimCore;

namespace RocketFootball.Animations
{
    public class AxScriptableAnimChangeable : AxAnim
    {
        public class Config
        {
            public float TimeAnim = 1f;
        }

        public Config CFG { get; } = new Config();

        protected override float Duration => CFG.TimeAnim;
    }
}
