/*
 * The states a seat can be in, from Empty through Play to Win or Lose.
 */
namespace RocketFootball.Data
{
	public enum EFootballPlayerStateType
	{
		Empty,
		Ready,
		WaitPlay,
		Play,
		Win,
		Lose
	}
}
