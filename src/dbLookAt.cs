/*
 * Turns this object to face the lookAtTF transform every frame.
 */
using UnityEngine;

public class dbLookAt : MonoBehaviour {
	public Transform lookAtTF;
	void Update() {
		transform.LookAt(lookAtTF);	
	}
}
