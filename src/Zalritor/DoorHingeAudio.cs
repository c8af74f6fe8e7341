/*
 * Plays a door-hinge sound when the hinged body collides, choosing the clip and volume from the
 * hinge's angular speed.
 */
using UnityEngine;
namespace Zalritor {
	[RequireComponent(typeof(HingeJoint))]
	public class DoorHingeAudio : MonoBehaviour {
		
		HingeJoint hinge;
		int totalClips;
		AudioSource asrc;
		float minVel = 10, maxVel = 800;

		void Awake() {
			// Start reads Game.s, so the component removes itself when that is missing.
			if (Game.s == null) {
				Destroy(this);
			}
		}

		// Use this for initialization
		void Start () {
			hinge = GetComponent<HingeJoint>();
			totalClips = Game.s.gaudio.doorHingeClips.Length;
			asrc = gameObject.AddComponent<AudioSource>();
			asrc.playOnAwake = false;
			asrc.dopplerLevel = 0;
			asrc.spatialBlend = 1;
			asrc.rolloffMode = AudioRolloffMode.Logarithmic;
			asrc.minDistance = 0.1f;
			asrc.maxDistance = 13;
			
		}
		
		void OnCollisionEnter(Collision collision) {
			if (!asrc) {
				return;
			}
			if (asrc.isPlaying && asrc.time < 0.3f) {
				return;
			}
			// Speed is clamped to 10..800, so only speeds above 10 play; e.g. 400 gives 0.5, clip
			// index floor(0.5×(n−1)) and volume 5.
			float sp = Mathf.Clamp(Mathf.Abs(hinge.velocity), minVel, maxVel);
			if (sp > minVel) {
				float zerOne = sp/ maxVel;
				asrc.PlayOneShot(Game.s.gaudio.doorHingeClips[Mathf.FloorToInt(zerOne*(totalClips-1))], 10 * Mathf.Clamp01(zerOne));
			}
		}
		
	}
}
