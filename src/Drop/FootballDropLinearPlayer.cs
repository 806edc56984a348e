/*
 * A player drop that flies in a straight line, with its pace set by a curve and its flight time
 * scaled by distance. It then holds, shrinks and reports the end. It fully replaces
 * FootballDropPlayer's Bezier flight and landing sequence.
 */
using org.ElvoMex.Core;
using org.ElvoMex.Core.Path;
using RocketFootball.Animations;
using UnityEngine;

namespace RocketFootball.Drop
{
	public class FootballDropLinearPlayer : FootballDropPlayer
	{
		[SerializeField]
		private AxScriptableAnimChangeable _scaleOnStartAnim;
		[SerializeField]
		private AnimationCurve _flyPosCurve;

		private const float MOVE_TIME_DIFF = 4f;
		private const float SCALE_ANIM_TIME_MULT = 1.05f;

		protected override void PlayMoveAnim(Transform anchor, Transform bezier, System.Action onEndMove)
		{
			var currentPos = transform.position + Vector3.up * offsetY;
			var anchorPos = anchor.position;

			// Time scales with distance relative to 4 units. With MoveTime 0.65, 2 units gives
			// 0.325 s and 8 units gives 1.3 s, which is then capped to 0.95.
			var time = MoveTime * ((anchorPos - currentPos).magnitude / MOVE_TIME_DIFF);
			var timeApply = Mathf.Min(time, RocketFootball.Data.FootballCfg.TimeManFlyMax);
			// The scale animation lasts 5% longer than the flight, e.g. a 0.95 s flight gives
			// 0.9975 s.
			_scaleOnStartAnim.CFG.TimeAnim = timeApply * SCALE_ANIM_TIME_MULT;
			_scaleOnStartAnim.Play();

			Path = EasingPath.EasingLinear(EasingPath.EasingLinear(EasingPath.EasingLinear(CPath.Create()
				.Action(() => {
					transform.position = currentPos;
					rotateAnim.Play();
				})
				, timeApply, 0, 1, (f) => {
					var flyPos = _flyPosCurve.Evaluate(f);
					transform.position = Vector3.Lerp(currentPos, anchorPos, flyPos);
				}).Action(() => {
					animWinIdle.Play();
					Model.EventManager.Invoke("OnSoundManagerPlay", "cup_gold_coins");
					_coinsEffect.Play();
				}
				), 2.07f, 0, 1, (f) => {
					transform.position = anchor.position;
				}), 0.8f, 1, 0, (f) => {
					scaledObj.localScale = new Vector3(f, f, f);
				})
				.Wait(2f)
				.Action(() => {
					onEndMove?.Invoke();
				}
			);
		}
	}
}
