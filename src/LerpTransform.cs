/*
 * Blends this object's local position, rotation and scale between its Awake pose and goalTF's by
 * amount times lerpCoef, recomputing only when amount changes.
 */
using UnityEngine;

public class LerpTransform : MonoBehaviour 
{
	public float amount;
	public float lerpCoef = 0.5f;
	public Transform goalTF;

	Transform tf;
	Transform origTF;
	float prevAmount;

	void Awake()
	{
		tf = transform;
		// The snapshot lives on a new scene object, so origTF holds the starting pose rather than
		// this live transform.
		origTF = copyTrans( tf );
	}

	void FixedUpdate()
	{
		if( amount != prevAmount )
		{
			tf.localPosition = Vector3.Lerp( origTF.localPosition, goalTF.localPosition, amount * lerpCoef );
			tf.localRotation = Quaternion.Lerp( origTF.localRotation, goalTF.localRotation, amount * lerpCoef );
			tf.localScale = Vector3.Lerp( origTF.localScale, goalTF.localScale, amount * lerpCoef );
			prevAmount = amount;
		}
	}

	Transform copyTrans(Transform t)
	{
		Transform dummyTF = new GameObject("dummy").transform;
		dummyTF.localPosition = t.localPosition;
		dummyTF.localRotation = t.localRotation;
		dummyTF.localScale = t.localScale;
		return dummyTF;
	}
}
