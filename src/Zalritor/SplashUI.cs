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
