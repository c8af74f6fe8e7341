/*
 * Shows player names in fixed text slots, which are the children of the red and blue team panels.
 * addTag creates an Infotag record and appends it to playerInfoTags, running init on the first
 * call. init collects the slots, adds a hidden flag icon to each slot in Capture the Flag, and
 * starts updateUI once per second. updateUI clears every slot and refills them in list order, so a
 * team's n-th tag lands in that panel's n-th child and tags past the last slot are not shown.
 * Changes to a tag's fields appear on the next updateUI pass, while removeTag redraws at once.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

namespace Zalritor {
	public class Infotags : MonoBehaviour {
		private List<Infotag> playerInfoTags;
		public Text[] playerInfoTxtsRed, playerInfoTxtsBlue;
		private int cInfoTxtRed = 0, cInfoTxtBlue = 0;
		public Transform panelRedTeam, panelBlueTeam;
		private bool inited;
		
		
		public void Start () {
			// Blanks every slot before init, which runs only on the first addTag.
			for ( int i = 0; i<panelRedTeam.childCount; i++ ) panelRedTeam.GetChild(i).GetComponent<Text>().text = string.Empty;
			for ( int i = 0; i<panelBlueTeam.childCount; i++ ) panelBlueTeam.GetChild(i).GetComponent<Text>().text = string.Empty;
		}//Start
		
		public void init () {
			inited = true;
			playerInfoTags = new List<Infotag>();
			
			//create card for each panel
			playerInfoTxtsRed = new Text[panelRedTeam.childCount];
			for ( int i = 0; i<panelRedTeam.childCount; i++ ) {
				playerInfoTxtsRed[i] = panelRedTeam.GetChild(i).GetComponent<Text>();
				playerInfoTxtsRed[i].text = string.Empty;
				if ( Game.arenaMode == ArenaMode.CaptureTheFlag ) {
					// Red slots get the blue flag icon and blue slots get the red one. The icon
					// becomes the slot's first child, which updateUI and clearUI toggle.
					GameObject flagIcon = Instantiate(CanvasGame.s.flagIconBluePrefab);
					flagIcon.transform.SetParent(playerInfoTxtsRed[i].transform, false);
					flagIcon.SetActive(false);
				}
			}
			
			playerInfoTxtsBlue = new Text[panelBlueTeam.childCount];
			for ( int i = 0; i<panelBlueTeam.childCount; i++ ) {
				playerInfoTxtsBlue[i] = panelBlueTeam.GetChild(i).GetComponent<Text>();
				playerInfoTxtsBlue[i].text = string.Empty;
				if ( Game.arenaMode == ArenaMode.CaptureTheFlag ) {
					GameObject flagIcon = Instantiate(CanvasGame.s.flagIconRedPrefab);
					flagIcon.transform.SetParent(playerInfoTxtsBlue[i].transform, false);
					flagIcon.SetActive(false);
				}
			}
			
			InvokeRepeating("updateUI",0,1);
			
		}//init
		
		public Infotag addTag (string _teamName, bool isClient) {
			// Lazy init creates the list, so removeTag and updateUI need at least one addTag call
			// first.
			if ( !inited ) init();
			
			Infotag tag;
			if ( _teamName == "red") {
				// These counts are reset and recounted by every updateUI, so their values here do
				// not place the tag.
				cInfoTxtRed++;
				tag = new Infotag();
			}//red
			else {
				// Any team name other than "red" is treated as blue.
				cInfoTxtBlue++;
				tag = new Infotag();
			}//blue
			tag.teamName = _teamName;			
			tag.isClient = isClient;
			playerInfoTags.Add(tag);
			return tag;
		}//addTag
		
		public void removeTag (Infotag _playerInfoTag) {
			// Hides the flag and redraws while the tag is still listed, then removes it and
			// redraws again so the remaining tags each move up one slot.
			_playerInfoTag.showFlag = false;
			updateUI();
			playerInfoTags.Remove(_playerInfoTag);
			clearUI();
			updateUI();
		}//removeTag
		
		
		private void clearUI () {
			foreach ( Text t in playerInfoTxtsRed ) {
				if ( t ) {
					t.text = string.Empty;
					// Child 0 is the flag icon added by init; the null check skips destroyed
					// slots.
					if ( t.transform.childCount > 0 ) t.transform.GetChild(0).gameObject.SetActive(false); //hide flags for this panel
				}
			}
			foreach ( Text t in playerInfoTxtsBlue ) {
				if ( t ) {
					t.text = string.Empty;
					if ( t.transform.childCount > 0 ) t.transform.GetChild(0).gameObject.SetActive(false); //hide flags for this panel
				}
			}
		}//clearUI

		private void updateUI () {
			clearUI();
			cInfoTxtRed = 0; cInfoTxtBlue = 0;
			
			foreach ( Infotag t in playerInfoTags ) {
				if ( t != null ) {
					if ( t.teamName == "red" ) {
						cInfoTxtRed ++;
						if ( cInfoTxtRed <= playerInfoTxtsRed.Length ) {
							// The counter is already advanced, so a destroyed slot stays empty and
							// the next red tag takes the following slot.
							if ( playerInfoTxtsRed[cInfoTxtRed-1] == null) continue; //some cars out of bounds
							if ( Game.arenaMode == ArenaMode.CaptureTheFlag ) {
								GameObject flag = playerInfoTxtsRed[cInfoTxtRed-1].transform.GetChild(0).gameObject;
								flag.SetActive(false);
								if ( t.showFlag ) flag.SetActive(true);
							}
							playerInfoTxtsRed[cInfoTxtRed-1].text = t.nickname;
							Color teamColor = GameData.s.settings.colorTeamRed;
							// The client's own tag uses the team color with every channel doubled,
							// alpha included, e.g. a channel of 0.4 becomes 0.8.
							if ( t.isClient ) playerInfoTxtsRed[cInfoTxtRed-1].color = teamColor*2;
							else playerInfoTxtsRed[cInfoTxtRed-1].color = teamColor;
						}//fits on canvas
					}//red
					else {
						cInfoTxtBlue ++;
						if ( cInfoTxtBlue <= playerInfoTxtsBlue.Length ) {
							if ( playerInfoTxtsBlue[cInfoTxtBlue-1] == null) continue;
							if ( Game.arenaMode == ArenaMode.CaptureTheFlag ) {
								GameObject flag = playerInfoTxtsBlue[cInfoTxtBlue-1].transform.GetChild(0).gameObject;
								flag.SetActive(false);
								if ( t.showFlag ) flag.SetActive(true);
							}
							playerInfoTxtsBlue[cInfoTxtBlue-1].text = t.nickname;
							Color teamColor = GameData.s.settings.colorTeamBlue;
							if ( t.isClient ) playerInfoTxtsBlue[cInfoTxtBlue-1].color = teamColor*2;
							else playerInfoTxtsBlue[cInfoTxtBlue-1].color = teamColor;
						}//fits on canvas
					}//else - blue
				}//if still in list
			}//foreach playerInfoTags	
		}//updateUI

	}//Infotags

}//Zalritor
