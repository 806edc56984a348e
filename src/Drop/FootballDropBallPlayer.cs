/*
 * Works like the 2D ball drop but stays in one depth plane. The ball grows from 0.4 to full size
 * in flight, lands and raises per-player model flags. It then settles onto the player's ball
 * anchor at 0.55 scale, or shrinks and is destroyed. A game event whose balance matches this
 * player's place cuts the sequence short by shrinking and destroying the ball.
 */
using org.ElvoMex.Core;
using org.ElvoMex.Core.Path;
using org.ElvoMex.Core.Utils;
using org.ElvoMex.Tools.Anims.AnimCore;
using RocketFootball.Data;
using ZalmeNo.Internal.Proto.CubeGames;
using UnityEngine;

namespace RocketFootball.Drop
{
	public class FootballDropBallPlayer : Binder
	{
		[SerializeField]
		protected Transform _scaledObj;
		[SerializeField]
		protected Transform _bezierR;
		[SerializeField]
		protected Transform _bezierL;
		[SerializeField]
		protected AxAnim _animWinIdle;
		[SerializeField]
		protected AxAnim _animSmallIdle;

		public AxAnim rotateAnim;


		private int _playerIndex;

		private const float SCALE_BALL_TIME = 0.6f;
		private const float HIDE_BALL_TIME = 0.8f;

		private const float BALL_START_SCALE = 0.4f;
		private const float BALL_FINAL_SCALE = 0.55f;

		private const float SCALE_BALL_TIME_ON_END = 0.3f;


		public float MoveTime { get { return FootballCfg.TimeBallFly; } }

		protected override void BindOnStart()
		{
			base.BindOnStart();
			AutoBind<PGameEvent>("OnGameEvent", OnGameEvent);
		}

		public void OnStart()
		{
			Model.EventManager.Invoke("OnSoundManagerPlay", "visit_cashier_ball_appears");
		}
		
		protected virtual void BezierMove(float f, Vector3 bezierPoint, Vector3 targetPos, Vector3 currentPos)
		{
			float t = 1 - f;
			transform.position = Mathf.Pow(t, 2) * currentPos +
								 2 * t * f * bezierPoint +
								 Mathf.Pow(f, 2) * targetPos;
		}


		public void SetPlayerIndex(int playerIndex)
		{
			_playerIndex = playerIndex;
		}
		public void SetMove(Transform anchor)
		{
			PlayMoveAnim(anchor, anchor.position.x > transform.position.x ? _bezierL : _bezierR);
		}

		protected void PlayMoveAnim(Transform anchor, Transform bezier)
		{
			var currentPos = transform.position;
			// The anchor and control point take the ball's own z, so the Bezier moves it only in x
			// and y.
			var anchorPos = anchor.position.SetZ(currentPos.z);
			var bezierPoint = bezier.position.SetZ(currentPos.z);

			if (Mathf.Abs((anchor.position - transform.position).x) < 100) {
				bezierPoint.x = anchor.position.x;
			}
			BezierMove(0, bezierPoint, anchorPos, currentPos);
			// The start scale is set before the path runs, so the first frame already shows the
			// small ball.
			_scaledObj.localScale = new Vector3(BALL_START_SCALE, BALL_START_SCALE, BALL_START_SCALE);

			var ballAnchor = Settings.Model.Get<Transform>($"P{_playerIndex}BallAnchor", null);
			var wasRingShowed = false;

			Path = EasingPath.EasingLinear(CPath.Create()
				.Action(() => {
					transform.position = currentPos;
					rotateAnim.Play();
				})
				, MoveTime, 0, 1, (f) => {
					BezierMove(f, bezierPoint, anchorPos, currentPos);

					// Scale grows with progress: f=0.5 gives 0.7 and f=1 gives full size.
					var scale = Mathf.Lerp(BALL_START_SCALE, 1, f);
					_scaledObj.localScale = new Vector3(scale, scale, scale);

					// The easing callback runs on every step; this flag keeps the ring flag from
					// being set more than once.
					if (!wasRingShowed && f >= 0.9f) {
						wasRingShowed = true;
						if (_playerIndex > 0) {
							Model.Set($"P{_playerIndex}NewBallRingShow", true);
						}
					}
				}
			).Action(() => {
				_animWinIdle.Play();
				Model.EventManager.Invoke("OnSoundManagerPlay", "visit_cashier_ball_lands");
				if (_playerIndex > 0) {
					Model.Set($"P{_playerIndex}NewBallShow", true);
				}
			})
			.Wait(FootballCfg.TimeBallStay)
			.Action(() => {
				if (_playerIndex > 0) {
					Model.Set($"P{_playerIndex}NewBallRingShow", false);
				}
			})
			.Wait(FootballCfg.TimeBallStayAfter);
			if (ballAnchor) {
				// The ball-anchor position is flattened to the ball's z, matching the flight
				// plane.
				var ballAnchorPos = ballAnchor.position.SetZ(currentPos.z);
				EasingPath.EasingLinear(Path.Action(() => {
					_animWinIdle.Stop();
					if (_playerIndex > 0) {
						Model.Set($"P{_playerIndex}NewBallShow", false);
					}
					transform.SetParent(ballAnchor, true);
				}), SCALE_BALL_TIME, 1, 0, (f) => {
					// f runs from 1 to 0 over 0.6 s. Scale goes from 1 to 0.55 and the position
					// moves from the landing point to the ball anchor.
					var scale = Mathf.Lerp(BALL_FINAL_SCALE, 1, f);
					_scaledObj.localScale = new Vector3(scale, scale, scale);
					transform.position = Vector3.Lerp(ballAnchorPos, anchorPos, f);
				}).Action(() => {
					_animSmallIdle.Play();
				}
				);
			}
			else {
				EasingPath.EasingLinear(Path
				, HIDE_BALL_TIME, 1, 0, (f) => {
					// With no ball anchor, the ball shrinks in place over 0.8 s, then waits 0.3 s
					// before it is destroyed.
					_scaledObj.localScale = new Vector3(f, f, f);
				})
				.Wait(SCALE_BALL_TIME_ON_END)
				.Action(DestroyThis);
			}
		}

		protected void OnGameEvent(PGameEvent ev)
		{
			// Balance must be present and its Place must equal this ball's index; e.g. Place 3
			// hides only the ball set up with SetPlayerIndex(3).
			if (ev.Balance != null && ev.Balance.Place == _playerIndex) {
				HideBall();
			}
		}

		private void DestroyThis()
		{
			if (_playerIndex > 0) {
				Model.Set($"P{_playerIndex}NewBallShow", false);
			}
			Destroy(gameObject);
		}

		private void HideBall()
		{
			float scale = _scaledObj.localScale.x;

			// Starts from the current x scale, so the shrink continues from wherever the flight or
			// settle left it. It reaches 0 after 0.3 s with a quad ease-in.
			Path = EasingPath.EasingQuadEaseIn(CPath.Create()
				, SCALE_BALL_TIME_ON_END, scale, 0, (progress) => {
					_scaledObj.localScale = new Vector3(progress, progress, progress);
				})
				.Action(DestroyThis);
		}
	}
}
