/*
 * Plays soccer rounds on a map with a shared ball and checks scoring, round resets and touch
 * handling. The soccer helper builds the map and runs 3.1 s, so the countdown is over and the
 * battle is running. touch fakes the end of a contact between the ball and a player's collider at
 * a chosen speed. shootBallTo places the ball and runs one frame, so the ball's goal check sees
 * the new spot. Tests read the ball through its static instance and the scores through Game.s.
 */
using UnityEngine;
using Xunit;

namespace Zalritor.Tests
{
	public class SoccerTests : World
	{
		/// <summary>
		/// Reads the static instance on every access, so it always gives the ball of the current
		/// map.
		/// </summary>
		static SoccarBall ball => SoccarBall.s;

		/// <summary>A soccer map in its battle, with one bot.</summary>
		BotManager soccer(bool single = false, int bots = 1)
		{
			var bm = map(bots, soccer: true, single: single);
			// 3.1 s is enough for the countdown, as the reset test shows the state moving from
			// Countdown to Battle within that time.
			Loop.Run(3.1f);
			return bm;
		}

		/// <summary>
		/// Sends OnCollisionExit with the player's collider and a relative velocity of speed along
		/// +z, the same message a real contact ending delivers.
		/// </summary>
		static void touch(Player p, float speed = 0) => ball.SendMessage("OnCollisionExit", new Collision(p.GetComponent<Collider>(), Vector3.forward * speed));

		static void shootBallTo(float z)
		{
			ball.rb.position = new Vector3(0, 1, z);
			Loop.Frame();
		}

		[Fact]
		public void A_ball_past_the_goal_line_nobody_touched_scores_for_the_clients_team_while_bots_play()
		{
			soccer();
			// z 210 is past a goal line; with no toucher the goal goes to red, the client's team,
			// and the ball is parked kinematic at y 1000.
			shootBallTo(210);
			Assert.Equal((1, 0), (Game.s.teamRedGoals, Game.s.teamBlueGoals));
			Assert.True(ball.inGoalMode && ball.rb.isKinematic);
			Assert.Equal(1000, ball.tf.position.y);
			Assert.True(GameObject.Find("GoalBlast(Clone)"));
		}

		[Fact]
		public void A_bot_that_touched_last_scores_its_goal()
		{
			var bot = soccer().bots[0];
			// The bot touched the ball last, so its goal count and blue's score go up.
			touch(bot);
			shootBallTo(210);
			Assert.Equal((1, 1), (bot.goalsWon, Game.s.teamBlueGoals));
		}

		[Fact]
		public void The_client_scores_into_the_enemy_goal_and_gives_away_an_own_goal()
		{
			soccer(bots: 0);
			touch(client);
			// z -210 is the goal that red scores into, so z 210 is then the client's own goal.
			shootBallTo(-210);
			Assert.Equal((1, 1), (client.goalsWon, Game.s.teamRedGoals));
			Assert.Equal("You Scored! +1 red Team!", CanvasGame.s.tInfoCenter.text);
			// 5.1 s waits out the goal reset before the second shot.
			Loop.Run(5.1f);
			touch(client);
			shootBallTo(210);
			Assert.Equal((1, 1), (client.goalsWon, Game.s.teamBlueGoals));
			Assert.Equal("Own Goal! +1 blue Team!", CanvasGame.s.tInfoCenter.text);
		}

		[Fact]
		public void After_a_goal_the_round_resets_ball_and_cars_and_counts_down_to_the_next()
		{
			var bot = soccer(single: true).bots[0];
			// Moving the client off its spot checks that the reset puts it back at (0, 0, -100).
			client.tf.position += Vector3.right * 10;
			shootBallTo(210);
			Assert.Equal(GameState.GoalWon, Game.s.gameState);
			Loop.Run(5.1f);
			Assert.Equal(Vector3.up, ball.tf.position);
			Assert.False(ball.rb.isKinematic || ball.inGoalMode);
			Assert.Equal(new Vector3(0, 0, -100), client.tf.position);
			near(new Vector3(0, 0, 100), bot.tf.position, 3);
			Assert.Equal(GameState.Countdown, Game.s.gameState);
			Loop.Run(3.1f);
			Assert.Equal(GameState.Battle, Game.s.gameState);
		}

