/*
 * Moves the root of any object entering this trigger to resetPos's position.
 */
using UnityEngine;

public class ResetBoundary : MonoBehaviour {
	public Transform resetPos;

	void OnTriggerEnter(Collider col){
		col.transform.root.position = resetPos.position;
	}
}
