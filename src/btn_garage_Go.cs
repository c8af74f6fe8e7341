/*
 * Acts as a 3D Go button in the garage, reacting to mouse events on its collider and swapping its
 * material texture for normal, hover and locked looks. Update polls the static lock state of
 * btn_garage_Arrow2 each frame to show the locked texture and a reason message, which OnGUI draws.
 * A click on an unlocked car plays a sound, shows the loading object, disables the arrows and this
 * button, and hides the upgrades panel. Two seconds later it asks the main menu to load the chosen
 * map.
 */
using UnityEngine;
using Zalritor;

class btn_garage_Go : MonoBehaviour {
	private bool debugMode;
	private string msg = string.Empty;
	private Game g;

	public AudioClip clickSnd;
	public Texture btnTexture,btnTextureOV,btnTextureLocked;
	public GameObject leftArrow,rightArrow,hideOnClick;
	public GUISkin customSkin;

	void Start () {
		GetComponent<Renderer>().material.mainTexture = btnTexture;
		g = Game.s;
		
		if ( debugMode ) {
			Camera.main.enabled = false;
			GameObject.Find("Photon").SendMessage("loadChosenMap");
		} else {
			if ( GameObject.Find("screen_bg") ) GameObject.Find("screen_bg").GetComponent<Renderer>().enabled = false;
		}
	}//Start

	void OnMouseEnter () {
		GetComponent<Renderer>().material.mainTexture = btnTextureOV;
	}//OnMouseEnter
	void OnMouseExit () {
		GetComponent<Renderer>().material.mainTexture = btnTexture;
	}//OnMouseExit
	void Update () {
		if ( btn_garage_Arrow2.curChoiceLocked ) {
			GetComponent<Renderer>().material.mainTexture = btnTextureLocked;
			// curChosenNum is 1-based, so it indexes the requirement arrays at curChosenNum-1; a
			// required level of 999999 replaces either message with "Coming Soon!".
			if ( btn_garage_Arrow2.curChoiceLockedRank ) msg = "Locked Until Rank " + GameData.s.settings.reqRankCars[btn_garage_Arrow2.curChosenNum-1];
			else msg = "Locked Until Level " + GameData.s.settings.reqLevelCars[btn_garage_Arrow2.curChosenNum-1];
			if ( GameData.s.settings.reqLevelCars[btn_garage_Arrow2.curChosenNum-1] == 999999 ) msg = "Coming Soon!";
		}
		else if ( GetComponent<Renderer>().material.mainTexture == btnTextureLocked ) {
			GetComponent<Renderer>().material.mainTexture = btnTexture;
			msg = null;
		}
	}//Update

	void OnMouseUp () {
		if ( !btn_garage_Arrow2.curChoiceLocked ) {
			AudioSource.PlayClipAtPoint(clickSnd, Camera.main.transform.position);
			GetComponent<Renderer>().material.mainTexture = btnTexture;
			GarageUI.s.loadingObj.SetActive(true);
			// Renderers and colliders are disabled so neither the arrows nor this button can be
			// clicked again during the load.
			leftArrow.GetComponent<Renderer>().enabled = false;
			leftArrow.GetComponent<Collider>().enabled = false;
			rightArrow.GetComponent<Renderer>().enabled = false;
			rightArrow.GetComponent<Collider>().enabled = false;
			gameObject.GetComponent<Renderer>().enabled = false;
			gameObject.GetComponent<Collider>().enabled = false;
			if ( hideOnClick ) hideOnClick.SetActive(false);
			GarageUI.s.upgradesPanel.SetActive(false);
			// Invoke looks up loadChosenMap by name and calls it after 2 seconds.
			Invoke("loadChosenMap",2);
		}
	}//OnMouseUp
	
	void loadChosenMap() {
		g.mainMenu.loadChosenMap();
	}//loadChosenMap
	
		
	void OnGUI() {
		if (msg == null) return;
		GUI.skin = customSkin;
		// The style belongs to the shared skin, so the text colors set below stay on it after
		// OnGUI returns.
		GUIStyle subHeader = GUI.skin.GetStyle("huge");
		
		// Draws three passes of the same label: a dark copy 2 px down-right, a light copy 2 px
		// up-left, then the red text on top, which gives a raised look. Example: on a 1920x1080
		// screen the base position is (192, 648).
		float x1 = Screen.width*0.1f, y1 = Screen.height*0.6f;
		Rect lbl1 =  new Rect(x1+2, y1+2, Screen.width, Screen.height);
		subHeader.normal.textColor = new Color(0.15f,0.1f,0.1f);
		GUI.Label(lbl1, msg, subHeader);

		lbl1 =  new Rect(x1-2, y1-2, Screen.width, Screen.height);
		subHeader.normal.textColor = new Color(1f,0.6f,0.6f);
		GUI.Label(lbl1, msg, subHeader);

		lbl1 =  new Rect(x1, y1, Screen.width, Screen.height);
		subHeader.normal.textColor = new Color(1f,0.2f,0.2f);
		GUI.Label(lbl1, msg, subHeader);
	}//OnGUI
	
}//btn_garage_Go
