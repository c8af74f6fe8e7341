/*
 * Spins its object by axisSpeed degrees per second each frame.
 */
using UnityEngine;

public class RotateObject: MonoBehaviour {
	public Vector3 axisSpeed;

	void Update(){
		transform.Rotate(axisSpeed*Time.deltaTime);
	}
}
