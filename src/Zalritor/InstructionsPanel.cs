/*
 * Dismisses the instructions panel on countdown, W, S, left Shift or a click, then shrinks it away
 * and deactivates it.
 */
using UnityEngine;

namespace Zalritor {

	public class InstructionsPanel : MonoBehaviour {

		float scaleOut;
		RectTransform rectTF;

		void Start() {
			rectTF = GetComponent<RectTransform>();
		}

		void Update() {
			if (scaleOut == 0) {
				if (Game.s.gameState == GameState.Countdown ||
                    Input.GetKeyDown(KeyCode.W) ||
					Input.GetKeyDown(KeyCode.S) ||
					Input.GetKeyDown(KeyCode.LeftShift) ||
					Input.GetMouseButtonDown(0)) {
					scaleOut = 1;
				}
			} else {
				// Drops from 1 to 0 at twice frame time, so the shrink lasts half a second.
				scaleOut -= Time.deltaTime * 2;
				if (scaleOut > 0) {
					rectTF.localScale = new Vector3(scaleOut, scaleOut, scaleOut);
				} else {
					gameObject.SetActive(false);
				}
			}
		}
	}

}
