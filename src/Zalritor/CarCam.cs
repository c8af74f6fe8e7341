using UnityEngine;

namespace Zalritor {
	/// <summary>
	/// The client's camera rig on its car: the main camera follows behind it, closer in the aimed view,
	/// sits in the cockpit in the cockpit view, and shakes on nearby impacts.
	/// </summary>
	public class CarCam : MonoBehaviour {
		public static bool viewModeCockpit, viewModeAimed;
		public float nearClip = 0.3f, dist = 12, aimedDist = 6, height = 4, maxShake = 1, shakeDecay = 0.9f;
		public bool shakeEnabled = true;
		float shake;

		void LateUpdate () {
			if (Game.s.cam != this || viewModeCockpit || !Camera.main) return;
			Transform camTF = Camera.main.transform;
			camTF.position = transform.position - transform.forward * (viewModeAimed ? aimedDist : dist) + Vector3.up * height + Game.getRndVector(shake);
			camTF.LookAt(transform.position + Vector3.up * height * 0.5f);
			shake *= shakeDecay;
		}//LateUpdate

		public void updateCockpitPos () {
			Transform cockpit = GetComponent<mgCar>().cockpit;
			Camera.main.transform.position = cockpit.position;
			Camera.main.transform.rotation = cockpit.rotation;
		}//updateCockpitPos

		public void shakeCam (float amount) {
			shake = Mathf.Min(Mathf.Max(shake, amount), maxShake);
		}//shakeCam
	}//CarCam
}//Zalritor
