/*
 * Builds the game's objects in code before any frame runs. The order is: devices and the global
 * model, the game main, the seats, the inactive prefab templates, the drop system, the camera and
 * trick effects, and last the server connection. Serialised fields are filled by reflection
 * through Set, which also reaches private fields declared on base classes. Frame advances the
 * server and then runs one engine frame with the same delta. Press turns a 1-based seat number
 * into a press on that seat's device, and sound events raised through the model are collected as
 * text in Sounds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using org.ElvoMex.Core;
using org.ElvoMex.Tools.Anims.AnimCore;
using RocketFootball.Animations;
using RocketFootball.Data;
using RocketFootball.Drop;
using RocketFootball.Effects;
using RocketFootball.FsmMain;
using RocketFootball.FsmPlayer;
using RocketFootball.UI.Player;
using RocketGame.UI.Players;
using SolreTec.Common.Device;
using SolreTec.Common.GameComponents.Colors;
using SolreTec.Common.Internal.Client;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using ZalmeNo.Internal.Server;

namespace RocketFootball.Example
{
    /// <summary>
    /// Does Unity's part: builds the game's scene in code, with its serialised fields set as the scene
    /// file would, connects to the server stand-in and runs frames.
    /// </summary>
    public class Scene
    {
        public readonly FootballGameServer Server;
        public readonly List<StubPlayerDevice> Devices;
        /// <summary>
        /// Holds entries such as "play x", "loop x" or "stop x" in the order the events fire.
        /// Program prints them by index.
        /// </summary>
        public readonly List<string> Sounds = new List<string>();
        public readonly Camera MainCamera;
        public readonly Transform ManContainer;
        public readonly Transform ManPlayerContainer;
        public readonly List<FootballPlayer> Players = new List<FootballPlayer>();
        public readonly Transform PositionEffect;
        public readonly Transform ScaleEffect;
        public readonly AxAnim KfOpen;
        public readonly AxAnim KfClose;

        public Scene(int seats = 2, long balance = 1000, int? seed = null, bool linearPlayerSkin = false)
        {
            // Destroys every root object left by an earlier Scene, so the new scene starts empty.
            // This must happen before anything new is created.
            Engine.Reset();
            Server = new FootballGameServer(seats, balance, seed);
            Devices = Enumerable.Range(1, seats).Select(i => new StubPlayerDevice(i)).ToList();
            // The model and the device list are set before any component is added. AddComponent
            // runs the new component's Awake at once, and these values need to be in place by
            // then.
            Settings.GlobalModel = new GameModel();
            Settings.GlobalModel.Set("PlayersDevices", Devices.Cast<APlayerDevice>().ToList());

            new GameObject("GameMain").AddComponent<RocketFootballGameMain>();
            // The event kind comes from the name. For example, "OnSoundManagerPlay" minus its
            // 14-character prefix is "Play", lowered to "play".
            foreach (var name in new[] { "OnSoundManagerPlay", "OnSoundManagerLoop", "OnSoundManagerStop" })
            {
                var kind = name.Substring("OnSoundManager".Length).ToLower();
                Settings.Model.EventManager.Add(name, (Action<string>)(sound => Sounds.Add($"{kind} {sound}")));
            }

            for (var i = 1; i <= seats; i++)
            {
                var seat = new GameObject($"Seat{i}");
                // Seats are spread 5 units apart and centred on x = 0. With 2 seats, seat 1 is at
                // (1 - 1.5) * 5 = -2.5 and seat 2 at 2.5, both at y = -4.
                seat.transform.position = new Vector3((i - (seats + 1) / 2f) * 5f, -4f, 0f);
                var player = Add<FootballPlayer>(seat.transform, "FootballPlayer");
                Players.Add(player);
                Set(player, ("_anchor", Child(player.transform, "Anchor", 0f, 1f).transform),
                    ("_ballAnchor", Child(player.transform, "BallAnchor", 1.5f, 0f).transform),
                    ("_borderLeft", Child(player.transform, "BorderLeft")),
                    ("_borderRight", Child(player.transform, "BorderRight")));
                // Fields filled by Set arrive after Awake, which ran inside AddComponent, but
                // before Start, which waits for the first Engine.RunFrame.
                Set(seat.AddComponent<FootballPlayerMain>(), ("Index", i), ("_footballPlayer", player));
            }

            // Templates sit under an inactive root, so they are never awoken or updated. Their
            // clones made by Instantiate wake under their new, active parent.
            var prefabs = new GameObject("Prefabs");
            prefabs.SetActive(false);
            // The drop system stays inactive while its fields are filled, so its Awake runs only
            // at SetActive(true) below, once every field is set.
            var drops = new GameObject("FootballDropSystem");
            drops.SetActive(false);
            ManContainer = Child(drops.transform, "ManContainer").transform;
            ManPlayerContainer = Child(drops.transform, "ManPlayerContainer").transform;
            var playerSkin = linearPlayerSkin
                ? PlayerSkin<FootballDropLinearPlayer>(prefabs.transform)
                : PlayerSkin<FootballDropPlayer>(prefabs.transform);
            // Only the linear player skin gets the extra curve and start-scale animation.
            if (playerSkin is FootballDropLinearPlayer linear)
            {
                Set(linear, ("_flyPosCurve", LinearCurve()),
                    ("_scaleOnStartAnim", Add<AxScriptableAnimChangeable>(linear.transform, "ScaleOnStart")));
            }
            Set(drops.AddComponent<FootballDropSystem>(),
                ("_3dCamera", Add<Camera>(drops.transform, "3dCamera")),
                ("_overlayCamera", Add<Camera>(drops.transform, "OverlayCamera")),
                ("_botSkin", BotSkin(prefabs.transform)),
                ("_playerSkin", playerSkin),
                ("_playerBallDrop", BallSkin(prefabs.transform)),
                ("_manPlayerContainer", ManPlayerContainer),
                ("_manContainer", ManContainer),
                ("_manDropPoint", Child(drops.transform, "ManDropPoint", 0f, 3f).transform),
                ("_anchorOtherDrops", Child(drops.transform, "AnchorOtherDrops", 9f, 5f).transform));
            drops.SetActive(true);

            var mainCamera = new GameObject("MainCamera");
            Set(mainCamera.AddComponent<CameraFOVTrickTimeEffect>(), ("_defaultVerticalFOV", 60f), ("_effectVerticalFOV", 50f),
                ("_defaultHorizontalFOV", 90f), ("_effectHorizontalFOV", 76f));
            // GetComponent gives null if no Camera was added to this object alongside the effect.
            MainCamera = mainCamera.GetComponent<Camera>();
            PositionEffect = Set(new GameObject("Stadium").AddComponent<PositionTrickTimeEffect>(),
                ("_effectLocalPosition", new Vector3(0f, -0.5f, 0f))).transform;
            ScaleEffect = Set(new GameObject("Ball").AddComponent<ScaleTrickTimeEffect>(), ("_defaultScaleVector", Vector3.one),
                ("_effectScaleVector", Vector3.one * 1.3f)).transform;
            var kf = new GameObject("KfTrickEffects");
            KfOpen = Add<AxAnim>(kf.transform, "Open");
            KfClose = Add<AxAnim>(kf.transform, "Close");
            Set(kf.AddComponent<KfTrickEffectsController>(), ("_openEffect", KfOpen), ("_closeEffect", KfClose));

            // The connection is made last, after every object the game reacts to exists.
            GameClient.Instance.Connect(Server);
        }

        /// <summary>
        /// Advances the server first, then runs one engine frame, both with the same delta.
        /// </summary>
        public void Frame(float deltaTime)
        {
            Server.Update(deltaTime);
            Engine.RunFrame(deltaTime);
        }

        /// <summary>
        /// Seats are 1-based, and devices are 0-based in creation order.
        /// </summary>
        public void Press(int seat, ECustomInputCode code) => Devices[seat - 1].Press(code);

        /// <summary>
        /// Builds the template for other bettors' drops. Its move time comes from
        /// FootballCfg.TimeManFly and its flight curve is a straight 0-to-1 line.
        /// </summary>
        private static FootballDrop BotSkin(Transform parent)
        {
            var drop = Add<FootballDrop>(parent, "FootballDrop");
            return Set(drop, ("tValue", Add<TMP_Text>(drop.transform, "Value")),
                ("bezier", Child(drop.transform, "Bezier", 0f, 4f).transform),
                ("closeAnim", Add<AxAnim>(drop.transform, "CloseAnim")),
                ("rotateAnim", Add<AxAnim>(drop.transform, "RotateAnim")),
                ("moveTime", FootballCfg.TimeManFly), ("scaleAnimDelay", 0.3f), ("_flyPosCurve", LinearCurve()));
        }

        /// <summary>
        /// T is FootballDropPlayer or a subclass. Set walks up the base types, so fields declared
        /// on FootballDropPlayer are still found when T is FootballDropLinearPlayer.
        /// </summary>
        private static T PlayerSkin<T>(Transform parent) where T : FootballDropPlayer
        {
            var drop = Add<T>(parent, typeof(T).Name);
            var counter = Add<RocketTextAnimCounterMP>(drop.transform, "Win");
            // The counter's text target is a TMP_Text on the counter's own object.
            counter.text = counter.gameObject.AddComponent<TMP_Text>();
            var colors = new PlayerColorSpriteCollection { sprites = new[] { new Sprite { name = "red" }, new Sprite { name = "blue" } } };
            return Set(drop, ("tWin", counter), ("playerIcon", Add<Image>(drop.transform, "Icon")), ("colors", colors),
                ("scaledObj", Child(drop.transform, "Scaled").transform),
                ("bezierR", Child(drop.transform, "BezierR", 3f, 4f).transform),
                ("bezierL", Child(drop.transform, "BezierL", -3f, 4f).transform),
                ("animWinIdle", Add<AxAnim>(drop.transform, "WinIdle")),
                ("_coinsEffect", Add<ParticleSystem>(drop.transform, "Coins")),
                ("rotateAnim", Add<AxAnim>(drop.transform, "RotateAnim")));
        }

        private static FootballDropBallPlayer BallSkin(Transform parent)
        {
            var ball = Add<FootballDropBallPlayer>(parent, "FootballDropBallPlayer");
            return SetBallFields(ball);
        }

        /// <summary>The serialised fields the ball skins share.</summary>
        public static T SetBallFields<T>(T ball) where T : Component
        {
            // Any component type works here, because Set finds the named fields by reflection on
            // the runtime type. A type that lacks one of these names makes Set throw.
            return Set(ball, ("_scaledObj", Child(ball.transform, "Scaled").transform),
                ("_bezierR", Child(ball.transform, "BezierR", 3f, 4f).transform),
                ("_bezierL", Child(ball.transform, "BezierL", -3f, 4f).transform),
                ("_animWinIdle", Add<AxAnim>(ball.transform, "WinIdle")),
                ("_animSmallIdle", Add<AxAnim>(ball.transform, "SmallIdle")),
                ("rotateAnim", Add<AxAnim>(ball.transform, "RotateAnim")));
        }

        private static AnimationCurve LinearCurve() => new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f));

        /// <summary>
        /// Parents without keeping the world position, so x and y are local offsets from the
        /// parent.
        /// </summary>
        public static GameObject Child(Transform parent, string name, float x = 0f, float y = 0f)
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent, false);
            go.transform.localPosition = new Vector3(x, y, 0f);
            return go;
        }

        public static T Add<T>(Transform parent, string name) where T : Component => Child(parent, name).AddComponent<T>();

        /// <summary>Sets serialised fields by name, as the scene file does.</summary>
        public static T Set<T>(T component, params (string Name, object Value)[] fields)
        {
            // Fields are set in the order given. The value must be assignable to the field's type,
            // or SetValue throws.
            foreach (var (name, value) in fields)
            {
                // The search restarts from the runtime type for each field. It climbs through
                // BaseType until some class declares the name. If no class in the chain declares
                // it, the type becomes null past object and the search throws a
                // NullReferenceException.
                var type = component.GetType();
                FieldInfo field;
                while ((field = type.GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)) == null)
                {
                    type = type.BaseType;
                }
                field.SetValue(component, value);
            }
            return component;
        }
    }
}
