// The start: plays the host's part and runs the game from the Splash screen to a match against
// bots, printing each step. It starts the game server stand-in on a free loopback port, unless a
// host is given.  dotnet run --project examples/Play [host] [match seconds]
using System;
using GameServer;
using UnityEngine;
using UnityEngine.SceneManagement;
using Zalritor;

namespace Play
{
	static class Program
	{
		static string scene;

		static void say(string line) => Console.WriteLine(">> " + line);

		static int Main(string[] args)
		{
			using var server = args.Length > 0 ? null : new Server();
			GameData.s.settings.host = args.Length > 0 ? args[0] : server.url;
			float matchSecs = args.Length > 1 ? float.Parse(args[1]) : 60;
			Scenes.register();
			SceneManager.sceneLoaded += (s, mode) => say("Scene " + (scene = s.name) + " loaded");

			SceneManager.LoadScene("Splash");
			string shown = null;
			bool panelShows(Func<bool> done)
			{
				if (LoginPanel.s && LoginPanel.s.txtInfo.text != shown) say("Login panel: " + (shown = LoginPanel.s.txtInfo.text));
				return done();
			}
			if (!Loop.RunUntil(() => panelShows(() => PhotonNetwork.connected && shown.StartsWith("Welcome")), 20)) return stop("no connection to " + GameData.s.settings.host);

			say("Play as guest");
			phpLogin.s.playAsGuest();
			if (!Loop.RunUntil(() => panelShows(() => phpLogin.logged), 20)) return stop("the guest login failed");
			Loop.Run(1);
			var ui = SplashUI.s;
			say($"Logged in: {ui.txtNickname.text}, {ui.txtLevel.text}, {ui.txtXP.text}, {ui.txtBucks.text}, {ui.txtRank.text}");

			SceneManager.LoadScene("Garage");
			Loop.Run(1);
			GameObject.Find("ArrowRight").SendMessage("OnMouseUp");
			say("Chose car " + Game.chosenCarNum + (btn_garage_Arrow2.curChoiceLocked ? " (locked)" : ""));
			var go = GameObject.Find("Go");
			go.SendMessage("OnMouseEnter");
			go.SendMessage("OnMouseUp");
			if (!Loop.RunUntil(() => scene == "Arena", 5)) return stop("the map did not load");

			// The player holds the fire button with the mouse in the middle of the screen.
			Input.mousePosition = new Vector3(Screen.width / 2, Screen.height / 2);
			Input.SetMouseButton(0, true);
			string info = null;
			for (float t = 0; t < matchSecs; t += 5)
			{
				for (float f = 0; f < 5; f += Time.deltaTime)
				{
					Loop.Frame();
					if (CanvasGame.s.tInfoCenter.text != info && (info = CanvasGame.s.tInfoCenter.text).Length > 0) say("HUD: " + info);
				}
				var hud = CanvasGame.s;
				say($"{Game.s.gameState} {hud.txtClock.text}  kills red {hud.txtKillsRed.text} blue {hud.txtKillsBlue.text}  bots {BotManager.s.bots.Count}  " +
					$"{Game.s.client.nickname} health {Game.s.client.curEntity.health} ammo {hud.ammoTxt.text}  XP {phpLogin.curXP}");
			}
			return Loop.errors.Count == 0 ? 0 : stop(Loop.errors.Count + " errors");
		}

		static int stop(string why)
		{
			say("Stopped: " + why);
			return 1;
		}
	}
}
