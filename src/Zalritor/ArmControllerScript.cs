using UnityEngine;

namespace Zalritor {
	/// <summary>A soldier's arms and gun: the shot's speed and damage, and the muzzle flash of each shot.</summary>
	public class ArmControllerScript : MonoBehaviour {
		[System.Serializable]
		public class ShootSettingsData {
			public int bulletVelocity = 400;
			public float damage = 20;
		}//ShootSettingsData

		public ShootSettingsData ShootSettings = new ShootSettingsData();
		public GameObject muzzleFlash;

		public void showFire () {
			if (!muzzleFlash) return;
			muzzleFlash.SetActive(true);
			Invoke("hideMuzzleFlash", 0.05f);
		}//showFire

		void hideMuzzleFlash () {
			muzzleFlash.SetActive(false);
		}//hideMuzzleFlash
	}//ArmControllerScript
}//Zalritor
