/*
 * Runs the networked ball for a car soccer match: collisions record which player touched it last,
 * overall and per team, and FixedUpdate scores a goal once the ball passes ±goalZ on the z axis. A
 * goal parks the ball far above the field and credits the scorer through Game, BotManager or the
 * client's netPlayer. After scoreTimeDur seconds, resetGoalRound returns the ball to its start and
 * begins the next round. Ball state is shared over Photon: the touching client sends its velocity,
 * spin and position, other instances pass received state to updatePhysics, and FixedUpdate eases
 * toward it. The room property SoccarBallToucher names which instance sends that state.
 */
using System.Collections;
using UnityEngine;
using PhotonHashtable = ExitGames.Client.Photon.Hashtable;
using Zalritor;

namespace Zalritor {
[RequireComponent(typeof(AudioSource))]
[RequireComponent(typeof(Rigidbody))]
[RequireComponent(typeof(SphereCollider))]
public class SoccarBall : MonoBehaviour {
	/// <summary>
	/// Set in Awake, so the last ball to wake becomes the shared instance.
	/// </summary>
	public static SoccarBall s;
	public GameObject[] explodePrefabs;
	public AudioClip[] bounceSounds;
	public Transform tf { get; private set; }
	public SphereCollider col { get; private set; }
	public Vector3 hitGoalPos { get; private set; }
	public Vector3 futureBouncePos { get; private set; }
	public Player lastTouchedBy { get; set; }
	private AudioSource asrc;
	private float hitGoalTime;
	private Player lastTouchedByRed;
	private Player lastTouchedByBlue;
	public Rigidbody rb { get; private set; }
	private Vector3 startPos;
	private bool lastTouchedByBot;
	private bool invokingResetGoalRound;
	public float scoreTimeDur = 5f;
	public float goalZ = 209f; //170 is edge of field
	public bool inGoalMode { get; private set; }
	private int cRound;
	private float timeOfClientTouchReport;
	public float lerpRate = 1f;
	public event System.Action onGoal = () => {};
	public event System.Action onNextRound = () => {};
	private int cFixedUpdate;

	void Awake() {
		s = this;
		asrc = GetComponent<AudioSource>();
		rb = GetComponent<Rigidbody>();
		tf = transform;
		col = GetComponent<SphereCollider>();
		// Recorded once here; resetGoalRound puts the ball back at this position each round.
		startPos = tf.position;
	}

	public void hitClosestGoal() {
		// Ball at z 0 or beyond counts as near the Blue goal and negative z as near the Red goal,
		// matching the ±goalZ checks in FixedUpdate.
		if (tf.position.z >= 0) {
			hitGoal(TeamName.Blue);
		}
		else {
			hitGoal(TeamName.Red);
		}
	}

	public void hitGoal(TeamName goalColor, Vector3? goalPos = null) 
	{	
		//if results mode, don't hit goal
		print("hitGoal: "+goalColor);
		print("Game.s.gameState="+Game.s.gameState);
		if (Game.s.gameState == GameState.Results) {
			return;
		}
		//if already in goal mode, don't hit goal
		print("inGoalMode="+inGoalMode);
		// Together with the Results check, this makes a goal count at most once per round:
		// inGoalMode stays true until resetGoalRound clears it.
		if (inGoalMode) {
			return;
		}
		if (goalPos == null) {
			goalPos = tf.position;
		}
		hitGoalPos = goalPos.Value;

		inGoalMode = true;
		startInvokeResetGoalRound();
		onGoal();

		hitGoalTime = Time.time;
		print("EXPLODE!  hitGoal: "+goalColor);
		// Spawned before lockBall moves the ball away, so the explosion appears where the ball
		// was, not at a passed goalPos.
		Instantiate(explodePrefabs[0], tf.position, Quaternion.identity);
		if (Game.isSinglePlayer) {
			Game.s.startGameState(GameState.GoalWon);
		}
		else {
			// goalColor picks which team's last toucher is credited, e.g. a Red goal credits
			// lastTouchedByRed.
			Player goalScorer = goalColor==TeamName.Red ? lastTouchedByRed:lastTouchedByBlue;
			if (goalScorer && goalScorer.isBot) {
				BotManager.s.goalWon(goalScorer.curEntity);
			}
			else if (BotManager.s.isActive && goalScorer==null) {
				// With bots active and no toucher recorded for that team, the goal goes to the
				// local client's team.
				Game.s.addTeamGoal(Game.s.client.teamNameEnum, null);
			}
			else if (goalScorer == null || goalScorer != null && !goalScorer.isClient) {
				if (lastTouchedBy && lastTouchedBy.isClient) {
					Game.s.client.netPlayer.goalLose();
				}
			}
			else if(goalScorer && goalScorer.isClient) {	
				Game.s.client.netPlayer.goalWon();
			}
		}

		// Runs after scoring so the ball stays out of play until resetGoalRound.
		lockBall();
	}
    /// <summary>
    /// Parks the ball 1000 units up with zero velocity and makes it kinematic so physics leaves it
    /// there until resetGoalRound clears isKinematic.
    /// </summary>
    void lockBall() {
        rb.velocity = Vector3.zero;
        tf.position = Vector3.up * 1000f;
		rb.position = tf.position;
        rb.isKinematic = true;
    }

