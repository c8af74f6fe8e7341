using UnityEngine;

namespace Zalritor {
	/// <summary>An asteroid that breaks up once shots have taken its health.</summary>
	public class Asteroid : MonoBehaviour {
		public float health = 20;

		public void doHit (float damage) {
			health -= damage;
			if (health <= 0) Destroy(gameObject);
		}//doHit
	}//Asteroid
}//Zalritor
