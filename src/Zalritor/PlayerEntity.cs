using UnityEngine;

namespace Zalritor {
	/// <summary>
	/// What a player plays with (a car, a soldier or a minion): its body, health and gun stats. It dies
	/// at zero health and comes back at its spawn point respawnSecs later.
	/// </summary>
	public class PlayerEntity : MonoBehaviour {
		public enum InjuryCause { Suicide, Shot }

		[HideInInspector] public Player player;
		[HideInInspector] public Transform tf, spawnTF;
		[HideInInspector] public Rigidbody rb;
		[HideInInspector] public BotBrain botBrain;
		[HideInInspector] public Collider[] colliders;
		public CarCam carCam;
		public float maxHealth = 100, health = 100, respawnSecs = 3;
		[HideInInspector] public bool isAlive = true, flagAttached, isTrackingPlayer, insideUnderwaterTunnel;
		public bool isPickUp, isSpawnProtectable = true, showTeammateProtected = true;
		public float baseShootDelay = 0.2f, gunRechargeUpgrade, damageUpgrade, shootingRangeAngle = 30, throttleCoef = 1;
		[HideInInspector] public int curPathNum;

		public bool isVehicle => this is mgCar;
		public float curVelocityMag => rb ? rb.velocity.magnitude : 0;

		void Awake () {
			init();
		}//Awake

		/// <summary>Finds the entity's parts; calling it again is harmless.</summary>
		public void init () {
			tf = transform;
			rb = GetComponent<Rigidbody>();
			botBrain = GetComponent<BotBrain>();
			if (!carCam) carCam = GetComponent<CarCam>();
			colliders = GetComponentsInChildren<Collider>(true);
		}//init

		public void insertPlayer (Player p) {
			player = p;
		}//insertPlayer

		public void assignTarget (GameObject go) {
			if (botBrain) botBrain.target = go.transform;
			isTrackingPlayer = Game.s.client && go == Game.s.client.gameObject;
		}//assignTarget

		public void addHealth (float amount, InjuryCause cause) {
			if (!isAlive) return;
			health = Mathf.Clamp(health + amount, 0, maxHealth);
			if (health > 0) return;
			isAlive = false;
			flagAttached = false;
			Invoke("respawn", respawnSecs);
		}//addHealth

		void respawn () {
			health = maxHealth;
			isAlive = true;
			if (spawnTF) initPos(spawnTF);
		}//respawn

		/// <summary>Places the entity at the spawn point, at rest; it comes back there after dying.</summary>
		public void initPos (Transform spawnTF) {
			this.spawnTF = spawnTF;
			tf.position = spawnTF.position;
			tf.rotation = spawnTF.rotation;
			if (rb) rb.velocity = rb.angularVelocity = Vector3.zero;
		}//initPos

		/// <summary>A kill is worth 10 XP per level of the killed player, scaled by earnXPcoef.</summary>
		public int getXPEarnedForKill (PlayerEntity killed) {
			return Mathf.RoundToInt(10 * killed.player.curLevel * GameData.s.settings.earnXPcoef);
		}//getXPEarnedForKill

		/// <summary>Pushes the body part that was hit, at the hit's point.</summary>
		public void bulletForce (Vector3 force, Vector3 relPos, Collider col) {
			Rigidbody body = col.attachedRigidbody ? col.attachedRigidbody : rb;
			body.AddForceAtPosition(force, body.position + relPos, ForceMode.Impulse);
		}//bulletForce
	}//PlayerEntity
}//Zalritor
