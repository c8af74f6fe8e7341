using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Zalritor
{
class mgLOD : MonoBehaviour
{
	public float minDist = 35.0f;
	public int increment = 10;
	public float fpsInfluence = 0.3f;
	
	Vector3 lastCamPos; //if the camera has not moved, our hard work is already done!

	bool isEnabled = true;
	bool physicsEnabled = true;
	
	[HeaderAttribute("Lower bias = More Agressive")]
	public float bias = 0.4f;

	Transform[] hideModels;
	// A hidden model's renderer has empty bounds, so each model keeps the size it had when last shown.
	Dictionary<Transform, float> sizes = new Dictionary<Transform, float>();
	Transform tf, camTf;

	[HideInInspector]
	bool forceUpdate;
	
	Game g;
	
	void Start()
	{
		g = Game.s;
		tf = transform;
		camTf = Camera.main.transform;
		
		updateHideModels();
		
		lastCamPos = camTf.position;
		StartCoroutine( startUpdate() );
	}
	
	/// <summary>
	/// Checks every 0.3 s, but only works when the camera has moved more than increment units or a
	/// pass is forced.
	/// </summary>
	IEnumerator startUpdate() 
	{
		forceUpdate = true;
		while( isEnabled ) 
		{
			if( Vector3.Distance( lastCamPos, camTf.position ) > increment || forceUpdate )
			{
				forceUpdate = false;
			
				// Higher fps widens the range: bias 0.4, fpsAvg 60 and fpsInfluence 0.3 give 0.4 *
				// 28 = 11.2.
				float b = bias * (10 + Game.s.fpsAvg * fpsInfluence);
				foreach( Transform t in hideModels ) 
				{
					// A destroyed model rebuilds the list and forces another pass.
					if( t == null )
					{
						updateHideModels();
						forceUpdate = true;
						break;
					}
					
					// This object's own renderer stays on, or it would switch itself and this loop off.
					if( t == tf ) continue;
					if( t.gameObject.activeInHierarchy ) sizes[t] = t.GetComponent<Renderer>().bounds.extents.magnitude;
					float size;
					sizes.TryGetValue( t, out size );
					// Threshold is minDist + extents * b, e.g. extents 2 with b 11.2 gives 35 +
					// 22.4 = 57.4.
					if( Vector3.Distance( t.position, camTf.position ) > minDist + size * b  )
						t.gameObject.SetActive( false );
					else 
						t.gameObject.SetActive( true ); 
				}
	
				lastCamPos = camTf.position;
			}
			
			yield return new WaitForSeconds( 0.3f ); 
		}
	}
	
	void updateHideModels()
	{
		if( !isEnabled ) return;
		
		// Includes inactive renderers so hidden models can be shown again.
		Renderer[] rs = GetComponentsInChildren<Renderer>(true);
		hideModels = new Transform[rs.Length];
		for( int i = 0; i < rs.Length; i++  ) hideModels[i] = rs[i].transform;
	}
}
}
