/*
 * Drifts the object in world space by a velocity that init sets and friction shrinks every physics
 * step.
 */
using UnityEngine;

public class InheritVelocity : MonoBehaviour 
{
	public Vector3 vel;
	public float friction;

	Transform tf;

	void Awake()
	{
		tf = transform;
	}

	public void init( Vector3 vel, float friction = 0.95f )
	{
		this.vel = vel;
		this.friction = friction;
	}

	void FixedUpdate()
	{
		vel *= friction;
		tf.Translate( vel * Time.deltaTime, Space.World);
	}
}
