/*
 * Creates name-tag texts at runtime from a red or blue prefab and stacks each one under its team's
 * panel. Each team keeps a running count, and the n-th tag's top edge is placed n times ySep below
 * the screen top minus borderY. addTag builds and places a tag and records it in playerInfoTxts.
 * removeTag drops and destroys a tag, then realignTags walks the remaining list in order and
 * recounts positions, so later tags close the gap. Start must run first because it creates the
 * list the other methods use.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class InfotagsDynamic : MonoBehaviour {
	private	List<Text> playerInfoTxts;
	private int cInfoTxtRed = 0, cInfoTxtBlue = 0;
	public Transform panelRedTeam, panelBlueTeam;
	public GameObject playerInfoTxtObjRed, playerInfoTxtObjBlue;
	/// <summary>
	/// Horizontal inset and top margin in pixels, set in Start; red tags shift right by borderX and
	/// blue tags shift left.
	/// </summary>
	private float borderX,borderY;
	public float ySep = 40f;
	
	void Start () {
		borderX = 50;
		borderY = 20;
		playerInfoTxts = new List<Text>();
		
		// Builds a fixed set of tags, then removes t2, which destroys it and restacks the blue
		// column through realignTags.
		Text t = addTag("red");
		t.text = "Zalritor Games\nK:123  F:123";
		Text t2 = addTag("blue");
		t2.text = "TEST\nK:123  F:123";
		t = addTag("red");
		t.text = "Zalritor Games3\nK:123  F:123";
		t = addTag("blue");
		t.text = "Zalritor Games4\nK:123  F:123";
		t = addTag("blue");
		t.text = "Zalritor Games5\nK:123  F:123";
		t = addTag("blue");
		t.text = "Zalritor Games6\nK:123  F:123";
		t = addTag("blue");
		t.text = "Zalritor Games7\nK:123  F:123";
		t = addTag("blue");
		t.text = "Zalritor Games8\nK:123  F:123";
		t = addTag("blue");
		t.text = "Zalritor Games9\nK:123  F:123";
		t = addTag("blue");
		t.text = "Zalritor Games10\nK:123  F:123";
		removeTag(t2);
	}//Start
	
	public Text addTag (string _teamName) {
		
		GameObject go;
		// Any team name other than "red" goes to the blue prefab and panel.
		if ( _teamName == "red") {
			go = Instantiate(playerInfoTxtObjRed);
		}//red
		else {
			go = Instantiate(playerInfoTxtObjBlue);
		}//blue
		
		Text t = go.GetComponent<Text>();
		playerInfoTxts.Add(t);
		
		if ( _teamName == "red") {
			t.transform.SetParent(panelRedTeam);
		}//red
		else {
			t.transform.SetParent(panelBlueTeam);
		}//blue
		
		// Anchors span the panel's bottom edge, so an offsetMin.y of 0 pins the bottom and
		// offsetMax.y sets the height of the top edge.
		t.rectTransform.anchorMin = new Vector2(0,0);
		t.rectTransform.anchorMax = new Vector2(1,0);
		
		if ( _teamName == "red") {
			cInfoTxtRed++;
			t.rectTransform.offsetMin = new Vector2(borderX,0);
			// Example: with Screen.height 600, borderY 20 and ySep 40, the third red tag gets top
			// = 600 - 20 - 3*40 = 460.
			t.rectTransform.offsetMax = new Vector2(borderX,Screen.height-borderY- cInfoTxtRed*ySep);
		}//red
		else {
			cInfoTxtBlue++;
			t.rectTransform.offsetMin = new Vector2(-borderX,0);
			t.rectTransform.offsetMax = new Vector2(-borderX,Screen.height-borderY- cInfoTxtBlue*ySep);
		}//blue
		
		return t;
	}//addTag
	
	public void removeTag (Text _playerInfoTxt) {
		// Removing the text from the list before realignTags keeps it out of the restack; the null
		// check skips an object that is already destroyed.
		playerInfoTxts.Remove(_playerInfoTxt);
		if ( _playerInfoTxt ) Destroy(_playerInfoTxt.gameObject);
		
		realignTags();
	}//removeTag
	
	private void realignTags () {
		cInfoTxtRed = 0; cInfoTxtBlue = 0;
		foreach ( Text t in playerInfoTxts ) {
			// The team is read from the GameObject tag, not from the name given to addTag, so only
			// texts whose prefab is tagged "red" count as red and all others restack in the blue
			// column. Only offsetMax is reset, because offsetMin does not depend on the position
			// in the stack.
			if ( t.tag == "red" ) {
				cInfoTxtRed ++;
				t.rectTransform.offsetMax = new Vector2(borderX,Screen.height-borderY- cInfoTxtRed*ySep);
			}//red
			else {
				cInfoTxtBlue ++;
				t.rectTransform.offsetMax = new Vector2(-borderX,Screen.height-borderY- cInfoTxtBlue*ySep);
			}//else - blue
		}//foreach playerInfoTags	
	}//realignTags
	
}//InfotagsDynamic
