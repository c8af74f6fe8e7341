/*
 * Prints a message naming this component at each Unity lifecycle event, to trace when objects are
 * created, enabled, disabled and destroyed.
 */
using UnityEngine;

public class dbObjEvents : MonoBehaviour {
	void Awake() {
		print("Awake "+this);
	}

	void Start() {
		print("Start "+this);
	}

	void OnEnable() {
		print("OnEnable "+this);	
	}

	void OnDisable() {
		print("OnDisable "+this);	
	}

	void OnDestroy() {
		print("OnDestroy "+this);	
	}
}
