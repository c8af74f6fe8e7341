/*
 * Covers match flow: bot spawning order, pacing and limits, soldier bots, bots leaving and
 * returning as other Photon clients join and leave, kills, flags and goals with their messages,
 * scores and XP, bot targeting, HUD contents and clock, team lists, nametags, minions, the
 * contact, death and wall-reverse triggers, and the Flagtag icon. Most tests call map(n), reach
 * the bot manager's bots list and the Game.s counters, and drive triggers with SendMessage and a
 * collider or Collision.
 */
using System;
using System.Linq;
using GameServer;
using Play;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Zalritor.Tests
{
	public class MatchTests : World
	{
		static string info => CanvasGame.s.tInfoCenter.text;

		[Fact]
		public void Bots_spawn_one_by_one_on_the_enemy_team_stronger_cars_first_each_slower_than_the_last()
		{
			var bm = map(3);
			// With a one-second spawn delay none appear in the first 0.9 s; by 9.9 s three exist,
			// all blue enemies without a car camera.
			bm.botSpawnDelay = 1;
			Loop.Run(0.9f);
			Assert.Empty(bm.bots);
			Loop.Run(9);
			Assert.Equal(new[] { "Bot 1", "Bot 2", "Bot 3" }, bm.bots.Select(b => b.nickname));
			// The strongest car, Car3, comes first; throttle falls by 0.1 per bot, 1, 0.9, 0.8.
			Assert.Equal(new[] { "Car3(Clone)", "Car2(Clone)", "Car1(Clone)" }, bm.bots.Select(b => b.name));
			Assert.Equal(new[] { 1, 0.9, 0.8 }, bm.bots.Select(b => Math.Round(b.curEntity.throttleCoef, 3)));
			Assert.All(bm.bots, b => Assert.True(b.isEnemy && b.teamName == "blue" && !b.curEntity.carCam));
			// spawnCount counts the spawns, and Game.s.otherPlayers holds the same bots in order.
			Assert.Equal(3, bm.spawnCount);
			Assert.Equal(bm.bots, Game.s.otherPlayers);
		}

		[Fact]
		public void Spawn_rules_hold_the_car_index_at_0_stop_at_maxSpawnCount_and_pace_race_bots()
		{
			Game.playMode = PlayMode.Race;
			var bm = map(5);
			// Five bots are asked for but maxSpawnCount caps them at 4; after Car3, Car2 and Car1
			// the car index stays at its lowest, giving Car1 again.
			bm.maxSpawnCount = 4;
			var race = add<GameManagerRace>();
			Loop.Frame();
			Assert.Equal(new[] { "Car3(Clone)", "Car2(Clone)", "Car1(Clone)", "Car1(Clone)" }, bm.bots.Select(b => b.name));
			Assert.All(bm.bots, b => Assert.True(b.drivingCar.isRaceBot));
			// Every bot is a race bot, and the one at index 1 gets baseBotSpeedCoef plus two
			// botSpeedSeparation steps.
			Assert.Equal(race.baseBotSpeedCoef + 2 * race.botSpeedSeparation, bm.bots[1].curEntity.botBrain.speedCoef);
		}

		[Fact]
		public void Soldier_bots_parachute_onto_their_base_and_their_arms_serve_their_gun()
		{
			Scenes.prefabs();
			var soldier = Scenes.prefab("Soldier", typeof(Rigidbody), typeof(BoxCollider), typeof(PlayerEntity), typeof(BotBrain), typeof(mgSoldier));
			// Gravity is off on the soldier prefab, and both car slots hold it; forceCarChoiceNum
			// is then 1.
			soldier.GetComponent<Rigidbody>().useGravity = false;
			Scenes.child(soldier, "NametagPos");
			var arms = Scenes.add<ArmControllerScript>(soldier, "Arms");
			var gun = Scenes.add<mgGun>(arms.gameObject, "Gun");
			gun.isPanningEnabled = false;
			gun.firePoint = gun.transform;
			gun.weapons = new[] { gun.gameObject.AddComponent<WeaponLauncher>() };
			GameData.s.settings.carPrefabs = new[] { soldier, soldier };
			var bm = map(1);
			Loop.Frame();
			var bot = bm.bots[0];
			Assert.Equal(1, bm.forceCarChoiceNum);
			// The bot starts between 39.8 and 40 units up and is at y 0 after 9 seconds; its gun
			// uses the arm controller on the same soldier.
			Assert.InRange(bot.tf.position.y, 39.8f, 40);
			Assert.Same(bot.GetComponentInChildren<ArmControllerScript>(), bot.GetComponentInChildren<mgGun>().curArmControllerScript);
			Loop.Run(9);
			Assert.Equal(0, bot.tf.position.y);
		}

		[Fact]
		public void Bots_leave_when_another_player_joins_the_room_giving_the_client_the_ball_and_come_back_when_all_leave()
		{
			// Photon connects first and the map is built for soccer and multiplayer, so other
			// clients' joins matter; the ball toucher starts at 0.
			PhotonNetwork.ConnectUsingSettings("1.0");
			Loop.Run(0.1f);
			var bm = map(3, soccer: true, single: false);
			Loop.Frame();
			Assert.Equal(0, PhotonNetwork.room.CustomProperties["SoccarBallToucher"]);
			var first = bm.bots[0];
			first.curEntity.flagAttached = true;
			var other = PhotonNetwork.OtherClientJoins();
			var third = PhotonNetwork.OtherClientJoins();
			Loop.Frame();
			// The two joins remove every bot in one pass, reset the flag owner the first bot held
			// to 0 and hand the ball to the client's photonID.
			Assert.Empty(bm.bots);
			Assert.False(first);
			Assert.Empty(Game.s.otherPlayers);
			Assert.Equal(0, PhotonNetwork.room.CustomProperties["redFlagOwner"]);
			Assert.Single(Loop.log, "destroyAllBots!");
			Assert.Equal(client.photonID, PhotonNetwork.room.CustomProperties["SoccarBallToucher"]);
			// One leaver is not enough; only when all others have left do the same three bots
			// return.
			PhotonNetwork.OtherClientLeaves(other);
			Assert.Empty(bm.bots);
			PhotonNetwork.OtherClientLeaves(third);
			Assert.Equal(new[] { "Bot 1", "Bot 2", "Bot 3" }, bm.bots.Select(b => b.nickname));
		}

		[Fact]
		public void Bots_come_back_only_after_a_real_disable()
		{
			var bm = map(2);
			Loop.Frame();
			Assert.Equal(2, bm.bots.Count);
			// Disabling the manager removes its bots at once, and enabling it spawns them again.
			bm.enabled = false;
			Assert.Empty(bm.bots);
			bm.enabled = true;
			Assert.Equal(2, bm.bots.Count);
		}

		[Fact]
		public void A_kill_by_or_of_a_bot_scores_the_killer_and_the_client_death_goes_to_the_server()
		{
			var bm = map(1);
			// A server receives the client's death through URL_playerUpdate for the login "pilot".
			Loop.Run(3.1f);
			var bot = bm.bots[0];
			var server = new Server();
			GameData.s.settings.host = server.url;
			phpLogin.URL_playerUpdate = server.url + "/games/teambattle/php/playerUpdate.php";
			server.accounts["pilot"] = new Account { login = "pilot" };
			Game.login = "pilot";
			bot.doDamage(client, -150, Vector3.zero);
			// The bot's kill gives it 1 kill and 10 XP and blue one team kill, and the server
			// records one respawnsWon for pilot within a second.
			Assert.Equal((1, 10, 1), (bot.killsWon, bot.xpEarned, Game.s.teamBlueKills));
			Assert.Equal("You were killed by Bot 1!  +1 blue Team!", info);
			Assert.Equal("1", CanvasGame.s.txtKillsBlue.text);
			Assert.True(Loop.RunUntil(() => server.accounts["pilot"].respawnsWon == 1, 1));
			client.doDamage(bot, -150, Vector3.zero);
			// The client's kill adds 10 to phpLogin.curXP and one red team kill.
			Assert.Equal((1, 10, 1), (client.killsWon, phpLogin.curXP, Game.s.teamRedKills));
			server.Dispose();
		}

		[Fact]
		public void A_bot_grabbing_and_bringing_home_a_flag_is_told_scored_and_rewarded_by_the_distance()
		{
			var bm = map(1);
			Loop.Frame();
			var bot = bm.bots[0].curEntity;
			bm.flagGrab(null, bot);
			// Before battle flagGrab only logs a warning; after 3.1 s it announces the grab.
			Assert.Contains("OOPS! flagGrab() called but we are not in Battle mode yet!", Loop.log);
			Loop.Run(3.1f);
			bm.flagGrab(null, bot);
			Assert.Equal("Bot 1 grabbed red flag!", info);
			bot.flagAttached = true;
			bm.flagWon(bot);
			Assert.Equal("Bot 1 captured the flag! +1 blue Team!", info);
			// Capturing scores a blue flag and makes blue the winning team; the flag is detached
			// and the bot earns 40 XP.
			Assert.Equal(("blue", 1, 1, false, 40), (Game.s.winningTeam, Game.s.teamBlueFlags, bot.player.flagsWon, bot.flagAttached, bot.player.xpEarned));
			Game.s.startGameState(GameState.Results);
			// In the Results state a capture no longer counts.
			bm.flagWon(bot);
			Assert.Equal(1, Game.s.teamBlueFlags);
		}

		[Fact]
		public void A_bot_goal_counts_for_its_team_and_gives_it_XP()
		{
			var bm = map(1, soccer: true);
			Loop.Frame();
			bm.goalWon(bm.bots[0].curEntity);
			// A bot's goal gives it one goal and 20 XP and the blue team one goal, shown on the
			// HUD.
			Assert.Equal((1, 1, 20), (bm.bots[0].goalsWon, Game.s.teamBlueGoals, bm.bots[0].xpEarned));
			Assert.Equal("Bot 1 Scored! +1 blue Team!", info);
			Assert.Equal("1", CanvasGame.s.txtGoalsBlue.text);
		}

		[Fact]
		public void Bots_target_their_victims_or_the_client_and_drive_toward_them()
		{
			var bm = map(2);
			Loop.Frame();
			BotBrain a = bm.bots[0].curEntity.botBrain, b = bm.bots[1].curEntity.botBrain;
			// Bot b is busy with a building and has no target, so only a is given the client;
			// targeting the client with anger 7 then takes b too and sets it tracking.
			b.targetBuilding = new GameObject("hq").transform;
			b.target = null;
			bm.allAvailableBotsTargetVictims();
			Assert.Same(client.tf, a.target);
			Assert.Null(b.target);
			bm.allEnemyBotsTargetClient(7);
			Assert.Same(client.tf, b.target);
			Assert.Equal(7, b.minAnger);
			Assert.True(bm.bots[1].curEntity.isTrackingPlayer);
			float before = Vector3.Distance(a.transform.position, client.tf.position);
			Loop.Run(2);
			// Over 2 seconds bot a closes more than 30 units on the client and faces it within 5
			// degrees.
			Assert.True(Vector3.Distance(a.transform.position, client.tf.position) < before - 30);
			Assert.True(Vector3.Angle(a.transform.forward, client.tf.position - a.transform.position) < 5);
		}

		[Fact]
		public void The_HUD_shows_the_version_layout_fps_fullscreen_button_and_the_clock_to_the_end_of_the_round()
		{
			// Starting in full screen hides the full-screen button.
			Screen.fullScreen = true;
			map(0);
			GameManager.s.roundSecs = 60;
			CanvasGame.s.txtFlagsRed.transform.position = new Vector3(10, 0, 0);
			Loop.Frame();
			var hud = CanvasGame.s;
			Assert.False(hud.bFullscreen.gameObject.activeSelf);
			Screen.fullScreen = false;
			Assert.Equal("v1.0", hud.tVersion.text);
			// With flags hidden outside capture the flag, the red kills text takes the place set
			// for the red flags text.
			Assert.Equal(new Vector3(10, 0, 0), hud.txtKillsRed.transform.position);
			Assert.False(hud.txtFlagsRed.gameObject.activeSelf);
			Assert.True(GameObject.Find("Instructions").activeSelf);
			Loop.Run(4.1f);
			// After 4.1 s the FPS text reads 50 and the 60-second round clock 0:58.
			Assert.Equal("50", hud.tFPS.text);
			Assert.Equal("0:58", hud.txtClock.text);
			// Clicking the button enters full screen and hides it; leaving full screen shows it
			// again within a second.
			hud.bFullscreen.onClick.Invoke();
			Assert.True(Screen.fullScreen);
			Assert.False(hud.bFullscreen.gameObject.activeSelf);
			Screen.fullScreen = false;
			Loop.Run(1);
			Assert.True(hud.bFullscreen.gameObject.activeSelf);
			Loop.Run(58.5f);
			// At the end of the round the clock reads 0:00, the game enters Results and the round
			// is marked finished.
			Assert.Equal(("0:00", GameState.Results, true), (hud.txtClock.text, Game.s.gameState, Poki.s.finishedRound));
		}

		[Fact]
		public void The_HUD_lets_the_player_choose_a_team_free_the_cursor_and_hide_the_team_info()
		{
			map(0);
			Loop.Frame();
			string chosen = null;
			// showChooseTeam opens the panel, and chooseTeam hands the team to the callback and
			// closes it.
			CanvasGame.s.showChooseTeam(team => chosen = team);
			Assert.True(CanvasGame.s.chooseTeamPanel.activeSelf);
			CanvasGame.s.chooseTeam("blue");
			Assert.Equal("blue", chosen);
			Assert.False(CanvasGame.s.chooseTeamPanel.activeSelf);
			Cursor.lockState = CursorLockMode.Locked;
			Cursor.visible = false;
			// Escape unlocks and shows the cursor.
			CanvasGame.s.userPressedEsc();
			Assert.True(Cursor.lockState == CursorLockMode.None && Cursor.visible);
			CanvasGame.s.showPanelTeamInfo(false);
			Assert.False(CanvasGame.s.panelTeamInfo.activeSelf);
		}

		[Theory]
		[InlineData(false, ArenaMode.TeamDeathMatch, "3,4,,,,")]
		[InlineData(false, ArenaMode.CaptureTheFlag, "3,4,5,6,,")]
		[InlineData(true, ArenaMode.TeamDeathMatch, ",,,,1,2")]
		public void The_HUD_scores_show_goals_in_soccer_else_kills_and_flags_in_capture_the_flag(bool soccer, ArenaMode mode, string shown)
		{
			Game.arenaMode = mode;
			map(0, soccer);
			Loop.Frame();
			// The six counters get 1 to 6 in the order red goals, blue goals, red kills, blue
			// kills, red flags, blue flags; the texts are joined as kills, flags, goals, so team
			// deathmatch shows "3,4,,,,".
			var g = Game.s;
			(g.teamRedGoals, g.teamBlueGoals, g.teamRedKills, g.teamBlueKills, g.teamRedFlags, g.teamBlueFlags) = (1, 2, 3, 4, 5, 6);
			g.updateTeamStats();
			var h = CanvasGame.s;
			Assert.Equal(shown, string.Join(",", new[] { h.txtKillsRed, h.txtKillsBlue, h.txtFlagsRed, h.txtFlagsBlue, h.txtGoalsRed, h.txtGoalsBlue }.Select(t => t.text)));
		}

		/// <summary>
		/// Returns the Text of the i-th slot of the red or blue team list.
		/// </summary>
		static Text slot(string team, int i) => GameObject.Find(team == "red" ? "RedTeam" : "BlueTeam").transform.GetChild(i).GetComponent<Text>();

		[Fact]
		public void Infotags_list_each_team_in_order_with_the_client_brighter_and_close_up_on_removal()
		{
			var bm = map(2);
			Loop.Run(1.1f);
			Assert.Equal("You\nKills: 0  Lvl: 1", slot("red", 0).text);
			// The client's slot reads "You" in the red colour doubled; bots fill the blue slots in
			// spawn order.
			Assert.Equal(GameData.s.settings.colorTeamRed * 2, slot("red", 0).color);
			Assert.Equal(GameData.s.settings.colorTeamBlue, slot("blue", 1).color);
			Assert.Equal(("Bot 1\nKills: 0  Lvl: 1", "Bot 2\nKills: 0  Lvl: 1"), (slot("blue", 0).text, slot("blue", 1).text));
			UnityEngine.Object.Destroy(bm.bots[0].gameObject);
			Loop.Frame();
			// Destroying the first bot moves the second up and empties the last slot.
			Assert.Equal(("Bot 2\nKills: 0  Lvl: 1", ""), (slot("blue", 0).text, slot("blue", 1).text));
		}

		[Fact]
		public void In_capture_the_flag_the_lists_show_flags_held_and_the_tags_count_flags()
		{
			Game.arenaMode = ArenaMode.CaptureTheFlag;
			var bm = map(1);
			Loop.Frame();
			bm.bots[0].curEntity.flagAttached = true;
			Loop.Run(2.1f);
			// In capture the flag the text adds flags, and a red flag icon shows on the slot of
			// the bot holding it but not the client's.
			Assert.Equal("Bot 1\nK: 0  F: 0  Lvl: 1", slot("blue", 0).text);
			Assert.Equal("FlagIconRed(Clone)", slot("blue", 0).transform.GetChild(0).name);
			Assert.True(slot("blue", 0).transform.GetChild(0).gameObject.activeSelf);
			Assert.False(slot("red", 0).transform.GetChild(0).gameObject.activeSelf);
		}

		[Fact]
		public void A_nametag_floats_over_each_other_player_in_team_colours_and_goes_with_it()
		{
			var bm = map(1);
			Loop.Frame();
			var bot = bm.bots[0];
			var head = bot.tf.Find("NametagPos");
			var name = head.GetComponentInChildren<Text>();
			// The bot's tag shows its name in blue over a background at alpha 0.15 and follows
			// NametagPos; the client has none.
			Assert.Equal("Bot 1", name.text);
			Assert.Equal(GameData.s.settings.colorTeamBlue, name.color);
			Assert.Equal(0.15f, head.GetComponentInChildren<Image>().color.a);
			Assert.Same(head, head.GetComponentInChildren<UIFollowObj>().followTF);
			Assert.Null(client.tf.Find("NametagPos").GetComponentInChildren<Text>());
			// The tag sits at the screen point of NametagPos and is destroyed with the bot.
			near(Camera.main.WorldToScreenPoint(head.position), name.transform.parent.position, 0.01f);
			UnityEngine.Object.Destroy(bot.gameObject);
			Loop.Frame();
			Assert.False(name);
		}

		[Fact]
		public void A_minion_joins_the_enemy_team_after_the_client()
		{
			map(0);
			Loop.Frame();
			var minion = new GameObject("minion");
			// The object is inactive while its components are added and activated afterwards.
			minion.SetActive(false);
			minion.AddComponent<PlayerEntity>();
			minion.AddComponent<Minion>();
			minion.SetActive(true);
			var player = minion.GetComponent<Player>();
			// Activation adds a Player named "Minion 2", tagged Minion, a bot and tracking the
			// player; its team becomes blue a frame later.
			Assert.Equal(("Minion 2", "Minion", true), (player.nickname, minion.tag, player.isBot));
			Assert.Same(player, minion.GetComponent<PlayerEntity>().player);
			Assert.True(minion.GetComponent<PlayerEntity>().isTrackingPlayer);
			Loop.Frame();
			Assert.Equal("blue", player.teamName);
		}

		[Fact]
		public void KillOnContact_makes_only_the_client_destroy_itself()
		{
			var bm = map(1);
			Loop.Frame();
			var killer = add<KillOnContact>();
			var botCollider = bm.bots[0].GetComponent<Collider>();
			// The bot's collider tagged Player is spared; only the client's contact kills, with
			// the suicide message.
			botCollider.tag = "Player";
			killer.SendMessage("OnCollisionEnter", new Collision(botCollider));
			Assert.True(bm.bots[0].curEntity.isAlive);
			var clientCollider = client.GetComponent<Collider>();
			clientCollider.tag = "Player";
			killer.SendMessage("OnCollisionEnter", new Collision(clientCollider));
			Assert.False(client.curEntity.isAlive);
			Assert.Equal("Commited Suicide!", info);
		}

		[Fact]
		public void DeathCol_kills_what_touches_or_enters_it_and_the_dead_come_back_at_their_spawn()
		{
			var bm = map(1);
			Loop.Frame();
			var death = add<DeathCol>();
			var part = Scenes.add<BoxCollider>(bm.bots[0].gameObject, "part");
			// A trigger from a child collider kills the bot that owns it, and a collision kills
			// the client.
			death.SendMessage("OnTriggerEnter", part);
			death.SendMessage("OnCollisionEnter", new Collision(client.GetComponent<Collider>()));
			Assert.False(bm.bots[0].curEntity.isAlive || client.curEntity.isAlive);
			Loop.Run(3.1f);
			// After 3.1 s the client is back with 100 health at the red spawn.
			Assert.Equal(100, client.curEntity.health);
			Assert.Equal(bm.redSpawnTF.position, client.tf.position);
		}

		[Fact]
		public void WallReverse_turns_the_client_and_bots_toward_its_point_at_speed_130()
		{
			var bm = map(1);
			Loop.Frame();
			var wall = add<WallReverse>();
			wall.pointAt = new GameObject("point").transform;
			// The point lies 100 across and 50 up, a distance of sqrt(12500), about 111.8; at
			// speed 130 the velocity's x is 130 × 100 / 111.8, about 116.3, with y left at 0.
			wall.pointAt.position = client.tf.position + new Vector3(100, 50, 0);
			wall.SendMessage("OnTriggerEnter", client.GetComponent<Collider>());
			near(new Vector3(130 * 100 / Mathf.Sqrt(12500), 0, 0), client.curEntity.rb.velocity);
			// The client now faces mostly along +X.
			Assert.True(client.tf.forward.x > 0.8f);
		}

		[Fact]
		public void Flagtag_draws_its_icon_over_a_far_flag_in_front_of_the_camera_during_battle()
		{
			add<Game>();
			var cam = mainCamera();
			var flag = add<Flagtag>("flag");
			flag.icon = new Texture2D(1, 1);
			flag.transform.position = Vector3.forward * 100;
			Loop.Frame();
			// Outside battle nothing is drawn; in battle the icon is drawn once, and only its rect
			// x of 640 is compared, to one decimal place.
			Assert.Empty(GUI.drawn);
			Game.s.gameState = GameState.Battle;
			Loop.Frame();
			Assert.Same(flag.icon, GUI.drawn.Single().texture);
			Assert.Equal(new Rect(640, 360 - 4 * 1.7320508f * 360 / 100 * 100 / 100, 22, 22).x, GUI.drawn[0].rect.x, 1);
			// With the camera 20 units from the flag, or past it at 200, nothing is drawn.
			cam.transform.position = Vector3.forward * 80;
			Loop.Frame();
			Assert.Empty(GUI.drawn);
			cam.transform.position = Vector3.forward * 200;
			Loop.Frame();
			Assert.Empty(GUI.drawn);
		}
	}
}
