/*
 * Applies impulse dir at an offset point every physics step, pushing and spinning the body.
 */
using UnityEngine;


public class testForce : MonoBehaviour {
	public Vector3 dir;
	public Vector3 offset;

	void Start(){
	}

	void FixedUpdate(){
		GetComponent<Rigidbody>().AddForceAtPosition(dir,transform.position+offset, ForceMode.Impulse);
	}
}
