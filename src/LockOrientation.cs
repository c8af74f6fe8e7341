using UnityEngine;

public class LockOrientation : MonoBehaviour {
	Transform tf;
	// Use this for initialization
	void Awake () {
		tf = transform;		
	}
	
	// Update is called once per frame
	void Update () {
		// Looking at a point straight up points the forward axis up every frame.
		tf.LookAt(tf.position+Vector3.up);
	}
}
