using System.Collections.Generic;
using UnityEngine;

namespace Zalritor {
	/// <summary>
	/// One player of a match, the client, a bot or another player: its team, scores and the entity (a
	/// car or a soldier) it plays with. Sits on the entity's object.
	/// </summary>
	public class Player : MonoBehaviour {
		public string nickname = string.Empty;
		[HideInInspector] public string teamName = string.Empty, enemyTeamName = string.Empty;
		[HideInInspector] public TeamName teamNameEnum;
		[HideInInspector] public bool isEnemy, isClient, isBot, canExitCar, botIsFinished, killedHoldingFlag;
		[HideInInspector] public int actorID, photonID, killsWon, goalsWon, flagsWon, curLevel, xpEarned, cFreezeMode;
		[HideInInspector] public float secsSinceKilled, dmgLocalPlayerCaused, damageICausedSinceCapture, timeOfLastActivity;
		[HideInInspector] public PlayerEntity curEntity;
		[HideInInspector] public mgCar drivingCar;
		[HideInInspector] public mgSoldier soldier;
		[HideInInspector] public NetPlayer netPlayer;
		[HideInInspector] public Transform tf;
		Game g;

		public bool isInCar => drivingCar;
		public bool isActive => curEntity && curEntity.isAlive;

		/// <summary>Joins the player to the entity on its object and starts the entity's guns.</summary>
		public void init (bool isClient, int actorID, int photonID, int carChoiceNum, bool isBot) {
			g = Game.s;
			this.isClient = isClient;
			this.actorID = actorID;
			this.photonID = photonID;
			this.isBot = isBot;
			curEntity = GetComponent<PlayerEntity>();
			curEntity.init();
			curEntity.insertPlayer(this);
			drivingCar = curEntity as mgCar;
			soldier = GetComponent<mgSoldier>();
			if (soldier) soldier.player = this;
			tf = curEntity.tf;
			if (isClient) {
				g.client = this;
				netPlayer = gameObject.AddComponent<NetPlayer>();
				g.cam = curEntity.carCam;
			}
			assignLevel(isClient ? phpLogin.xp : 0);
			foreach (mgGun gun in GetComponentsInChildren<mgGun>()) gun.init();
		}//init

		/// <summary>Joins the team "red" or "blue"; with addNametag the player also gets its name tag.</summary>
		public void assignTeam (string team, bool addNametag) {
			teamName = team;
			teamNameEnum = team == "red" ? TeamName.Red : team == "blue" ? TeamName.Blue : TeamName.None;
			enemyTeamName = team == "red" ? "blue" : "red";
			isEnemy = !isClient && g.client && g.client.teamName != team;
			if (addNametag) gameObject.AddComponent<Nametag>().assignTeam(team, curEntity);
		}//assignTeam

		void Update () {
			secsSinceKilled += Time.deltaTime;
		}//Update

		/// <summary>The client's XP goes to its account; a bot's only sets its level.</summary>
		public void addXPearned (int xp) {
			xpEarned += xp;
			if (isClient) {
				phpLogin.curXP += xp;
				phpLogin.updateXPstats();
			}
			else assignLevel(xpEarned);
		}//addXPearned

		public void assignLevel (int xp) {
			curLevel = Game.calcLevel(xp);
		}//assignLevel

		public void selfDestruct (string msg) {
			g.inform(msg);
			curEntity.addHealth(-curEntity.health, PlayerEntity.InjuryCause.Suicide);
		}//selfDestruct

		public List<Player> getTeamEnemies () {
			return new List<Player>(g.getTeamEnemies(this));
		}//getTeamEnemies

		/// <summary>
		/// Hurts target by dmg (a negative health change) and returns the health it lost. A kill by or of
		/// a bot is scored by the BotManager.
		/// </summary>
		public float doDamage (Player target, float dmg, Vector3 relPos) {
			PlayerEntity e = target.curEntity;
			if (!e.isAlive) return 0;
			float before = e.health;
			e.addHealth(dmg, PlayerEntity.InjuryCause.Shot);
			float taken = before - e.health;
			if (isClient) target.dmgLocalPlayerCaused += taken;
			damageICausedSinceCapture += taken;
			if (!e.isAlive && (isBot || target.isBot) && BotManager.s) BotManager.s.botKillWon(this, target);
			return taken;
		}//doDamage
	}//Player
}//Zalritor
