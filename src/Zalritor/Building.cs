using UnityEngine;

namespace Zalritor {
	/// <summary>A building that falls when its health runs out.</summary>
	public class Building : MonoBehaviour {
		public float health = 10;

		public void addHealth (float amount) {
			health += amount;
			if (health <= 0) gameObject.SetActive(false);
		}//addHealth
	}//Building
}//Zalritor
