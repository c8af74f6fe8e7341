/*
 * Disables collisions at start for a rigidbody more than 150 × Game.qualityLevel away from the
 * main camera.
 */
using UnityEngine;
namespace Zalritor {
	public class CullRB : MonoBehaviour {
		
		// Use this for initialization
		void Start () {
			if (Vector3.Distance(transform.position, Camera.main.transform.position) > 150f * Game.qualityLevel) {
				GetComponent<Rigidbody>().detectCollisions = false;
			}
		}
	}
}
