/*
 * Moves the main camera, not this object, toward a point behind the target along its velocity
 * direction and above it, then eases the camera's facing toward a point offset from the target.
 */
using UnityEngine;

public class CamFollowMe : MonoBehaviour
{		
	public Transform target;
	public Rigidbody targetRB;

	public float rbVelInfluence = 0.5f;
	public Vector3 localAimOffset = Vector3.forward;

	Transform tf;
	[SerializeField]
	float dbTimeScale = 1.0f;
	[SerializeField]
	float lookRate = 0.2f;
	[SerializeField]
	float lookWorldUp = 2.0f;
	[SerializeField]
	float dist = 4.0f;	
	[SerializeField]
	float height = 4.0f;	
	[SerializeField]
	float speed = 1.0f;

	Vector3 prevNormVel = Vector3.zero;
	

	void Start()
	{
		tf = Camera.main.transform;
	}

	void Update()
	{

	}

	void FixedUpdate()
	{
		float vel = targetRB.velocity.magnitude;
		Vector3 normVel = targetRB.velocity.normalized;
		// A zero or tiny velocity normalizes to a short vector, so the last valid direction is
		// kept instead.
		if( normVel.magnitude < 0.98f ) normVel = prevNormVel;
		prevNormVel = normVel;

		//Get Pos
		tf.position = Vector3.Lerp( tf.position, target.position - ( normVel * dist ) + ( Vector3.up * height ), speed * ( Mathf.Sqrt( vel ) * 0.1f) );
			
		//slowly blend towards look-at dir
		Quaternion origRot = tf.rotation;
		Vector3 lookAimOffset = target.TransformVector( localAimOffset.ClampY0()) + (Vector3.up * lookWorldUp );
		lookAimOffset += ( normVel * rbVelInfluence );
		
		tf.LookAt( target.position + lookAimOffset );
		// Slerping from the saved rotation by lookRate keeps only that fraction of the LookAt turn
		// each step.
		tf.rotation = Quaternion.Slerp( origRot, tf.rotation, lookRate );
	}
}
