/*
 * Locks the mouse cursor to the window center and hides it when the component starts.
 */
using UnityEngine;

public class HideCursor : MonoBehaviour {
	void Start () {
		Cursor.lockState = CursorLockMode.Locked;
		Cursor.visible = false;
	}//Start
}
