/*
 * Tests the round's visual effects: the camera's field of view, the PositionEffect and ScaleEffect
 * transforms, and KfOpen and KfClose. Some tests drive them through real rounds, others by
 * invoking the trick events directly with Settings.Invoke.
 */
using org.ElvoMex.Core;
using UnityEngine;
using Xunit;
using ZalmeNo.Internal.Proto.QuadaNia;

namespace RocketFootball.Tests
{
    public class EffectTests
    {
        /// <summary>
        /// At a round value of 170 the scale is between 1.1 and 1.2. In trick time the view narrows
        /// to about 47.5 degrees, the position drops 0.5 and the scale reaches 1.3. About 0.7
        /// seconds after Win they return to about 58.7 degrees, zero and 1.
        /// </summary>
        [Fact]
        public void TrickTimeZoomsTheCameraAndMovesAndScalesUntilTheRoundStops()
        {
            var game = new Game();
            game.Ready();
            game.Until(() => Game.State.Value >= 170);
            Assert.InRange(game.ScaleEffect.localScale.x, 1.1f, 1.2f);
            game.Until(() => Game.State.TrickTime > 0f);
            game.Frames(0.1f);
            Assert.InRange(game.MainCamera.fieldOfView, 47.3f, 47.6f);
            Assert.Equal(new Vector3(0f, -0.5f, 0f), game.PositionEffect.localPosition);
            Assert.Equal(1.3f, game.ScaleEffect.localScale.x, 3);
            game.Until(PEventGameState.Win);
            game.Frames(0.7f);
            Assert.InRange(game.MainCamera.fieldOfView, 58.6f, 58.8f);
            Assert.Equal(new Vector3(0f, 0f, 0f), game.PositionEffect.localPosition);
            Assert.Equal(1f, game.ScaleEffect.localScale.x, 3);
        }

        /// <summary>
        /// The events are invoked without frames, so the scale changes at once. Progress 0.4 leaves
        /// it at 1, and 0.75 gives 1.15, halfway to trick time's 1.3. Progress during trick time
        /// changes nothing, and after the stop the scale eases back to 1 over about 0.6 seconds.
        /// </summary>
        [Fact]
        public void TrickProgressShowsPastTheThresholdAndTrickTimeTurnsOnAndOff()
        {
            var game = new Game();
            game.Ready();
            Settings.Invoke("OnFootballTrickProgressChanged", 0.4f);
            Assert.Equal(1f, game.ScaleEffect.localScale.x, 3);
            Settings.Invoke("OnFootballTrickProgressChanged", 0.75f);
            Assert.Equal(1.15f, game.ScaleEffect.localScale.x, 3);
            Settings.Invoke("OnStartTrickTime");
            Assert.Equal(1.3f, game.ScaleEffect.localScale.x, 3);
            Settings.Invoke("OnFootballTrickProgressChanged", 0.75f);
            Assert.Equal(1.3f, game.ScaleEffect.localScale.x, 3);
            Settings.Invoke("OnStopTrickTime");
            game.Frames(0.3f);
            Assert.InRange(game.ScaleEffect.localScale.x, 1.01f, 1.29f);
            game.Frames(0.3f);
            Assert.Equal(1f, game.ScaleEffect.localScale.x, 3);
        }

        /// <summary>
        /// At the camera's starting aspect the view is about 58.7 degrees; at aspect 1.25 it is
        /// exactly 60.
        /// </summary>
        [Fact]
        public void FieldOfViewIsHorizontalOnWideScreensAndVerticalOnNarrowOnes()
        {
            var game = new Game();
            game.Frames(0.1f);
            Assert.InRange(game.MainCamera.fieldOfView, 58.6f, 58.8f);
            game.MainCamera.aspect = 1.25f;
            game.Frames(0.1f);
            Assert.Equal(60f, game.MainCamera.fieldOfView);
        }

        /// <summary>
        /// KfOpen plays during trick time and KfClose plays after Win. At the next Bet, KfClose
        /// stops and its elapsed time is back at 0.
        /// </summary>
        [Fact]
        public void KfEffectsOpenOnTrickTimeCloseAfterAndResetAtBet()
        {
            var game = new Game();
            game.Ready();
            game.Until(() => Game.State.TrickTime > 0f);
            game.Frames(0.05f);
            Assert.True(game.KfOpen.IsPlaying);
            Assert.False(game.KfClose.IsPlaying);
            game.Until(PEventGameState.Win);
            game.Frames(0.05f);
            Assert.False(game.KfOpen.IsPlaying);
            Assert.True(game.KfClose.IsPlaying);
            game.Until(PEventGameState.Bet);
            game.Frames(0.05f);
            Assert.False(game.KfClose.IsPlaying);
            Assert.Equal(0f, game.KfClose.Elapsed);
        }
    }
}
