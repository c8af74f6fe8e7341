using System.Collections.Generic;
using UnityEngine;

namespace Zalritor {
	[System.Serializable]
	public class GameAudio {
		public AudioClip[] doorHingeClips = new AudioClip[0];
	}//GameAudio

	/// <summary>
	/// The game's singleton, kept across scenes: the settings that outlive a scene in statics, and the
	/// current match's players, team scores and state. Reached through Game.s.
	/// </summary>
	public class Game : MonoBehaviour {
		public static Game s;

		public static bool isSinglePlayer;
		public static PlayMode playMode;
		public static int totalRacers = 8;
		public static bool fullscreenBtnEnabled = true;
		public static string gameVersion = "1.0";
		public static string displayVersion = gameVersion;
		public static ArenaMode arenaMode = ArenaMode.TeamDeathMatch;
		public static int qualityLevel = 2;
		public static bool optionsMenuVisible;
		public static int cframe;
		public static string title = "teambattle", phpFolder = "php";
		public static string login = string.Empty;
		public static int curRank, curPlayerLevel;
		public static int chosenCarNum = 1;
		public static int totalUpgrades = 4, maxUpgradeLevelPerStat = 5;
		public static float flagWinBonusCoef = 10, distBetweenBasesFlagWinBonusCoef = 0.01f;

		[HideInInspector] public Player client;
		public List<Player> otherPlayers = new List<Player>();
		[HideInInspector] public int teamRedKills, teamBlueKills, teamRedFlags, teamBlueFlags, teamRedGoals, teamBlueGoals;
		[HideInInspector] public string winningTeam = string.Empty;
		[HideInInspector] public float distBetweenBases;
		[HideInInspector] public GameState gameState;
		[HideInInspector] public float fpsAvg;
		public GameAudio gaudio = new GameAudio();
		[HideInInspector] public Planet planet;
		[HideInInspector] public GameManager gameManager;
		[HideInInspector] public CarCam cam;
		[HideInInspector] public MainMenu mainMenu;
		public float spawnProtectionSecs = 3, sfxVol = 1;
		public bool worldHasWater;
		public float waterY, bulletWaterDepth = 0.5f;

		int cFramesThisSecond;
		float timeOfFpsCount;
		readonly List<(string txt, Vector3 pos, Vector3 vel, float time)> dmgNumbers = new List<(string, Vector3, Vector3, float)>();

		public bool hasClient => client;
		public bool hasPlanet => planet;
		public bool gameActive => gameState == GameState.Battle;
		// Only a map scene has a GameManager.
		public bool isPlayLevel => gameManager;

		void Awake () {
			if (s && s != this) {
				Destroy(gameObject);
				return;
			}
			s = this;
			DontDestroyOnLoad(gameObject);
		}//Awake

		void Update () {
			cframe++;
			cFramesThisSecond++;
			if (Time.time - timeOfFpsCount >= 1) {
				fpsAvg = cFramesThisSecond / (Time.time - timeOfFpsCount);
				cFramesThisSecond = 0;
				timeOfFpsCount = Time.time;
			}
		}//Update

		public static void setCursor (bool visible) {
			Cursor.visible = visible;
		}//setCursor

		public static Vector3 getRndVector (float mag) {
			return new Vector3(Random.Range(-mag, mag), Random.Range(-mag, mag), Random.Range(-mag, mag));
		}//getRndVector

		/// <summary>Level n starts at 100 * (n-1)^2 XP: 0 XP is level 1, 100 is level 2, 400 is level 3.</summary>
		public static int calcLevel (int xp) {
			return 1 + Mathf.FloorToInt(Mathf.Sqrt(xp / 100f));
		}//calcLevel

		/// <summary>XP still missing from phpLogin.xp to the next level.</summary>
		public static int calcXPNeededForNextLevel () {
			int level = calcLevel(phpLogin.xp);
			return 100 * level * level - phpLogin.xp;
		}//calcXPNeededForNextLevel

		/// <summary>The cost of going from this upgrade level to the next.</summary>
		public static int costForUpgrade (int level) {
			return 100 * (level + 1);
		}//costForUpgrade

		public void addOtherPlayer (Player p) {
			if (!otherPlayers.Contains(p)) otherPlayers.Add(p);
		}//addOtherPlayer

		public void removeOtherPlayer (Player p) {
			otherPlayers.Remove(p);
		}//removeOtherPlayer

		public Player getPlayerWithPhotonID (int photonID) {
			if (client && client.photonID == photonID) return client;
			return otherPlayers.Find(p => p && p.photonID == photonID);
		}//getPlayerWithPhotonID

		/// <summary>Every player, the client included, of a team other than player's.</summary>
		public Player[] getTeamEnemies (Player player) {
			List<Player> players = new List<Player>(otherPlayers);
			if (client) players.Add(client);
			return players.FindAll(p => p && p.teamName != player.teamName).ToArray();
		}//getTeamEnemies

		public void addTeamKill (TeamName team) {
			if (team == TeamName.Red) teamRedKills++;
			else if (team == TeamName.Blue) teamBlueKills++;
			updateTeamStats();
		}//addTeamKill

		public void addTeamGoal (TeamName team, Player scorer) {
			if (team == TeamName.Red) teamRedGoals++;
			else if (team == TeamName.Blue) teamBlueGoals++;
			updateTeamStats();
		}//addTeamGoal

		public void updateTeamStats () {
			if (CanvasGame.s) CanvasGame.s.updateStats();
		}//updateTeamStats

		/// <summary>The entity brought the enemy flag home: it lets go of the flag and its player scores it.</summary>
		public void flagCaptured (PlayerEntity entity) {
			entity.flagAttached = false;
			entity.player.flagsWon++;
		}//flagCaptured

		/// <summary>A finished round lets the next menu scene show an ad.</summary>
		public void startGameState (GameState state) {
			gameState = state;
			if (state == GameState.Results) Poki.s.finishedRound = true;
		}//startGameState

		/// <summary>Shows msg in the centre of the HUD for secs seconds.</summary>
		public void inform (string msg, float secs = 2) {
			if (!CanvasGame.s) return;
			CanvasGame.s.tInfoCenter.text = msg;
			CancelInvoke("clearInform");
			Invoke("clearInform", secs);
		}//inform

		void clearInform () {
			if (CanvasGame.s) CanvasGame.s.tInfoCenter.text = string.Empty;
		}//clearInform

		/// <summary>Floats the damage number up from pos for a second; -999999 marks a protected hit.</summary>
		public void informDmg (int amount, Vector3 pos, Vector3 vel) {
			dmgNumbers.Add((amount == -999999 ? "Protected" : "" + amount, pos, vel + Vector3.up, Time.time));
		}//informDmg

		void OnGUI () {
			dmgNumbers.RemoveAll(d => Time.time - d.time > 1);
			if (!Camera.main) return;
			foreach (var d in dmgNumbers) {
				Vector3 p = Camera.main.WorldToScreenPoint(d.pos + d.vel * (Time.time - d.time));
				if (p.z > 0) GUI.Label(new Rect(p.x, Screen.height - p.y, 100, 30), d.txt);
			}
		}//OnGUI

		public void applyPlayerPreferredScreenResolutionToFullScreen () {
			Resolution r = Screen.resolutions[Screen.resolutions.Length - 1];
			Screen.SetResolution(r.width, r.height, true);
		}//applyPlayerPreferredScreenResolutionToFullScreen
	}//Game
}//Zalritor
