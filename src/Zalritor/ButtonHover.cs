/*
 * Gives UI controls a hover cursor and a white label while the pointer is over an interactable
 * Selectable. Both are restored on exit or, when cursorOffOnClick is set, on click. The cursor
 * texture and isHovering are static, so every button shares them and the last event on any button
 * decides their value. Start expects a Selectable on the same object and loads the texture from
 * Resources.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace Zalritor {
	public class ButtonHover : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler {
		public static Texture2D cursorHover;
		public bool cursorOffOnClick = true;
		public static bool isHovering;
		private Selectable btn;
		private Text txt;
		private Color txtClr;
		
		
		void Start() {
			btn = GetComponent<Selectable>();
			txt = GetComponentInChildren<Text>();
			if ( txt ) txtClr = txt.color;
			cursorHover = Resources.Load("Cursor-Hover") as Texture2D;
		}//Start
		
		public void OnPointerEnter(PointerEventData eventData) {
			if ( btn.IsInteractable() ) {
				isHovering = true;
				setCursorHover(true);
				if ( txt) txt.color = Color.white;
			}
		}//OnPointerEnter
		
		public void OnPointerExit(PointerEventData eventData) {
			// Exit resets without checking interactability, so a button disabled while hovered
			// still clears the cursor.
			isHovering = false;
			setCursorHover(false);
			if ( txt) txt.color = txtClr;
		}//OnPointerExit
		
		public static void setCursorHover (bool isHovering) {
			// A null texture resets to the system cursor; the hotspot Vector2.zero is the image's
			// top-left corner.
			if ( isHovering ) Cursor.SetCursor(cursorHover, Vector2.zero, CursorMode.Auto);
			else Cursor.SetCursor(null, Vector2.zero, CursorMode.Auto);
		}//setCursorHover
		
		public void OnPointerClick(PointerEventData eventData) {
			if ( cursorOffOnClick && btn.IsInteractable() ) {
				setCursorHover(false);
				if ( txt) txt.color = txtClr;
			}
		}//OnPointerClick
		
	}//ButtonHover
}//Zalritor
