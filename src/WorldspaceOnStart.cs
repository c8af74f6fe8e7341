/*
 * Detaches its object to the scene root on Start, then removes this component.
 */
using UnityEngine;

using Zalritor;
using Zalritor.Interface;

using Photon;

public class WorldspaceOnStart : UnityEngine.MonoBehaviour {
	void Start(){
		transform.parent = null;
		Destroy(this);
	}
}