	public void startInvokeResetGoalRound() 
	{
		// The flag stops a second call from queueing another reset while one is pending;
		// resetGoalRound clears it.
		if (!invokingResetGoalRound) {
			invokingResetGoalRound = true;
			print("invokingResetGoalRound in: "+scoreTimeDur+" secs");
			Invoke("resetGoalRound", scoreTimeDur);
		}
		else {
			print("Already invokingResetGoalRound");
		}
	}

	public void resetGoalRound() { 
		cRound++;
		print("SoccarBall: resetGoalRound! "+cRound);
		invokingResetGoalRound = false;
		inGoalMode = false;
		rb.isKinematic = false;
		tf.position = startPos;
		rb.velocity = Vector3.zero;
		rb.angularVelocity = Vector3.zero;
		lastTouchedBy = null;
		lastTouchedByBlue = null;
		lastTouchedByRed = null;

		if (Game.s.hasClient) {
			Game.s.client.drivingCar.beginNextSoccarRound();
			foreach(Player bot in BotManager.s.bots) {
				bot.drivingCar.beginNextSoccarRound();	
			}
		}
		print("Game.s.otherPlayers.Count = "+Game.s.otherPlayers.Count);
		//if the round has already happened once OR single player, THEN GO!
		if (cRound > 1 || Game.isSinglePlayer || (PhotonNetwork.room != null && PhotonNetwork.room.PlayerCount == 1)) {
			// cRound counts resets, so in a room with other players the first reset returns the
			// ball without starting the countdown; later resets, single player or a lone room
			// player start it.
			GameManager.s.startCountdownToNextCarRound();
		}

		onNextRound();
	}

	void OnCollisionExit(Collision collision) {
		// Bots read futureBouncePos, so the trajectory is recomputed each time the ball leaves a
		// contact.
		if (BotManager.s.isActive) {
			predictBall(5f);
		}

		var otherRb = collision.rigidbody;
		var impactVel = collision.relativeVelocity;
		// Impact speed maps to 0..1 over 0..100; e.g. speed 60 gives volume 0.6, and with five
		// clips n = round(4 × 0.6) = 2. Below speed 20 no sound plays.
		var volume = Mathf.Clamp01(impactVel.magnitude/100f);
		if (volume >= 0.2) {
			//0 to n-1
			var n = Mathf.RoundToInt((bounceSounds.Length-1) * volume);
			asrc.PlayOneShot(bounceSounds[n], volume);
		}
		Player player = null;
		if (otherRb) {
			// Any collider with a rigidbody is treated as a vehicle carrying PlayerEntity; static
			// geometry has no rigidbody and is skipped.
			player = otherRb.GetComponent<PlayerEntity>().player;
			//otherRb is not null and is a vehicle
			if (player.isClient) {
				lastTouchedBy = player;
				reportClientTouch();
			}
			else if (player.isBot) {
				reportBotTouch(player);
			}
		}
	}

	public void reportBotTouch(Player bot) {
        assignToucher(bot);
	}

	public void clientBulletHit() {
		reportClientTouch();
	}

	public void reportClientTouch() {
		timeOfClientTouchReport = Time.time;
		assignToucher(Game.s.client);
		if (!Game.isSinglePlayer) {
			Game.s.client.netPlayer.touchBall(rb.velocity, rb.angularVelocity, rb.position);
		}
	}

	public void assignToucher(Player touchedBy) {
        lastTouchedBy = touchedBy;

		if (touchedBy.teamNameEnum == TeamName.Red) {
			lastTouchedByRed = touchedBy;
		}
		else if (touchedBy.teamNameEnum == TeamName.Blue) {
			lastTouchedByBlue = touchedBy;
		}
		lastTouchedByBot = lastTouchedBy.isBot;
		//record in room properties if masterclient changed the ball
		if (PhotonNetwork.isMasterClient &&
			PhotonNetwork.room.CustomProperties["SoccarBallToucher"] != null) {
			// Reached only on the master client, and only once the room already holds this key.
			GameManager.s.setMyRoomProp("SoccarBallToucher", touchedBy.photonID);
		}
	}

