/*
 * Scales the LensFlare brightness inversely with the object's depth along the camera's view,
 * cutting it by 10% per physics step beyond maxDist.
 */
using UnityEngine;

public class FlareFade : MonoBehaviour 
{
	public float brightnessCoef = 50.0f;
	public float maxDist = 1000.0f;

	Transform tf;
	Transform camTF;
	LensFlare flare;

	float brightness;
	
	void Start() 
	{	
		camTF = Camera.main.transform;
		tf = transform;
		flare = GetComponent<LensFlare>();
		brightness = flare.brightness * brightnessCoef;
	}
	
	void FixedUpdate()
	{
		Vector3 dif = tf.position - camTF.position;
		float dist = Vector3.Dot( dif, camTF.forward );
		// Example: stored brightness 50 at depth 100 gives 50/100 = 0.5, clamped, then halved to
		// 0.25.
		if( dist < maxDist ) flare.brightness = Mathf.Clamp01( brightness / dist ) * 0.5f;
		else flare.brightness *= 0.9f;
	}
}
