using UnityEngine;

namespace Zalritor {
	/// <summary>A soldier: it drops in by parachute over its team's base, and its arms serve its gun.</summary>
	public class mgSoldier : MonoBehaviour {
		[HideInInspector] public Player player;
		public float parachuteHeight = 40, parachuteSpeed = 5;
		ArmControllerScript arms;
		float landY;
		bool isParachuting;

		void Awake () {
			arms = GetComponentInChildren<ArmControllerScript>(true);
			foreach (mgGun gun in GetComponentsInChildren<mgGun>(true)) gun.curArmControllerScript = arms;
		}//Awake

		public void parachuteSpawn () {
			Transform spawnTF = player.teamName == "blue" ? BotManager.s.blueSpawnTF : BotManager.s.redSpawnTF;
			player.curEntity.spawnTF = spawnTF;
			landY = spawnTF.position.y;
			transform.position = spawnTF.position + Vector3.up * parachuteHeight;
			isParachuting = true;
		}//parachuteSpawn

		void FixedUpdate () {
			if (!isParachuting) return;
			transform.position = transform.position.newY(Mathf.Max(landY, transform.position.y - parachuteSpeed * Time.deltaTime));
			isParachuting = transform.position.y > landY;
		}//FixedUpdate

		/// <summary>The arms dip while the gun reloads, for the two seconds a reload takes.</summary>
		public void reloadGunAnim () {
			if (!arms) return;
			arms.transform.localRotation = Quaternion.Euler(40, 0, 0);
			Invoke("endReloadGunAnim", 2);
		}//reloadGunAnim

		void endReloadGunAnim () {
			arms.transform.localRotation = Quaternion.identity;
		}//endReloadGunAnim
	}//mgSoldier
}//Zalritor