	//http://answers.unity3d.com/questions/15420/unity-3d-trajectory-prediction-bouncing.html
	Vector3 predictBall(float projectTime, int skipFrames=4) {
		// Simulates every skipFrames fixed frames; e.g. fixedDeltaTime 0.02 and skipFrames 4 give
		// 0.08 s steps, so 5 s is about 62 steps.
		float stepSize = Time.fixedDeltaTime * skipFrames;
		if (projectTime < stepSize/2) {
			db.p("projectTime is not greater than stepSize/2 : "+(stepSize / 2));
			return rb.position;
		}
		int steps = Mathf.RoundToInt(projectTime / stepSize);
		var pos = rb.position;
		var lastPos = pos;
		var vel = rb.velocity;
		var drag = rb.drag;
		for (int s = 0; s < steps; s++) {
			vel += Physics.gravity * stepSize;
			vel *= 1f - (stepSize * drag);
			pos += vel * stepSize;
			// Keeps the simulated centre at least one radius above y 0, as stayAboveGround does
			// for the real ball.
			if (pos.y < col.radius) {
				pos = pos.newY(col.radius);
			}
			RaycastHit rayHit;
			float moveMag = (lastPos - pos).magnitude;
			// Sphere-casts from the previous to the new position against the Ground and Default
			// layers; the first hit becomes futureBouncePos and ends the prediction.
			if (Physics.SphereCast(new Ray(lastPos, (pos - lastPos).normalized), col.radius,
				out rayHit, moveMag, 1 << LayerMask.NameToLayer("Ground") | 1 << LayerMask.NameToLayer("Default"))) {
				vel = Vector3.Reflect (vel, rayHit.normal);
				futureBouncePos = rayHit.point;
				break;
			}
			lastPos = pos;
		}
		return pos;
	}
	
	void stayAboveGround() { //IE if below threshold
		if (rb.position.y < col.radius) {
			rb.position = rb.position.newY(col.radius);
		}
	}

	public void updatePhysics(Vector3 vel, Vector3 angVel, Vector3 pos, float latency) {
		// Remote state is ignored for one second after the local client touched the ball so its
		// own hit isn't overwritten; clearing updatePos also stops any easing in progress.
		if (Time.time - timeOfClientTouchReport < 1f) {
			updatePos = Vector3.zero;
			return;
		}
		rb.velocity = vel;
		rb.angularVelocity = angVel;
		updatePos = pos;
	}
	/// <summary>
	/// Target for FixedUpdate easing; Vector3.zero means no target.
	/// </summary>
	Vector3 updatePos = Vector3.zero;
	void FixedUpdate() {
		if (Game.s.gameState != GameState.Battle) {
			return;
		}

		//do some out-of-order updates so it's less obviously broken
		if (updatePos != Vector3.zero) {
			var tdiff = updatePos - rb.position;
			// Targets more than 100 units away snap; closer ones ease in, e.g. lerpRate 1 at a
			// 0.02 s step closes 2% of the gap per step.
			if (tdiff.magnitude > 100) {
				db.p("forcing pos");
				rb.position = updatePos;
			}
			else {
				rb.position = Vector3.Lerp(rb.position, updatePos, lerpRate * Time.fixedDeltaTime);
			}
		}
		
		cFixedUpdate++;
		// Every 10th fixed step, unless a bot touched last, the room's SoccarBallToucher decides
		// who sends ball state; an ID of 0 is skipped.
		if (!lastTouchedByBot && (cFixedUpdate % 10 == 0) && 
			PhotonNetwork.room != null && 
			PhotonNetwork.room.CustomProperties["SoccarBallToucher"] != null) {
			var toucherPhotonID = (int)PhotonNetwork.room.CustomProperties["SoccarBallToucher"];
			
			if (toucherPhotonID != 0) { //we are not the initial master
				// This instance is the toucher: it stops following remote state and sends its own
				// velocity, spin and position to the others.
				if (toucherPhotonID == Game.s.client.photonID) {
					//do own update
					updatePos = Vector3.zero;
					Game.s.client.netPlayer.photonView.RPC("RPCUpdateBallAccordingToMasterToucher", PhotonTargets.Others, rb.velocity, rb.angularVelocity, rb.position);					
				}
				else {
					var p = Game.s.getPlayerWithPhotonID(toucherPhotonID);
					if (p == null) {
						db.p("toucherPhotonID doesn't exist:"+toucherPhotonID);
					}
					else if (p != lastTouchedBy) {
						// Aligns the local touch records with the toucher named by the room.
						assignToucher(p);
					}
				}
			}
		}

		stayAboveGround();
		var pos = tf.position;
		 // Past -goalZ is the Red goal, past +goalZ the Blue; when a remote human touched last,
		 // this instance does not score it.
		 if (pos.z <= -goalZ) { //GK
			if (lastTouchedBy != null && !lastTouchedBy.isBot && !lastTouchedBy.isClient) {
				return;
			}
			hitGoal(TeamName.Red);
		}
		else if (tf.position.z >= goalZ) {
			if (lastTouchedBy != null && !lastTouchedBy.isBot && !lastTouchedBy.isClient) {
				return;
			}
			hitGoal(TeamName.Blue);
		}
	}
}
}
