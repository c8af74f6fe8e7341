using UnityEngine;

public class DeadTime : MonoBehaviour {
	public float LifeTime = 3;
	// Use this for initialization
	void Start () {
		// LifeTime is in seconds, read once at Start; later edits have no effect.
		Destroy (gameObject, LifeTime);
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
