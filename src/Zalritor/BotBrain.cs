using UnityEngine;

namespace Zalritor {
	/// <summary>
	/// A bot's mind: whom it goes after, how angry it is and how well it shoots. Each physics step it
	/// drives its entity toward its target and holds off at keepDist.
	/// </summary>
	public class BotBrain : MonoBehaviour {
		[HideInInspector] public int id;
		[HideInInspector] public float speedCoef = 1;
		public Transform targetBuilding, target;
		public float anger, minAnger = 3, fireDist = 150, badAim = 1, bulletVelocityCoef = 1;
		public int shootPlayerFreq = 10;
		public bool onlyShootInViewOfClient;
		public float maxSpeed = 20, keepDist = 20, turnRate = 0.1f;
		PlayerEntity entity;

		void Awake () {
			entity = GetComponent<PlayerEntity>();
		}//Awake

		/// <summary>Goes after the nearest enemy still in play.</summary>
		public void intendTargetVictim () {
			Player victim = null;
			float closest = Mathf.Infinity;
			foreach (Player p in entity.player.getTeamEnemies()) {
				if (!p.isActive) continue;
				float d = Vector3.Distance(p.tf.position, entity.tf.position);
				if (d < closest) {
					closest = d;
					victim = p;
				}
			}
			setTarget(victim);
		}//intendTargetVictim

		/// <summary>Goes after the client, and stays at least permaAnger angry.</summary>
		public void intendTargetClient (float permaAnger) {
			minAnger = Mathf.Max(minAnger, permaAnger);
			setTarget(Game.s.client);
		}//intendTargetClient

		void setTarget (Player p) {
			target = p ? p.tf : null;
			entity.isTrackingPlayer = p && p.isClient;
		}//setTarget

		public void fixStepBot () {
			if (!entity.isAlive || !entity.rb) return;
			if (!target && !targetBuilding) intendTargetVictim();
			Transform goal = targetBuilding ? targetBuilding : target;
			if (!goal) return;
			Vector3 toGoal = (goal.position - entity.tf.position).ClampY0();
			if (toGoal.magnitude > keepDist) {
				entity.tf.rotation = Quaternion.Slerp(entity.tf.rotation, Quaternion.LookRotation(toGoal), turnRate);
				entity.rb.velocity = entity.tf.forward * maxSpeed * entity.throttleCoef * speedCoef;
			}
			else entity.rb.velocity *= 0.9f;
		}//fixStepBot
	}//BotBrain
}//Zalritor
