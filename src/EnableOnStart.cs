/*
 * Switches on every listed behaviour and renderer once, in this object's Start.
 */
using UnityEngine;

public class EnableOnStart : MonoBehaviour 
{
	public MonoBehaviour[] components;
	public Renderer[] renderers;

	void Start() 
	{	
		foreach( MonoBehaviour m in components ) m.enabled = true;
		foreach( Renderer r in renderers ) r.enabled = true;
	}
}
