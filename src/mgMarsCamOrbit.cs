/*
 * Flies a camera along a fixed diagonal while aiming at the origin. It speeds up while z is
 * negative, then damps, sets readyForLogo past z = 10, and spins the planet.
 */
using UnityEngine;

class mgMarsCamOrbit : MonoBehaviour {
	public GameObject mars;
	public GameObject flare;
	[HideInInspector]
	public bool readyForLogo = false;
	Transform tf;
	float vel = 0.0f;

	void Start () {
		tf = transform;
	}
	
	void FixedUpdate () {
		Vector3 curPos = tf.position;
		if (curPos.z < 0) {
			vel += 0.0004f;
		} else {
			if (tf.position.z > 10) {
				readyForLogo = true;
			}
			vel *= 0.98f;
		}
		tf.LookAt(Vector3.zero);
		tf.Translate(vel, 0, vel*4, Space.World);
		mars.transform.RotateAroundLocal(new Vector3(0, 1, 0), 0.1f * Time.deltaTime);
	}
}