		[Fact]
		public void A_touch_bounces_by_speed_records_the_toucher_in_the_room_and_holds_off_remote_updates_for_a_second()
		{
			// Connecting first gives a room whose properties record the toucher, with an initial
			// value of 0.
			PhotonNetwork.ConnectUsingSettings("1.0");
			Loop.Run(0.1f);
			soccer();
			Assert.Equal(0, PhotonNetwork.room.CustomProperties["SoccarBallToucher"]);
			var audio = ball.GetComponent<AudioSource>();
			// Speed 10 is too soft for a sound, while speed 100 plays bounceSounds[1].
			touch(client, 10);
			Assert.Empty(audio.played);
			touch(client, 100);
			Assert.Equal(ball.bounceSounds[1], audio.played[0]);
			Assert.Same(client, ball.lastTouchedBy);
			Assert.Equal(client.photonID, PhotonNetwork.room.CustomProperties["SoccarBallToucher"]);
			// Within a second of the local touch, remote physics updates are ignored and the
			// velocity stays zero; after 1.1 s the same update applies.
			ball.updatePhysics(Vector3.right, Vector3.zero, new Vector3(0, 1, 50), 0);
			Assert.Equal(Vector3.zero, ball.rb.velocity);
			Loop.Run(1.1f);
			ball.updatePhysics(Vector3.right, Vector3.zero, new Vector3(0, 1, 50), 0);
			Assert.Equal(Vector3.right, ball.rb.velocity);
			Loop.Frame();
			Assert.True(ball.rb.position.z > 0.5f);
			var remote = BotManager.s.spawnBot(1, "red");
			remote.isBot = false;
			// Setting the room property to a remote player's id must change lastTouchedBy within
			// 0.3 s.
			GameManager.s.setMyRoomProp("SoccarBallToucher", remote.photonID);
			Loop.Run(0.3f);
			Assert.Same(remote, ball.lastTouchedBy);
		}

		[Fact]
		public void While_bots_play_a_bounce_predicts_where_the_ball_lands_next()
		{
			soccer();
			var ground = add<BoxCollider>("ground");
			ground.gameObject.layer = LayerMask.NameToLayer("Ground");
			ground.size = new Vector3(100, 1, 100);
			ground.transform.position = new Vector3(0, -0.5f, 0);
			ball.rb.velocity = new Vector3(0, 5, 10);
			// A bounce off the Ground layer with velocity (0, 5, 10) must predict a landing at y
			// 0; the 8 to 14 range brackets a simple projectile estimate of about 1.02 s aloft
			// under 9.81 gravity, which carries the ball roughly 10.2 forward.
			ball.SendMessage("OnCollisionExit", new Collision(ground));
			Assert.Equal(0, ball.futureBouncePos.y, 3);
			Assert.InRange(ball.futureBouncePos.z, 8, 14);
		}

		[Fact]
		public void Goal_rules_z_0_is_blue_one_goal_a_round_and_a_remote_players_touch_ignores_the_lines()
		{
			var bm = soccer();
			var bot = bm.bots[0];
			touch(bot);
			ball.rb.position = new Vector3(0, 1, 0);
			// With the ball at z 0 the closest goal goes to blue, and the following hitGoal for
			// red must be ignored because a round takes only one goal.
			ball.hitClosestGoal();
			ball.hitGoal(TeamName.Red);
			Assert.Equal((1, 1, 0), (bot.goalsWon, Game.s.teamBlueGoals, Game.s.teamRedGoals));
			// 8.1 s waits out the reset and the next countdown.
			Loop.Run(8.1f);
			var remote = bm.spawnBot(1, "red");
			remote.isBot = false;
			ball.lastTouchedBy = remote;
			// A last touch by a remote player who is not a bot must keep the goal line from
			// triggering locally.
			shootBallTo(210);
			Assert.False(ball.inGoalMode);
		}

		[Fact]
		public void The_ball_stays_above_the_ground()
		{
			soccer();
			ball.rb.position = new Vector3(0, -3, 0);
			Loop.Frame();
			// A ball pushed below the ground must be raised to rest on it, with its centre at the
			// collider radius.
			Assert.Equal(ball.col.radius, ball.rb.position.y);
		}
	}
}
