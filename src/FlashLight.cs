/*
 * Multiplies the Light's intensity by dimCoef every physics step, so it decays geometrically.
 */
using UnityEngine;

[RequireComponent(typeof(Light))]
public class FlashLight : MonoBehaviour 
{
	public float dimCoef = 0.9f;	

	void FixedUpdate()
	{
		if( !GetComponent<Light>() ) return;
		GetComponent<Light>().intensity *= dimCoef;
	}
}
