using UnityEngine;
using UnityEngine.UI;

namespace Zalritor {
	/// <summary>The Splash screen's player panel: nickname, level, XP, bucks and rank, the lobby, and a debug line.</summary>
	public class SplashUI : MonoBehaviour {
		public static SplashUI s;
		public GameObject loadingObj, lobbyPanel;
		public Text txtNickname, txtLevel, txtXP, txtBucks, txtRank, txtDebug;

		void Awake () {
			s = this;
		}//Awake

		void OnEnable () {
			NetworkStatus.onStatusChange += statusChanged;
		}//OnEnable

		void OnDisable () {
			NetworkStatus.onStatusChange -= statusChanged;
		}//OnDisable

		/// <summary>A Splash that opens while the player is logged in (back from the Garage) starts in the lobby.</summary>
		void Start () {
			if (phpLogin.logged) statusChanged(NetStatus.LoggedIn);
		}//Start

		/// <summary>Logged in shows the lobby with the player's texts; anything else is the logged-out view.</summary>
		void statusChanged (NetStatus status) {
			if (status != NetStatus.LoggedIn) {
				init();
				return;
			}
			updateUI();
			showLobby();
		}//statusChanged

		public void showdbTxt (string msg) {
			txtDebug.text = msg;
		}//showdbTxt

		public void updateUI () {
			txtNickname.text = phpLogin.formNickname;
			txtLevel.text = "Level " + phpLogin.curLevel;
			txtXP.text = mgExtensions.commas(phpLogin.xp) + " XP (" + mgExtensions.commas(phpLogin.xpNeeded) + " to next level)";
			txtBucks.text = "$" + mgExtensions.commas(phpLogin.curMotorBucks);
			txtRank.text = "Rank " + phpLogin.curRank;
		}//updateUI

		public void showLobby () {
			lobbyPanel.SetActive(true);
		}//showLobby

		/// <summary>Back to the logged-out view.</summary>
		public void init () {
			lobbyPanel.SetActive(false);
			updateUI();
		}//init
	}//SplashUI
}//Zalritor
