// The host's part: Unity loads each scene from the project's scene files; here a scene's objects are
// built when SceneManager.sceneLoaded is raised, together with the prefabs that the game reads from
// GameData.s.settings. Art is blank.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Zalritor;

namespace Play
{
	public static class Scenes
	{
		/// <summary>
		/// Roots made by root() wait here, inactive, until wake() turns them on. Every component of
		/// a scene is therefore added before any of their Awake methods runs.
		/// </summary>
		static readonly List<GameObject> sleeping = new List<GameObject>();

		/// <summary>
		/// Handlers subscribed after this one, such as Program's log line, run after the scene is
		/// built.
		/// </summary>
		public static void register() => SceneManager.sceneLoaded += (scene, mode) => build(scene.name);

		/// <summary>"Splash", "Garage", or any other name for a map.</summary>
		public static void build(string scene)
		{
			// Game is made only for the first scene. Its Awake keeps it across loads, so Game.s
			// stays set for later scenes.
			if (!Game.s) root("Game", typeof(Game));
			var st = GameData.s.settings;
			// Prefabs are built once. Later scenes reuse them while the first car still exists.
			if (st.carPrefabs.Length == 0 || !st.carPrefabs[0]) prefabs();
			if (scene == "Splash") splash();
			else if (scene == "Garage") garage();
			else map();
			// Waking comes last, so each Awake, such as GameManager's, finds Game.s and every
			// field these builders filled.
			wake();
		}

		/// <summary>A scene's root object; it sleeps until wake(), as Unity makes a whole scene before any Awake.</summary>
		public static GameObject root(string name, params Type[] components)
		{
			var g = new GameObject(name);
			// Turning the object off before AddComponent holds back Awake on the components added
			// below.
			g.SetActive(false);
			// Only roots are tracked. A child of a sleeping root wakes along with it.
			sleeping.Add(g);
			foreach (var t in components) g.AddComponent(t);
			return g;
		}

		public static GameObject child(GameObject parent, string name, params Type[] components)
		{
			var g = new GameObject(name);
			// Passing false keeps the child's local position, so localPosition set later is
			// relative to the parent.
			g.transform.SetParent(parent.transform, false);
			foreach (var t in components) g.AddComponent(t);
			return g;
		}

		public static T add<T>(GameObject parent, string name) where T : Component => child(parent, name, typeof(T)).GetComponent<T>();

		public static GameObject prefab(string name, params Type[] components)
		{
			// Prefabs are not put to sleep. They are templates that GameManager.Start clones with
			// Instantiate.
			var g = new GameObject(name) { isPrefab = true };
			foreach (var t in components) g.AddComponent(t);
			return g;
		}

		public static void wake()
		{
			// The list is walked over a copy, so activation does not enumerate the list while it
			// changes. Roots wake in the order they were made.
			foreach (var g in sleeping.ToArray()) g.SetActive(true);
			sleeping.Clear();
		}

		// The scene files set serialized private fields too.
		static void set(object o, string field, object value) =>
			o.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(o, value);

		/// <summary>
		/// Objects that the scene starts switched off.
		/// </summary>
		static void hidden(GameObject g) => g.SetActive(false);

		/// <summary>Three cars that fire bullets, and the name tag; car 3 needs level 3.</summary>
		public static void prefabs()
		{
			var st = GameData.s.settings;
			// One bullet prefab is shared by all three cars' guns. Both team effects start hidden.
			var bullet = prefab("Bullet", typeof(mgProjectile), typeof(MeshRenderer)).GetComponent<mgProjectile>();
			bullet.blueFX = child(bullet.gameObject, "BlueFX", typeof(Light), typeof(TrailRenderer));
			bullet.redFX = child(bullet.gameObject, "RedFX", typeof(Light), typeof(TrailRenderer));
			hidden(bullet.blueFX);
			hidden(bullet.redFX);
			bullet.speed = 200;
			bullet.life = 3;
			bullet.explodeDistThresh = 2;
			bullet.areaDmgDist = 2;
			bullet.impactArea = 5;

			// GameManager.Start picks a car as carPrefabs[Game.chosenCarNum - 1], so car 1 is
			// index 0.
			st.carPrefabs = new GameObject[3];
			for (int i = 0; i < 3; i++)
			{
				var car = prefab("Car" + (i + 1), typeof(Rigidbody), typeof(BoxCollider), typeof(mgCar), typeof(BotBrain), typeof(CarCam), typeof(MeshRenderer));
				// The map scene builds no ground, so gravity is off.
				car.GetComponent<Rigidbody>().useGravity = false;
				car.GetComponent<Rigidbody>().mass = 1000;
				car.GetComponent<BoxCollider>().size = new Vector3(3, 2, 5);
				child(car, "NametagPos").transform.localPosition = Vector3.up * 3;
				var turret = child(car, "Turret", typeof(mgGun), typeof(WeaponLauncher));
				turret.transform.localPosition = Vector3.up;
				var gun = turret.GetComponent<mgGun>();
				gun.firePoint = child(turret, "FirePoint").transform;
				gun.firePoint.localPosition = Vector3.forward * 3;
				// The gun has a single weapon, which fires the bullet prefab.
				gun.weapons = new[] { turret.GetComponent<WeaponLauncher>() };
				gun.weapons[0].projectilePrefab = bullet.gameObject;
				st.carPrefabs[i] = car;
			}
			st.carLevelOrder = new[] { 1, 2, 3 };
			// Car 3 needs level 3, which Game.calcLevel reaches at 400 XP. The other two are open
			// from level 1.
			st.reqLevelCars = new[] { 1, 1, 3 };
			st.reqRankCars = new[] { 0, 0, 0 };

			// The nametag is built with a RectTransform from the start, because it is UI.
			var nametag = new GameObject("Nametag", typeof(RectTransform)) { isPrefab = true };
			var follow = child(nametag, "Follow", typeof(UIFollowObj));
			child(follow, "Name", typeof(Text));
			child(follow, "Back", typeof(Image));
			st.nametagPrefab = nametag;
		}

