using UnityEngine;

namespace Zalritor {
	/// <summary>A round world: up points away from its centre, and inside waterRadius is water.</summary>
	public class Planet : MonoBehaviour {
		[HideInInspector] public Transform tf;
		public float waterRadius;

		void Awake () {
			tf = transform;
			Game.s.planet = this;
		}//Awake

		public Vector3 getUpDir (Vector3 pos) {
			return (pos - tf.position).normalized;
		}//getUpDir
	}//Planet
}//Zalritor
