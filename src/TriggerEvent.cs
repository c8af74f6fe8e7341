/*
 * Forwards trigger enter and exit to UnityEvents and exposes the collider involved.
 */
using UnityEngine;

using Zalritor.Interface;

public class TriggerEvent : MonoBehaviour {

	public UnityEngine.Events.UnityEvent onEnter;
	public UnityEngine.Events.UnityEvent onExit;

	public Collider otherCol { get; private set; }

	void OnTriggerEnter(Collider other){
		// Set before invoking so listeners can read otherCol to find the triggering collider.
		otherCol = other;

		onEnter.Invoke();
	}
	void OnTriggerExit(Collider other){
		otherCol = other;
		
		onExit.Invoke();
	}
}
