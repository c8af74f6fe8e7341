using UnityEngine;

namespace Zalritor {
	class Flagtag : MonoBehaviour {
		private Transform tf;
		private Vector2 screenPos;
		public Texture icon;
		private float yOffset = 0.04f;
		
		void Awake () {
			tf = transform;
		}//Awake

		/// <summary>
		/// Draws the icon only during an active game, and only when the camera is at least
		/// 30×worldScaleCoef away.
		/// </summary>
		void OnGUI() {
			if ( !Game.s.gameActive ) return;
			float dist = Vector3.Distance(tf.position,Camera.main.transform.position);
			if ( dist < 30*GameData.s.settings.worldScaleCoef ) return;
	
			// Points with z ≤ 0 are behind the camera and are skipped. The icon's upward offset
			// grows with distance. GUI y is flipped because the GUI origin is top-left.
			if ( Camera.main.transform.InverseTransformPoint(tf.position).z > 0) {
				//Convert the position to screen space
				 screenPos = Camera.main.WorldToScreenPoint(tf.position + Vector3.up*(yOffset*dist));
				 //Draw the label at the worldspace
				 GUI.DrawTexture(new Rect(screenPos.x, (Screen.height - screenPos.y ), 22,22), icon);
			}
	
		}//OnGUI
		
		
	}//Flagtag
	
}//Zalritor
