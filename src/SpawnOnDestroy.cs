/*
 * When this object is destroyed, it logs and spawns spawnPrefab at its last position and rotation.
 */
using UnityEngine;

using Zalritor.Interface;

public class SpawnOnDestroy : MonoBehaviour {
	public GameObject spawnPrefab;

	void OnDestroy(){
        print("SpawnOnDestroy: " + spawnPrefab);
		Instantiate(spawnPrefab,transform.position,transform.rotation);
	}
}
