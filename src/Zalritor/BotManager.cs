/*
 * Spawns, drives and removes bot Players for a match. startSpawnBots sets isActive and starts the
 * spawnBots coroutine, which calls spawnBot once per bot with growing delays. isActive gates the
 * spawn loop, the FixedUpdate tick of every bot brain, and destroyAllBots, which clears the list
 * and stops the coroutine. Room events switch between bots and real players: a join destroys the
 * bots, and everyone leaving restarts them. Disabling remembers whether bots were running so that
 * re-enabling respawns them. It also turns bot kills, flag captures and goals into messages, team
 * stats and XP.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Zalritor
{
	public class BotManager : MonoBehaviour
	{
		// vars
		public bool dbMode;
		public bool isActive { get; private set; }
		public int totalBots = 4;
		public float drivingSpeedVariance = 0.1f;
		public float botSpawnDelay = 1;

		public Transform blueSpawnTF;
		public Transform redSpawnTF;

		public int forceCarChoiceNum;
		public int maxSpawnCount;
		[HideInInspector] public int spawnCount;

		[HideInInspector] public List<Player> bots;

		int cBotSpawn;
		Game g;
		public static BotManager s;

		bool wasDisabled;

		// methods
		void Awake ()
		{
			g = Game.s;
			s = this;

			if (Game.playMode == PlayMode.Race) {
				// In race mode bots fill every racer slot but one.
				totalBots = Game.totalRacers - 1;
			}

			isActive = false;
		}

		public void otherPlayerJoinedRoom ()
		{
			print ("otherPlayerJoinedRoom");

			if (isActive) {
				destroyAllBots ();

				if (GameData.s.settings.isSoccarGame) {
					SoccarBall.s.reportClientTouch (); // on first player join, we reward client for first touch so that he can get MVP
				}
			}

		}

		public void allPlayersLeftRoom ()
		{
			if (isActive) {
				// Bots already running are left as they are; no second spawn coroutine is started.
				return;
			}

			print ("allPlayersLeftRoom");
			if (GameData.s.settings.isSoccarGame) {
				SoccarBall.s.reportClientTouch ();
			}
			startSpawnBots ();


		}

		void OnDisable ()
		{
			// This must be read before destroyAllBots, which clears isActive.
			wasDisabled = isActive;
			destroyAllBots ();
		}

		void OnEnable ()
		{
			// Respawning happens only after a disable while bots were playing, not on the first enable.
			if (wasDisabled) {
				startSpawnBots ();
			}
			wasDisabled = false;
		}

		public void startSpawnBots ()
		{
			// With zero or fewer bots, isActive stays false and nothing spawns.
			if (totalBots > 0) {
				isActive = true;
				// Started by name so that StopCoroutine("spawnBots") in destroyAllBots can stop
				// it.
				StartCoroutine ("spawnBots");
			}
		}

		IEnumerator spawnBots ()
		{
			
			isActive = true;

			cBotSpawn = 0;

			GameObject[] entityPrefabs;
			int difficultyLevel;
			int totalCars, carChoiceNum;

			entityPrefabs = GameData.s.settings.carPrefabs;

			difficultyLevel = totalBots;
			totalCars = GameData.s.settings.carPrefabs.Length;
			carChoiceNum = 1;


			// Capped to the prefab count; this is the starting index when picking from
			// carLevelOrder below.
			if (difficultyLevel > totalCars) {
				difficultyLevel = totalCars;
			}

			// The post-increment makes cBotSpawn run from 1 to totalBots inside the loop.
			while (cBotSpawn++ < totalBots) {
				

				if (!isActive) {
					break;
				}

				if (maxSpawnCount > 0 && spawnCount >= maxSpawnCount) {
					break;
				}
					
				if (botSpawnDelay > 0)
					yield return new WaitForSeconds (botSpawnDelay * cBotSpawn + Random.value * botSpawnDelay);

				// Checked again because the wait may have let destroyAllBots run.
				if (!isActive) {
					break;
				}

				if (forceCarChoiceNum == 0 && entityPrefabs [0].GetComponent<mgSoldier> () != null) {
					// if it is a soccar game, and they are defenders of goals
					forceCarChoiceNum = g.client.teamNameEnum == TeamName.Red ? 1 : 2;
				}

				if (forceCarChoiceNum > 0) {
					carChoiceNum = forceCarChoiceNum;
				} else if (totalCars <= 1) {
					carChoiceNum = 1;
				} else {
					// With 3 prefabs and 4 bots, d is 2, 1, 0, then -1 clamped to 0, so earlier
					// bots use later carLevelOrder entries.
					int d = difficultyLevel - cBotSpawn;
					if (d < 0)
						d = 0;
					carChoiceNum = GameData.s.settings.carLevelOrder [d];
				}

				spawnBot (carChoiceNum, g.client.enemyTeamName);

			}
		}

		public Player spawnBot (int carChoiceNum, string teamAssignment, Transform botSpawnTF = null)
		{

			isActive = true;

			// carChoiceNum is 1-based, so choice 1 is prefab index 0.
			GameObject entityGameObject = Instantiate<GameObject> (GameData.s.settings.carPrefabs [carChoiceNum - 1]);
			Player playerBot = entityGameObject.AddComponent<Player> ();

			// When this is called directly rather than from spawnBots, cBotSpawn keeps its last
			// value, which is 0 after destroyAllBots.
			playerBot.init (false, cBotSpawn, cBotSpawn, carChoiceNum, true);
			playerBot.nickname = "Bot " + cBotSpawn;
			playerBot.assignTeam (teamAssignment, true);

			g.addOtherPlayer (playerBot);	// before calling this, make sure u assignTeam first

			if (botSpawnTF == null) {
				if (g.hasClient) {
					// Any team name other than "blue" falls through to the red spawn.
					botSpawnTF = (g.client.enemyTeamName == "blue" ? blueSpawnTF : redSpawnTF);
				} else {
					botSpawnTF = (playerBot.teamName == "blue" ? blueSpawnTF : redSpawnTF);
				}
			}

			PlayerEntity playerBotEntity = playerBot.curEntity;
			playerBotEntity.botBrain.id = cBotSpawn;

			if(!playerBot.soldier)
				playerBotEntity.initPos (botSpawnTF);

			if (playerBot.soldier) {
				playerBot.soldier.parachuteSpawn ();
			}
			else if (playerBot.drivingCar) {
				float playrThrotCoef = g.client.curEntity.throttleCoef;	// make bot equal or slower players throttle coef
				// With a player coefficient of 1.0 and a variance of 0.1, bot 3 gets 0.8; bot 12
				// would get -0.1, which is clamped up to 0.1.
				playerBot.drivingCar.throttleCoef = Mathf.Clamp (playrThrotCoef 
					- (playerBotEntity.botBrain.id - 1) * drivingSpeedVariance,
					0.1f, playrThrotCoef);
				if (Game.playMode == PlayMode.Race) {
					playerBot.drivingCar.isRaceBot = true;
					// Later bots get a larger race speed coefficient, one separation step per
					// spawn number.
					playerBotEntity.botBrain.speedCoef = GameManagerRace.s.baseBotSpeedCoef + cBotSpawn * GameManagerRace.s.botSpeedSeparation;
				}	
			}

			Destroy (playerBot.curEntity.carCam);	// bots don't need their camera

			bots.Add (playerBot);

			if (playerBot.isEnemy) {
				// Only enemy bots count toward maxSpawnCount; the return value is not used here.
				countEnemySpawn (playerBot);
			}
				
			return playerBot;
		}

		public bool countEnemySpawn (Player playerBot)
		{
			// A maxSpawnCount of 0 means there is no limit.
			if (spawnCount < maxSpawnCount || maxSpawnCount == 0) {
				spawnCount++;
				return true;
			}

			return false;
		}



		public void allAvailableBotsTargetVictims ()
		{
			foreach (Player playerBot in bots) {
				if (!playerBot.isEnemy) {
					continue;
				}
				// Bots that already have a target building keep it.
				if (!playerBot.curEntity.botBrain.targetBuilding) {
					playerBot.curEntity.botBrain.intendTargetVictim ();
				}
			}
		}

		public void allEnemyBotsTargetClient (float _permaAnger = 0)
		{
			print ("allBotsTargetPlayer()");
			foreach (Player playerBot in bots) {
				if (!playerBot.isEnemy) {
					continue;
				}
				playerBot.curEntity.botBrain.intendTargetClient (_permaAnger);
			}
		}


		void destroyAllBots ()
		{
			// This guard makes repeat calls, such as OnDisable after a room join, do nothing.
			if (!isActive) {
				return;
			}

			print ("destroyAllBots!");

			isActive = false;

			StopCoroutine ("spawnBots");

			foreach (Player playerBot in bots) {
				if(playerBot.curEntity.flagAttached)	// if this clientPlayer was carrying flag, we must now cleanup the flag for him
				{
					print("EXITING player was carrying flag, so we must now cleanup the flag for him!");
					g.client.netPlayer.updateRoomPropFlagOwner(playerBot.enemyTeamName, null);
				}
				// prevent "dismount/jet pack exit explosion death" from also inscreasing respawn count, since bots will mostly be survivors now
				playerBot.curEntity.addHealth (-100, PlayerEntity.InjuryCause.Suicide);
				g.removeOtherPlayer (playerBot);
				if (playerBot.drivingCar && playerBot.canExitCar) {
					playerBot.drivingCar.ejectPlayer ();
				}
				if(playerBot.curEntity)
					Destroy (playerBot.curEntity.gameObject);
			}	
			// Resetting cBotSpawn makes the next wave's names and ids start again at Bot 1.
			bots = new List<Player>();
			cBotSpawn = 0;
		}


		public void botKillWon (Player playerKiller, Player playerKilled)
		{
			print ("botKillWon!");

			PlayerEntity entKiller = playerKiller.curEntity;
			PlayerEntity entKilled = playerKilled.curEntity;

			entKiller.player.killsWon++;
			print (entKiller.player.nickname + " killsWon=" + entKiller.player.killsWon);
			int xpEarned = entKiller.getXPEarnedForKill (entKilled);
			entKiller.player.addXPearned (xpEarned);

			g.addTeamKill (playerKiller.teamNameEnum);

			entKilled.player.dmgLocalPlayerCaused = 0; // this shouldn't be done here, should be in NetPlayer if its a real player
			entKilled.player.secsSinceKilled = 0;
			entKilled.player.killedHoldingFlag = false;

			// The grammar follows the nickname "You".
			string wasOrWere = (entKilled.player.nickname == "You") ? "were" : "was";
			string killMessage = entKilled.player.nickname + " " + wasOrWere + " killed by "
			                     + entKiller.player.nickname + "!  +1 " + entKiller.player.teamName
			                     + " Team!";
			
			print (killMessage);
			if (g.gameState == GameState.Battle) {
				g.inform (killMessage, 2.0f);
			}
			if (playerKilled == g.client) {
				g.gameManager.botKill (entKiller.player, g.client);	// increments client DB RespawnsWon if bot wins game
			}

		}

		public void flagGrab (Flag flag, PlayerEntity botCurEntity)
		{
			if (g.gameState != GameState.Battle) {
				print ("OOPS! flagGrab() called but we are not in Battle mode yet!");
				return;
			}

			string flagGrabMessage = botCurEntity.player.nickname + " grabbed " + g.client.teamName + " flag!";
			g.inform (flagGrabMessage, 1.0f);

		}

		public void flagWon (PlayerEntity botCurEntity)
		{
			if (g.gameState == GameState.Results) {
				return;
			}

			Player botPlayer = botCurEntity.player;

			string winMessage = botPlayer.nickname + " captured the flag! +1 " + botPlayer.teamName + " Team!";

			g.inform (winMessage, 5.0f);

			g.winningTeam = botPlayer.teamName;

			g.flagCaptured (botPlayer.curEntity);

			if (g.winningTeam == "red") {
				g.teamRedFlags++;
			} else if (g.winningTeam == "blue") {
				g.teamBlueFlags++;
			}

			g.updateTeamStats ();

			int enemyTeamMemberCount = g.getTeamEnemies(botPlayer).Length;

			// For example, a coefficient of 10 and 3 enemies gives floor(10 × 4) = 40, which the
			// next line then scales by base distance.
			int xpGrant = Mathf.FloorToInt(Game.flagWinBonusCoef * (enemyTeamMemberCount + 1)); // reward win but punish mercy rule
			xpGrant = Mathf.RoundToInt(xpGrant * Game.distBetweenBasesFlagWinBonusCoef * g.distBetweenBases);	// more XP for longer games
			botPlayer.addXPearned (xpGrant);
			botPlayer.damageICausedSinceCapture = 0; // reset to zero captured flags that one caused some damage
		}

		public void goalWon(PlayerEntity botCurEntity)
		{
			if (g.gameState == GameState.Results) {
				return;
			}

			string goalMessage = botCurEntity.player.nickname + " Scored! +1 " + botCurEntity.player.teamName + " Team!";

			botCurEntity.player.goalsWon++;

			g.addTeamGoal (botCurEntity.player.teamNameEnum, botCurEntity.player);

			g.inform (goalMessage, 2.0f);

			// Fixed at 1, so the base goal XP is always doubled before earnXPcoef is applied.
			int enemyTeamMemberCount = 1;
			int xpGrant = Mathf.FloorToInt(GameData.s.settings.xpEarnedForGoal * (enemyTeamMemberCount + 1));
			xpGrant = Mathf.RoundToInt (xpGrant * GameData.s.settings.earnXPcoef);
			botCurEntity.player.addXPearned(xpGrant);
		}

		void FixedUpdate(){

			if (!isActive) {
				return;
			}

			// Bot brains are only stepped while bots are active, so they stay idle between
			// destroyAllBots and the next spawn.
			foreach (Player playerBot in bots) {
				playerBot.curEntity.botBrain.fixStepBot ();
			}

		}
	
	}
}
