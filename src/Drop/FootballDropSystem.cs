/*
 * Spawns drop visuals when the model raises drop events. A player drop flies at once to that
 * player's anchor. Bot drops are queued and spawn one at a time, _delaySpawn apart, unless the
 * current state is outside Play. Ball drops are instantiated outside the pools. Each spawn point
 * is the 3D drop point projected through the screen into the overlay camera's space, and each drop
 * is scaled down as the player count grows.
 */
using org.ElvoMex.Core;
using org.ElvoMex.Core.Path;
using org.ElvoMex.Core.Utils;
using RocketFootball.ObjectPool;
using RocketFootball.UI.State;
using ZalmeNo.Internal.Proto.CubeGames;
using SolreTec.Common.Device;
using System.Collections.Generic;
using UnityEngine;

namespace RocketFootball.Drop
{
	public class FootballDropSystem : AFootballStateBehaviour
	{
		[SerializeField]
		private Camera _3dCamera;

		[SerializeField]
		private Camera _overlayCamera;

		[SerializeField]
		private float _delaySpawn = 0.05f;

		[SerializeField]
		private FootballDrop _botSkin;

		[SerializeField]
		private FootballDropPlayer _playerSkin;

		[SerializeField]
		private FootballDropBallPlayer _playerBallDrop;

		[SerializeField]
		private Transform _manPlayerContainer;

		[SerializeField]
		private Transform _manContainer;

		[SerializeField]
		private Transform _manDropPoint;

		[SerializeField]
		private Transform _anchorOtherDrops;

		[SerializeField]
		private float _scaleMinimum = 0.8f;

		private bool _delay = false;

		private Queue<DropData> _queue = new Queue<DropData>();

		private GameObjectPool<FootballDrop> _botDropPool;
		private GameObjectPool<FootballDropPlayer> _playerDropPool;

		public FootballDropSystem()
		{
			AddAwake(AwakeThis);

		}

		private void AwakeThis()
		{
			// Bot and player drops come from pools parented to their containers; each finished
			// drop's onEndMove returns it to its pool.
			_botDropPool = new GameObjectPool<FootballDrop>(_botSkin, _manContainer);
			_botDropPool.PreloadAsync(4, 4);
			_playerDropPool = new GameObjectPool<FootballDropPlayer>(_playerSkin, _manPlayerContainer);
			_playerDropPool.PreloadAsync(4, 4);
		}
		protected override void BindOnStart()
		{
			base.BindOnStart();

			AutoBind<ulong, string, string, APlayerDevice>("OnManDropPlayer", OnManDropPlayer);
			AutoBind<ulong, string, string>("OnManDropEvent", OnManDropEvent);
			AutoBind<APlayerDevice>("OnBallDrop", OnBallDrop);
		}

		private void OnManDropPlayer(ulong value, string takeName, string cur, APlayerDevice device)
		{
			// Anchors are looked up per player, e.g. index 3 reads "P3Anchor"; without one,
			// nothing is spawned.
			var anchor = Settings.Model.Get<Transform>($"P{device.PlayerIndex}Anchor", null);

			if (!anchor) {
				return;
			}
			// The screen point keeps the depth from the 3D camera in z, which the overlay camera
			// turns back into a world point.
			var originPos = _3dCamera.WorldToScreenPoint(_manDropPoint.position);
			var position = _overlayCamera.ScreenToWorldPoint(originPos);

			FootballDropPlayer newManPlayer = _playerDropPool.Rent();
			var manTransform = newManPlayer.transform;
			manTransform.position = position;
			manTransform.rotation = Quaternion.identity;
			manTransform.localScale = GetScaleFactor();

			newManPlayer.SetValue((long)value, cur);
			newManPlayer.SetSkin(device);
			newManPlayer.SetMove(anchor, () => {
				_playerDropPool.Return(newManPlayer);
			});
			newManPlayer.OnStart();
		}

		private void OnManDropEvent(ulong value, string cur, string takeName)
		{
			_queue.Enqueue(new DropData() {
				Value = (long)value,
				Cur = cur
			});
			ApplySpawn();
		}

		private void ApplySpawn()
		{
			// _delay stays true until the wait after the previous spawn ends, so at most one bot
			// drop spawns per _delaySpawn.
			if (_delay || _queue.Count <= 0) {
				return;
			}

			// Outside Play the drop stays queued, and the next OnManDropEvent call retries. A null
			// state allows spawning.
			if (StateCurrent != null && StateCurrent.GameState != PEventGameState.Play) {
				return;
			}

			_delay = true;
			var drop = _queue.Dequeue();

			var originPos = _3dCamera.WorldToScreenPoint(_manDropPoint.position);
			var position = _overlayCamera.ScreenToWorldPoint(originPos);

			FootballDrop newMan = _botDropPool.Rent();
			var manTransform = newMan.transform;
			manTransform.position = position;
			manTransform.rotation = Quaternion.identity;
			manTransform.localScale = GetScaleFactor();

			newMan.SetValue(drop.Value, drop.Cur);
			newMan.SetMove(_anchorOtherDrops, () => {
				_botDropPool.Return(newMan);
			});
			newMan.OnStart();
			Log.Debug($"<color=red>Drop value:</color> {drop.Value} {drop.Cur}");
			// After the gap, this clears the gate and calls ApplySpawn again, draining the queue
			// one item per gap.
			Path = CPath.Create()
				.Wait(_delaySpawn)
				.Action(() => {
					_delay = false;
					ApplySpawn();
				});
		}

		private void OnBallDrop(APlayerDevice device)
		{
			var anchor = Settings.Model.Get<Transform>($"P{device.PlayerIndex}Anchor", null);
			if (!anchor) {
				return;
			}
			var originPos = _3dCamera.WorldToScreenPoint(_manDropPoint.position);
			var position = _overlayCamera.ScreenToWorldPoint(originPos);

			// The ball sits at z -10, set in world space before parenting and again locally after.
			position = position.SetZ(-10);
			var ball = Instantiate(_playerBallDrop, position, Quaternion.identity, _manPlayerContainer);
			ball.transform.localPosition = ball.transform.localPosition.SetZ(-10);
			ball.transform.localScale = GetScaleFactor();
			ball.SetPlayerIndex(device.PlayerIndex);
			ball.SetMove(anchor);
			ball.OnStart();
		}

		protected override void SetBetStatus()
		{
			Path = CPath.Create();
			// Entering the bet state discards every queued bot drop and resets Path.
			_queue = new Queue<DropData>();
		}

		protected override void SetPlayStatus()
		{
		}

		protected override void SetLoseStatus()
		{
		}
		private Vector3 GetScaleFactor()
		{
			// Player counts 5..8 map onto scale 1.._scaleMinimum and are clamped. Five or fewer
			// gives 1, six gives about 0.93 with the default 0.8, and eight or more gives 0.8. A
			// missing count is treated as 5.
			return Vector3.one * Mathf.Lerp(_scaleMinimum, 1, Mathf.InverseLerp(8, 5, Model.GetInt("PlayersCount", 5)));
		}


		/// <summary>
		/// One queued bot drop: its value and currency string.
		/// </summary>
		private class DropData
        {
			public long Value;
			public string Cur;
		}
	}
}
