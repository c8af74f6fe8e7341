using UnityEngine;

namespace Zalritor {
	/// <summary>A turret: its aim dummy is what the gun turns, and its barrel kicks back on each shot.</summary>
	public class GunTurret : MonoBehaviour {
		public Transform aimDummyTF, barrelTF;
		public float recoilDist = 0.3f, recoilReturn = 0.2f;
		Vector3 barrelPos;

		void Awake () {
			if (barrelTF) barrelPos = barrelTF.localPosition;
		}//Awake

		public void recoilTurret () {
			if (barrelTF) barrelTF.localPosition = barrelPos - Vector3.forward * recoilDist;
		}//recoilTurret

		void Update () {
			if (barrelTF) barrelTF.localPosition = Vector3.Lerp(barrelTF.localPosition, barrelPos, recoilReturn);
		}//Update
	}//GunTurret
}//Zalritor
