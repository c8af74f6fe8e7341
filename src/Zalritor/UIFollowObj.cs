using UnityEngine;

namespace Zalritor {
	/// <summary>Keeps its UI object at the screen point of followTF.</summary>
	public class UIFollowObj : MonoBehaviour {
		public Transform followTF;

		void LateUpdate () {
			if (!followTF || !Camera.main) return;
			transform.position = Camera.main.WorldToScreenPoint(followTF.position);
		}//LateUpdate
	}//UIFollowObj
}//Zalritor
