/*
 * On Awake, faces the planet's getUpDir result for its position, else straight down.
 */
using UnityEngine;

namespace Zalritor
{
public class LookUp : MonoBehaviour 
{
	void Awake()
	{
		if( Game.s.hasPlanet ) transform.LookAt( Game.s.planet.getUpDir( transform.position ));
		else transform.LookAt( transform.position + Vector3.down );
	}
}
}
