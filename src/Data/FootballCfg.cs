/*
 * Shared constants for the drop animations, mostly durations in seconds that serve as path wait
 * and easing times. The two counter-time helpers return 0.5 for any input.
 */
namespace RocketFootball.Data
{
	public static class FootballCfg
	{
		public const float TimeManFly = 0.65f;
		public const float TimeManFlyMax = 0.95f;
		public const float TimeManStay = 1.5f;
		public const float TimeBallFly = 0.95f;
		public const float TimeBallStay = 2f;
		public const float TimeBallStayAfter = 0.2f;
		public const float CameraFOVChangeAspect = 1.3f;

		public static float GetTimeCounterFromRate(float rate)
		{
			return 0.5f;
		}

		public static float GetTimeCounterFromValue(float value)
		{
			return 0.5f;
		}
	}
}
