using UnityEngine;

public class lockToOrigRot : MonoBehaviour {
	private Transform tf;
	private Quaternion origRot;
	
	// Use this for initialization
	void Awake () {
		tf = transform;
		// Stores world rotation in Awake, so parent rotation afterwards never changes it.
		origRot = tf.rotation;
	}
	
	// Update is called once per frame
	void Update () {
		tf.rotation = origRot;
	}
}