		static void splash()
		{
			// Program reads these texts once the guest login succeeds.
			var canvas = root("Canvas", typeof(SplashUI));
			var ui = canvas.GetComponent<SplashUI>();
			ui.txtNickname = add<Text>(canvas, "Nickname");
			ui.txtLevel = add<Text>(canvas, "Level");
			ui.txtXP = add<Text>(canvas, "XP");
			ui.txtBucks = add<Text>(canvas, "Bucks");
			ui.txtRank = add<Text>(canvas, "Rank");
			ui.txtDebug = add<Text>(canvas, "Debug");
			hidden(ui.lobbyPanel = child(canvas, "Lobby"));
			hidden(ui.loadingObj = child(canvas, "Loading"));
			// Program waits until this panel's Info text starts with "Welcome".
			var panel = add<LoginPanel>(canvas, "LoginPanel");
			panel.txtInfo = add<Text>(panel.gameObject, "Info");
			panel.inputLogin = add<InputField>(panel.gameObject, "Login");
			panel.inputPass = add<InputField>(panel.gameObject, "Password");
			panel.inputNickname = add<InputField>(panel.gameObject, "Nickname");
			panel.lockFormsObj = child(panel.gameObject, "LockForms");
			chat(canvas);
			// The Photon root is made after the Canvas, so it wakes after the Canvas's UI.
			root("Photon", typeof(MainMenu), typeof(phpLogin), typeof(ShowAd));
		}

		static void chat(GameObject parent)
		{
			var chat = add<mgChat>(parent, "Chat");
			chat.inputChat = add<InputField>(chat.gameObject, "Input");
			chat.txtLobby = add<Text>(chat.gameObject, "Lobby");
		}

		/// <summary>
		/// The MainCamera tag is what lets Camera.main find this camera for CarCam and Game.OnGUI.
		/// </summary>
		static void camera() => root("Main Camera", typeof(Camera)).tag = "MainCamera";

		static void garage()
		{
			root("Photon", typeof(MainMenu));
			camera();
			var canvas = root("Canvas", typeof(GarageUI), typeof(UpgradesUI));
			var garageUI = canvas.GetComponent<GarageUI>();
			hidden(garageUI.loadingObj = child(canvas, "Loading"));
			var panel = garageUI.upgradesPanel = child(canvas, "Upgrades");
			var upgrades = canvas.GetComponent<UpgradesUI>();
			set(upgrades, "totalBucks", add<Text>(panel, "Bucks"));
			// There is one sprite per upgrade level 0 through maxUpgradeLevelPerStat. With the
			// default of 5, that is 6 sprites.
			var dots = new Sprite[Game.maxUpgradeLevelPerStat + 1];
			for (int i = 0; i < dots.Length; i++) dots[i] = new Sprite { name = "dots" + i };
			set(upgrades, "dotsImgs", dots);
			GameObject plusMinus = child(panel, "PlusMinus"), costs = child(panel, "Costs"), dotsPanel = child(panel, "Dots");
			// Stats are numbered from 1 to totalUpgrades (4 by default). Each stat gets a
			// minus/plus pair, a cost text and a dots image.
			for (int i = 1; i <= Game.totalUpgrades; i++)
			{
				var row = child(plusMinus, "Stat" + i);
				child(row, "minus", typeof(UpgradeBtn));
				child(row, "plus", typeof(UpgradeBtn));
				add<Text>(costs, "Cost" + i);
				add<Image>(dotsPanel, "Dots" + i);
			}
			set(upgrades, "plusMinusPanel", plusMinus);
			set(upgrades, "costsPanel", costs);
			set(upgrades, "dotsPanel", dotsPanel);

			// Program hovers over this button, then clicks it, to leave for the map.
			var go = root("Go", typeof(MeshRenderer), typeof(BoxCollider), typeof(btn_garage_Go)).GetComponent<btn_garage_Go>();
			go.btnTexture = new Texture2D(1, 1) { name = "go" };
			go.btnTextureOV = new Texture2D(1, 1) { name = "go over" };
			go.btnTextureLocked = new Texture2D(1, 1) { name = "go locked" };
			// Program presses the arrows by name through GameObject.Find, so the names must stay
			// as they are.
			go.leftArrow = arrow("ArrowLeft", -1);
			go.rightArrow = arrow("ArrowRight", 1);
			// The button skin supplies a custom style named "huge".
			go.customSkin = new GUISkin { customStyles = new[] { new GUIStyle { name = "huge" } } };
		}

