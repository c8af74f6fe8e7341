using UnityEngine;

namespace Zalritor {
	/// <summary>A car, tank or jet that a player drives.</summary>
	public class mgCar : PlayerEntity {
		[System.Serializable]
		public class JetParams {
			public bool cockpitEnabled;
		}//JetParams

		public CarType carType;
		public JetParams jetParams = new JetParams();
		public Transform cockpit;
		public bool isTank;
		[HideInInspector] public bool isRaceBot;
		public float turboJuice = 100, armorCoef = 1;
		[HideInInspector] public HitInfo recentHitInfo;

		public void ejectPlayer () {
			if (player) player.drivingCar = null;
		}//ejectPlayer

		/// <summary>Back to the spawn point, at rest, for the next soccer round.</summary>
		public void beginNextSoccarRound () {
			if (spawnTF) initPos(spawnTF);
		}//beginNextSoccarRound

		public void assignRecentHitInfo (Vector3 relPos, Vector3 vel) {
			recentHitInfo = new HitInfo(relPos, vel);
		}//assignRecentHitInfo
	}//mgCar
}//Zalritor
