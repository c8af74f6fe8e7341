/*
 * Drives the in-game HUD canvas and exposes itself through the static s. Awake registers the
 * instance, hides the instructions panel and fetches the Infotags component. init, called later
 * with an optional GameManager, shows the panel and version, wires the fullscreen button, lays out
 * score texts for the arena mode and starts slowUpdate once per second. Team choice is a two-step
 * hand-off: showChooseTeam opens the panel and stores a callback, and chooseTeam closes it and
 * passes the picked team name to that callback. updateStats copies team scores from the Game
 * instance into the texts.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Zalritor;

namespace Zalritor {
	public class CanvasGame : MonoBehaviour {

		[HideInInspector] public Infotags infotags;
		public GameObject panelBlackCover, centeredReticle,panelMoreGames, panelTeamInfo,flagIconBluePrefab,flagIconRedPrefab;
		public Button bFullscreen;
		private GameObject panelInst;
		public delegate void onChooseTeam(string teamName);
		
		public Text ammoTxt, txtFlagsRed,txtFlagsBlue,txtKillsRed,txtKillsBlue;
		public Text txtGoalsRed, txtGoalsBlue, txtClock, tVersion, tFPS, tInfoCenter;
		private GameManager gman;
		public GameObject chooseTeamPanel;
		
		public static CanvasGame s; //singleton instance
		private Game g;
		private onChooseTeam onChooseTeamCallback;

		void Awake () {//runs before Start method
			s = this;
			g = Game.s;//Game instance

			InstructionsPanel p = GetComponentInChildren<InstructionsPanel>(true);
			if ( p ) panelInst = p.gameObject;
			if ( panelInst ) panelInst.SetActive(false);
			infotags = GetComponent<Infotags>();
			
			if ( !Game.fullscreenBtnEnabled ) bFullscreen.gameObject.SetActive(false);
		}//Awake


		public void init (GameManager gameManager = null) {
			gman = gameManager;
			// Repeats the Awake assignments, so Game.s is picked up even if it was set after Awake
			// ran.
			s = this;
			g = Game.s;
			if ( panelInst ) panelInst.SetActive(true);
			
			if ( tVersion ) tVersion.text = "v"+Game.displayVersion;
			txtClock.text = string.Empty;
			
			if ( Game.fullscreenBtnEnabled )
				bFullscreen.onClick.AddListener(()=> { setFullScreen(); });
			// The button is hidden while the window is already fullscreen; slowUpdate shows it
			// again once the window leaves fullscreen.
			if ( !Game.fullscreenBtnEnabled || Screen.fullScreen ) bFullscreen.gameObject.SetActive(false);
			
			// Team deathmatch has no flags, so the kill counters take the flag counters' screen
			// positions and the flag texts are hidden.
			if ( Game.arenaMode == ArenaMode.TeamDeathMatch ) {
				txtKillsRed.gameObject.transform.position = txtFlagsRed.gameObject.transform.position;
				txtKillsBlue.gameObject.transform.position = txtFlagsBlue.gameObject.transform.position;
				txtFlagsRed.gameObject.SetActive(false);
				txtFlagsBlue.gameObject.SetActive(false);
			}
			
			// Calls slowUpdate by name with no delay, then every second.
			InvokeRepeating("slowUpdate", 0,1);
		}//init
		
		public void showChooseTeam (onChooseTeam onChooseTeamCallback) {
			chooseTeamPanel.SetActive(true);
			this.onChooseTeamCallback = onChooseTeamCallback;
		}
		public void chooseTeam (string teamName) {
			chooseTeamPanel.SetActive(false);
			// showChooseTeam must have run first, otherwise the stored callback is null.
			onChooseTeamCallback(teamName);
		}
		
		
		private void slowUpdate () {
			if ( Game.fullscreenBtnEnabled && !Screen.fullScreen ) bFullscreen.gameObject.SetActive(true);
			// Shows the average FPS rounded to the nearest integer, e.g. 59.6 shows as 60.
			tFPS.text = ""+ Mathf.RoundToInt(Game.s.fpsAvg);
		}//slowUpdate
		
		public void setFullScreen () {
			g.applyPlayerPreferredScreenResolutionToFullScreen();
			bFullscreen.gameObject.SetActive(false);
		}//setFullScreen
		
		public void userPressedEsc () {
			Cursor.lockState = CursorLockMode.None;
			Game.setCursor(true);
		}//userPressedEsc

		public void showPanelTeamInfo (bool _bool) {
			panelTeamInfo.SetActive(_bool);
		}//showPanelTeamInfo
		
		public virtual void updateStats () {		
			// Soccer games show goals only; other games show kills, plus flags in Capture the
			// Flag.
			if ( GameData.s.settings.isSoccarGame ) {
				txtGoalsRed.text = ""+g.teamRedGoals;
				txtGoalsBlue.text = ""+g.teamBlueGoals;
			}
			else {
				txtKillsRed.text = ""+g.teamRedKills;
				txtKillsBlue.text = ""+g.teamBlueKills;
			
				if ( Game.arenaMode == ArenaMode.CaptureTheFlag ) {
					txtFlagsRed.text = ""+g.teamRedFlags;
					txtFlagsBlue.text = ""+g.teamBlueFlags;
				}
			}

		}//updateStats
		
		
	}//CanvasGame

}//namespace
