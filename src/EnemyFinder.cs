/*
 * Every findDelay seconds, scans the enemies tagged at start and publishes the one nearest the
 * main camera in a static field, logging each change.
 */
using UnityEngine;

public class EnemyFinder : MonoBehaviour {

	public static GameObject closestEnemy;
	
	private GameObject[] enemies;
	
	public float findDelay = 0.25f;
	
	// Use this for initialization
	void Start () {
		// Only enemies present at Start are ever scanned; destroyed ones compare equal to null and
		// are skipped.
		enemies = GameObject.FindGameObjectsWithTag("Enemy");
		InvokeRepeating("findClosestEnemy", 0, findDelay);
	}
	
	public void findClosestEnemy() {
		
		float sqrDist = float.MaxValue;
		Vector3 pos = Camera.main.transform.position;
		GameObject newClosestEnemy = closestEnemy;
		for (int i = 0; i < enemies.Length; i++) {
			GameObject go = enemies[i];
			if (go == null) continue;
			float sd = Vector3.SqrMagnitude(go.transform.position - pos);
			if (sd < sqrDist) {
				newClosestEnemy = go;
				sqrDist = sd;
			}
		}
		
		if (newClosestEnemy != closestEnemy) {
			closestEnemy = newClosestEnemy;
			print ("NEW Closest Enemy = " + closestEnemy);
		}
		
	}
	
}