		static GameObject arrow(string name, int dir)
		{
			var a = root(name, typeof(MeshRenderer), typeof(BoxCollider), typeof(btn_garage_Arrow2));
			a.GetComponent<btn_garage_Arrow2>().dir = dir;
			return a;
		}

		static void map()
		{
			camera();
			// The spawns are 200 apart along z, so GameManager.Start sets distBetweenBases to 200.
			// Blue is turned 180 degrees to face red.
			var red = root("RedSpawn").transform;
			var blue = root("BlueSpawn").transform;
			red.position = new Vector3(0, 0, -100);
			blue.position = new Vector3(0, 0, 100);
			blue.rotation = Quaternion.Euler(0, 180, 0);

			// Program reads tInfoCenter, txtClock and the kill counts from this HUD every few
			// seconds.
			var canvas = root("Canvas", typeof(CanvasGame), typeof(Infotags));
			var hud = canvas.GetComponent<CanvasGame>();
			hud.bFullscreen = add<Button>(canvas, "Fullscreen");
			hud.ammoTxt = add<Text>(canvas, "Ammo");
			hud.txtFlagsRed = add<Text>(canvas, "FlagsRed");
			hud.txtFlagsBlue = add<Text>(canvas, "FlagsBlue");
			hud.txtKillsRed = add<Text>(canvas, "KillsRed");
			hud.txtKillsBlue = add<Text>(canvas, "KillsBlue");
			hud.txtGoalsRed = add<Text>(canvas, "GoalsRed");
			hud.txtGoalsBlue = add<Text>(canvas, "GoalsBlue");
			hud.txtClock = add<Text>(canvas, "Clock");
			hud.tVersion = add<Text>(canvas, "Version");
			hud.tFPS = add<Text>(canvas, "FPS");
			hud.tInfoCenter = add<Text>(canvas, "InfoCenter");
			hud.panelTeamInfo = child(canvas, "TeamInfo");
			hidden(hud.chooseTeamPanel = child(canvas, "ChooseTeam"));
			hud.flagIconBluePrefab = prefab("FlagIconBlue", typeof(Image));
			hud.flagIconRedPrefab = prefab("FlagIconRed", typeof(Image));
			child(canvas, "Instructions", typeof(RectTransform), typeof(InstructionsPanel));
			var tags = canvas.GetComponent<Infotags>();
			tags.panelRedTeam = child(canvas, "RedTeam").transform;
			tags.panelBlueTeam = child(canvas, "BlueTeam").transform;
			// Each team panel gets four name slots.
			for (int i = 0; i < 4; i++)
			{
				add<Text>(tags.panelRedTeam.gameObject, "Red" + i);
				add<Text>(tags.panelBlueTeam.gameObject, "Blue" + i);
			}
			chat(canvas);

			// GameManager and BotManager share one root and the same spawn transforms.
			// GameManager.Start calls BotManager.s.startSpawnBots.
			var managers = root("GameManager", typeof(GameManager), typeof(BotManager));
			var gm = managers.GetComponent<GameManager>();
			var bm = managers.GetComponent<BotManager>();
			gm.redSpawnTF = bm.redSpawnTF = red;
			gm.blueSpawnTF = bm.blueSpawnTF = blue;
			bm.totalBots = 3;
			root("Status", typeof(ShowStatusWhenConnecting)).GetComponent<ShowStatusWhenConnecting>().Skin = new GUISkin { customStyles = new[] { new GUIStyle() } };

			// The ball exists only in soccar games.
			if (!GameData.s.settings.isSoccarGame) return;
			var ball = root("Ball", typeof(SoccarBall)).GetComponent<SoccarBall>();
			ball.transform.position = Vector3.up;
			ball.GetComponent<Rigidbody>().useGravity = false;
			ball.explodePrefabs = new[] { prefab("GoalBlast") };
			ball.bounceSounds = new[] { new AudioClip { name = "bounce soft" }, new AudioClip { name = "bounce hard" } };
		}
	}
}
