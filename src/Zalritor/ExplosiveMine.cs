using UnityEngine;

namespace Zalritor {
	/// <summary>A mine: armed two seconds after it is laid, it explodes when shot.</summary>
	public class ExplosiveMine : MonoBehaviour, IHitable {
		public GameObject explosionPrefab;
		[HideInInspector] public float timeAlive;

		void Update () {
			timeAlive += Time.deltaTime;
		}//Update

		public void explode () {
			if (explosionPrefab) Instantiate(explosionPrefab, transform.position, Quaternion.identity);
			Destroy(gameObject);
		}//explode

		public void Hit () {
			if (timeAlive > 2) explode();
		}//Hit
	}//ExplosiveMine
}//Zalritor
