using System.Collections;
using UnityEngine;
using UnityEngine.Networking;
using PhotonHashtable = ExitGames.Client.Photon.Hashtable;

namespace Zalritor {
	/// <summary>
	/// Runs a match in a map scene: spawns the client's chosen car, sets up the HUD, starts the bots
	/// while the client plays alone, and moves the match through Countdown, Battle and Results.
	/// </summary>
	public class GameManager : MonoBehaviour {
		public static GameManager s;
		public Transform redSpawnTF, blueSpawnTF;
		public float countdownSecs = 3, roundSecs = 300;
		float timeOfBattleEnd;
		Game g;

		void Awake () {
			s = this;
			g = Game.s;
			g.gameManager = this;
			g.otherPlayers.Clear();
			g.teamRedKills = g.teamBlueKills = g.teamRedFlags = g.teamBlueFlags = g.teamRedGoals = g.teamBlueGoals = 0;
			g.startGameState(GameState.Waiting);
		}//Awake

		void Start () {
			g.distBetweenBases = Vector3.Distance(redSpawnTF.position, blueSpawnTF.position);

			Player client = Instantiate(GameData.s.settings.carPrefabs[Game.chosenCarNum - 1]).AddComponent<Player>();
			client.init(true, 1, 1, Game.chosenCarNum, false);
			client.nickname = phpLogin.formNickname.Length > 0 ? phpLogin.formNickname : "You";
			client.assignTeam("red", true);
			client.curEntity.initPos(redSpawnTF);
			CanvasGame.s.init(this);

			// The first player in a soccer room records that nobody has touched the ball yet.
			if (!Game.isSinglePlayer && PhotonNetwork.CreateRoom(null) && GameData.s.settings.isSoccarGame) setMyRoomProp("SoccarBallToucher", 0);
			if (Game.isSinglePlayer || !PhotonNetwork.inRoom || PhotonNetwork.room.PlayerCount == 1) BotManager.s.startSpawnBots();
			startCountdownToNextCarRound();
		}//Start

		public void startCountdownToNextCarRound () {
			g.startGameState(GameState.Countdown);
			CancelInvoke("startBattle");
			Invoke("startBattle", countdownSecs);
		}//startCountdownToNextCarRound

		void startBattle () {
			g.startGameState(GameState.Battle);
			if (timeOfBattleEnd == 0) timeOfBattleEnd = Time.time + roundSecs;
		}//startBattle

		/// <summary>The HUD clock counts the battle down; at zero the round ends.</summary>
		void Update () {
			if (g.gameState != GameState.Battle) return;
			float secsLeft = Mathf.Max(0, timeOfBattleEnd - Time.time);
			CanvasGame.s.txtClock.text = Mathf.FloorToInt(secsLeft / 60) + ":" + (Mathf.FloorToInt(secsLeft) % 60).ToString("00");
			if (secsLeft <= 0) g.startGameState(GameState.Results);
		}//Update

		/// <summary>Another player in the room replaces the bots.</summary>
		void OnPhotonPlayerConnected (PhotonPlayer other) {
			BotManager.s.otherPlayerJoinedRoom();
		}//OnPhotonPlayerConnected

		/// <summary>Once the client is alone in the room again, the bots come back.</summary>
		void OnPhotonPlayerDisconnected (PhotonPlayer other) {
			if (PhotonNetwork.room.PlayerCount == 1) BotManager.s.allPlayersLeftRoom();
		}//OnPhotonPlayerDisconnected

		public void setMyRoomProp (string key, object value) {
			if (PhotonNetwork.room != null) PhotonNetwork.room.SetCustomProperties(new PhotonHashtable { { key, value } });
		}//setMyRoomProp

		/// <summary>A bot killed the client: the game server counts it on the client's account.</summary>
		public void botKill (Player killer, Player client) {
			StartCoroutine(postBotKill());
		}//botKill

		IEnumerator postBotKill () {
			WWWForm form = new WWWForm();
			form.AddField("hash", phpLogin.hash);
			form.AddField("login", Game.login);
			form.AddField("respawnsWon", 1);
			UnityWebRequest www = UnityWebRequest.Post(phpLogin.URL_playerUpdate, form);
			yield return www.SendWebRequest();
			if (mgExtensions.hasError(www)) print("playerUpdate error: " + www.error);
		}//postBotKill
	}//GameManager
}//Zalritor
