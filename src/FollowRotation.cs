using UnityEngine;

public class FollowRotation : MonoBehaviour {
	public Transform followTF;
	
	private Transform tf;
	
	// Use this for initialization
	void Start () {
		tf = transform;
	}
	
	// Update is called once per frame
	void Update () {
		// Copies local rotation, so parent rotations still differ between the two objects.
		tf.localRotation = followTF.localRotation;
	}
}
