/*
 * At start, switches to fullscreen at the last entry in Screen.resolutions and reports it through
 * the splash UI when present.
 */
using Zalritor;
using UnityEngine;

public class ForceNativeScreenRes : MonoBehaviour 
{ 	
	void Start() 
	{			
		var res = Screen.resolutions; 
		if( res.Length > 0 )
		{
			Screen.SetResolution( res[res.Length-1].width, res[res.Length-1].height, true );
			if( SplashUI.s ) SplashUI.s.showdbTxt( "SetResolution: " + res[res.Length-1].width + ":" + res[res.Length-1].height );
		}
	}
}
