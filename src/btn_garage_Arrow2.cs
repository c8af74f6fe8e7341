using UnityEngine;
using Zalritor;

/// <summary>
/// Garage arrow drawn as a 3D object with mouse events. A click steps the car choice by dir and tells
/// whether the chosen car is still locked by the player's level or rank.
/// </summary>
class btn_garage_Arrow2 : MonoBehaviour {
	public static int curChosenNum = 1;
	public static bool curChoiceLocked, curChoiceLockedRank;
	public int dir = 1;
	public AudioClip clickSnd;

	void Start () {
		curChosenNum = Game.chosenCarNum;
		updateLocked();
	}//Start

	void OnMouseUp () {
		int totalCars = GameData.s.settings.carPrefabs.Length;
		curChosenNum = (curChosenNum - 1 + dir + totalCars) % totalCars + 1;
		Game.chosenCarNum = curChosenNum;
		updateLocked();
		AudioSource.PlayClipAtPoint(clickSnd, Camera.main.transform.position);
		// Bucks left and upgrades are per car.
		phpLogin.updateXPstats();
		if (UpgradesUI.s) UpgradesUI.s.updateView();
	}//OnMouseUp

	/// <summary>A rank requirement of 0 means none; rank 1 is the best and 0 is no rank yet.</summary>
	static void updateLocked () {
		int reqRank = GameData.s.settings.reqRankCars[curChosenNum-1];
		curChoiceLockedRank = reqRank > 0 && ( Game.curRank == 0 || Game.curRank > reqRank );
		curChoiceLocked = curChoiceLockedRank || Game.curPlayerLevel < GameData.s.settings.reqLevelCars[curChosenNum-1];
	}//updateLocked
}//btn_garage_Arrow2
