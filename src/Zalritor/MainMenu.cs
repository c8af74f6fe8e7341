using UnityEngine;
using UnityEngine.SceneManagement;

namespace Zalritor {
	/// <summary>On the menu scenes' "Photon" object: launches the chosen map.</summary>
	public class MainMenu : MonoBehaviour {
		public string chosenMap = "Arena";

		void Awake () {
			Game.s.mainMenu = this;
		}//Awake

		public void loadChosenMap () {
			SceneManager.LoadScene(chosenMap);
		}//loadChosenMap
	}//MainMenu
}//Zalritor
