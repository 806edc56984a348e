/*
 * Flies a drop object from its spawn point to an anchor along a quadratic Bezier curve. Subclasses
 * supply the value display, the move entry point and the flight time, and they append steps to the
 * Path built here.
 */
using org.ElvoMex.Core;
using org.ElvoMex.Core.Path;
using org.ElvoMex.Tools.Anims.AnimCore;
using UnityEngine;

namespace RocketFootball.Drop
{
	public abstract class AFootballDrop : MonoBehaviourTool
	{
		public AxAnim rotateAnim;
		public float offsetY = -1;

		public abstract void SetValue(long num, string currency = null);
		public abstract void SetMove(Transform anchor, System.Action onEndMove);

		public abstract float MoveTime { get; }

		protected virtual void PlayMoveAnim(Transform anchor, Transform bezier, System.Action onEndMove)
		{
			var currentPos = transform.position + Vector3.up * offsetY;
			var anchorPos = anchor.position;
			var bezierPoint = bezier.position;
			// When the anchor is under 100 units away horizontally, the control point moves onto
			// the anchor's x.
			if (Mathf.Abs((anchor.position - transform.position).x) < 100) {
				bezierPoint.x = anchor.position.x;
			}
			BezierMove(0, bezierPoint, anchorPos, currentPos);

			Path = EasingPath.EasingLinear(CPath.Create()
				.Action(() => {
					transform.position = currentPos;
					rotateAnim.Play();
				})
				, MoveTime, 0, 1, (f) => {
					BezierMove(f, bezierPoint, anchorPos, currentPos);
				}
			);
		}

		protected virtual void BezierMove(float f, Vector3 bezierPoint, Vector3 targetPos, Vector3 currentPos)
		{
			// f=0 gives currentPos, f=1 gives targetPos, and f=0.5 gives 0.25 current + 0.5
			// control + 0.25 target.
			float t = 1 - f;
			transform.position = Mathf.Pow(t, 2) * currentPos +
			                     2 * t * f * bezierPoint +
			                     Mathf.Pow(f, 2) * targetPos;
		}
	}
}
