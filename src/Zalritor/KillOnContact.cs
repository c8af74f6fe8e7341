/*
 * A collision from a Player-tagged collider makes the game client self-destruct when that Player's
 * isClient is set.
 */
using UnityEngine;

namespace Zalritor
{
public class KillOnContact : MonoBehaviour 
{
	void OnCollisionEnter( Collision col )
	{
		if( col.collider.tag == "Player" )
		{
			Player p = col.gameObject.GetComponent<Player>();
			if( p.isClient ) Game.s.client.selfDestruct( "Commited Suicide!" );
		}
	}
}
}
