/*
 * Each frame after all updates, forces a uniform local scale of mag.
 */
using UnityEngine;

public class LateScale : MonoBehaviour {
	public float mag = 0.1f;
	void LateUpdate () {
		transform.localScale = Vector3.one * mag;
	}
}
