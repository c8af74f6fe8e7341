/*
 * Explodes this object through its ExploderObject component one second after start.
 */
using UnityEngine;

public class ExploderTest : MonoBehaviour {

	// Use this for initialization
	void Start () {
		Invoke("testExplode", 1f);	
	}

	void testExplode() {
		var ex = GetComponent<Exploder.ExploderObject>();
		ex.ExplodeObject(ex.gameObject);
	}
}
