/*
 * Applies -1000 health with cause Suicide to the PlayerEntity above anything that collides with or
 * enters this object's collider.
 */
using UnityEngine;

namespace Zalritor
{
public class DeathCol : MonoBehaviour
{	
	void OnCollisionEnter( Collision col )
	{
		PlayerEntity p = col.transform.GetComponentInParent<PlayerEntity>();
		if( p ) p.addHealth( -1000.0f, PlayerEntity.InjuryCause.Suicide );
	}

	void OnTriggerEnter( Collider col )
	{
		PlayerEntity p = col.transform.GetComponentInParent<PlayerEntity>();
		if( p ) p.addHealth( -1000.0f, PlayerEntity.InjuryCause.Suicide );
	}
}
}
