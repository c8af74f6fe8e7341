/*
 * Each physics step moves the camera toward a spot behind and above the moving target, then turns
 * it partway toward an aim point ahead of it.
 */
using UnityEngine;

public class CamFollow : MonoBehaviour {
	public Transform target;
	public Rigidbody targetRB;
	
	private Transform tf;
	
	[SerializeField]
	private float dbTimeScale = 1;
	
	public float rbVelInfluence = 0.5f;
	
	public Vector3 localAimOffset = Vector3.forward;
	
	[SerializeField]private float lookRate = 0.2f;
	[SerializeField]private float lookWorldUp = 2;
	[SerializeField]
	private float dist = 4;
	[SerializeField]
	private float height = 4;
	[SerializeField]
	private float speed = 1;

	
	// Use this for initialization
	void Start () {
		tf = transform;		
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	void FixedUpdate() {
		Vector3 vel = targetRB.velocity.normalized;
		// Lerp clamps speed to 0..1, so the default of 1 jumps straight to the goal position with
		// no smoothing.
		tf.position = Vector3.Lerp(tf.position, target.position - vel * dist + Vector3.up*height, speed);
		
		Quaternion curQuat = tf.rotation;
		Vector3 lookDir = target.TransformVector(localAimOffset.ClampY0()) + Vector3.up * lookWorldUp;
		lookDir += targetRB.velocity * lookDir.magnitude * rbVelInfluence;
		tf.LookAt(target.position + lookDir);
		// LookAt sets the full rotation, and the Slerp then keeps only lookRate of that turn from
		// the previous rotation.
		tf.rotation = Quaternion.Slerp(curQuat, tf.rotation, lookRate);
	}
	
}
