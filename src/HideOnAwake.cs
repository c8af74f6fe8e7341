using UnityEngine;

public class HideOnAwake : MonoBehaviour {
	public GameObject[] objs;

	// Use this for initialization
	void Start () {
		for (int i = 0; i < objs.Length; i++) {
			// Runs at Start, so the objects are active for the first frame and every entry must be
			// non-null.
			objs[i].SetActive(false);
		}
	}
}
