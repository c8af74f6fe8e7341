/*
 * Sets local Y each frame to the followed object's local Y plus its parent's Start local Y and
 * yOffset.
 */
using UnityEngine;

class FollowYpos : MonoBehaviour
{
	public Transform followObj;
	public float yOffset = 0;

	Transform tf;
	Vector3 localPos;
	float difY;

	void Start() 
	{	
		tf = transform;
		localPos = tf.position;
		difY = followObj.parent.localPosition.y;
	}

	void LateUpdate()
	{
		tf.localPosition = new Vector3( tf.localPosition.x, followObj.localPosition.y + difY + yOffset, tf.localPosition.z );
	}
}
