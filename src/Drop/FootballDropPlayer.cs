/*
 * Handles a player drop. It shows an icon picked for the player's device and an animated win
 * counter, then flies to the player's anchor on the base Bezier path. On landing it plays coins,
 * holds, shrinks away and calls onEndMove, which FootballDropSystem uses to return it to its pool.
 */
using SolreTec;
using org.ElvoMex.Core;
using org.ElvoMex.Core.Path;
using SolreTec.Common.Device;
using SolreTec.Common.GameComponents.Colors;
using UnityEngine;
using UnityEngine.UI;
using org.ElvoMex.Tools.Anims.AnimCore;
using RocketGame.UI.Players;

namespace RocketFootball.Drop
{
	public class FootballDropPlayer : AFootballDrop
	{
		[SerializeField]
		protected RocketTextAnimCounterMP tWin;
		[SerializeField]
		protected Image playerIcon;
		[SerializeField]
		protected PlayerColorSpriteCollection colors;
		[SerializeField]
		protected Transform scaledObj;
		[SerializeField]
		protected Transform bezierR;
		[SerializeField]
		protected Transform bezierL;

		[SerializeField]
		protected int footballSkinIndex = 1;
		[SerializeField]
		protected AxAnim animWinIdle;
		[SerializeField]
		protected ParticleSystem _coinsEffect;

		public override float MoveTime { get { return RocketFootball.Data.FootballCfg.TimeManFly; } }

		public void OnStart()
		{
			Model.EventManager.Invoke("OnSoundManagerPlay", "cup_gold");
		}

		public void SetSkin(APlayerDevice device)
		{
			playerIcon.sprite = colors.GetSprite(device);
		}

		public override void SetMove(Transform anchor, System.Action onEndMove)
		{
			// Picks bezierL when the anchor lies right of the drop, otherwise bezierR.
			PlayMoveAnim(anchor, anchor.position.x > transform.position.x ? bezierL : bezierR, onEndMove);
		}

		public override void SetValue(long num, string currency = null)
		{
			tWin.SetTextAnim(0, num, currency);
			// A separate timed step: 2.15 s later the counter is animated again, using the time
			// from FootballCfg.GetTimeCounterFromValue.
			CreateNewPath()
				.Wait(2.15f)
				.Action(() => {
					tWin.SetTextAnim(RocketFootball.Data.FootballCfg.GetTimeCounterFromValue(num), 0);
				});
		}

		protected override void PlayMoveAnim(Transform anchor, Transform bezier, System.Action onEndMove)
		{
			base.PlayMoveAnim(anchor, bezier, onEndMove);
			EasingPath.EasingLinear(EasingPath.EasingLinear(Path
					.Action(() => {
						animWinIdle.Play();
						Model.EventManager.Invoke("OnSoundManagerPlay", "cup_gold_coins");
						_coinsEffect.Play();
					}),
					1.9403999f, 0, 1, (f) => {
						transform.position = anchor.position;
					}), 0.8f, 1, 0, (f) => {
						scaledObj.localScale = new Vector3(f, f, f);
						// f runs from 1 to 0 over 0.8 s. The drop shrinks to nothing while sinking
						// one unit below the anchor, e.g. half size and 0.5 below at f=0.5.
						transform.position = anchor.position - Vector3.up * Mathf.Lerp(1, 0, f);
					}
				).Wait(0.5f)
				.Action(() => {
					onEndMove?.Invoke();
				});
		}
	}
}
