/*
 * Runs the garage upgrade screen. Each UpgradeBtn sends its click to UpgradesUI.change with its
 * parent's sibling index, which identifies the stat row. UpgradesUI stores each stat's level in
 * PlayerPrefs under a key built from the login, the chosen car number and the 1-based stat number,
 * and keeps the money total in phpLogin.curMotorBucks. change buys or refunds one level, then
 * updateView redraws the dots, costs and plus/minus buttons. GarageUI holds the upgrades panel and
 * returns to the Splash scene.
 */
using UnityEngine;
 using UnityEngine.Networking;
 using UnityEngine.UI;
 using UnityEngine.EventSystems;
 using System;
using UnityEngine.SceneManagement;

namespace Zalritor {
	public class UpgradeBtn : Button {

		void Start () {
			// The parent's sibling index is the 0-based stat row, so plus and minus buttons
			// sharing a parent act on the same stat.
			onClick.AddListener(()=>{ UpgradesUI.s.change(this, transform.parent.GetSiblingIndex()); });
		}//Start

	public override void OnSelect(BaseEventData eventData) {} // Remove the image highlight on mouse hoover

	}//UpgradeBtn

	public class UpgradesUI : MonoBehaviour {
		
		public AudioClip upgradeSnd;
		[SerializeField] private Text totalBucks;
		[SerializeField] private Sprite[] dotsImgs;
		[SerializeField] private GameObject plusMinusPanel,costsPanel,dotsPanel;
		public static UpgradesUI s;
		
		void Awake () {
			s = this;
		}//Awake

		void Start () {
			Invoke("updateView", 0 ); //Update after optional matchmaking game setting of chosen car
		}//Start
	
		public void updateView () {
			totalBucks.text = "$"+mgExtensions.commas(phpLogin.curMotorBucks);
			
			// Key example: login "abc", car 2 and stat 3 give "abc.2.3"; a missing key reads as
			// level 0.
			int[] upgrades = new int[Game.totalUpgrades];
			for ( int i=1; i<=Game.totalUpgrades; i++) {
				string key = phpLogin.formLogin+"."+Game.chosenCarNum+"."+i;
				upgrades[i-1] = PlayerPrefs.GetInt(key);
			}
			
			for ( int i=1; i<=Game.totalUpgrades; i++) {
				int upValue = upgrades[i-1];
				
				// Child i-1 of each panel belongs to stat i, and dotsImgs is indexed by level, so
				// it needs a sprite for every level from 0 up to the highest stored level.
				dotsPanel.transform.GetChild(i-1).GetComponent<Image>().sprite = dotsImgs[upValue];
				
				int curCost = Game.costForUpgrade(upValue);
				string ctxt = "$"+curCost;
				if ( upValue >= Game.maxUpgradeLevelPerStat ) ctxt = "Maxed"; //maxed
				costsPanel.transform.GetChild(i-1).GetComponent<Text>().text = ctxt;
				
				// In each row, child 0 is the minus button, shown above level 0. Child 1 is the
				// plus button, shown only when the player can afford the next level and the stat
				// is below the maximum.
				plusMinusPanel.transform.GetChild(i-1).GetChild(0).gameObject.SetActive( upValue > 0 );
				plusMinusPanel.transform.GetChild(i-1).GetChild(1).gameObject.SetActive( ( phpLogin.curMotorBucks >= curCost ) && upValue < Game.maxUpgradeLevelPerStat );
			}
			
		}//updateView

		public void change (Button btn, int index ) {
			// Turns the 0-based row index into the 1-based stat number used in the keys.
			index ++;
			
			bool isMinusBtn = false, isPlusBtn = false;
			if ( btn ) {
				// Direction comes from the button name: a name containing "minus" or "plus", in
				// any letter case, selects it. A null button changes nothing but still triggers a
				// redraw.
				isMinusBtn = btn.name.ToLower().Contains("minus");
				isPlusBtn = btn.name.ToLower().Contains("plus");
			}
			
			int[] upgrades = new int[Game.totalUpgrades];
			for ( int i=1; i<=Game.totalUpgrades; i++) {
				string key = phpLogin.formLogin+"."+Game.chosenCarNum+"."+i;
				upgrades[i-1] = PlayerPrefs.GetInt(key);
			}
			
			string changedKey = phpLogin.formLogin+"."+Game.chosenCarNum+"."+index;
			int upValue = upgrades[index-1];
			int curCost = Game.costForUpgrade(upValue);
			int costLastUpgrade = 0;
			// The refund is the price paid for the current level: at level 3 a minus returns
			// costForUpgrade(2), the cost of going from 2 to 3.
			if ( upValue > 0 ) costLastUpgrade = Game.costForUpgrade(upValue-1);
			
			//--minus
			if ( upValue > 0 ) {
				if ( isMinusBtn ) {
					PlayerPrefs.SetInt(changedKey,upValue-1);
					phpLogin.curMotorBucks += costLastUpgrade;
					AudioSource.PlayClipAtPoint(upgradeSnd, Camera.main.transform.position);
				}
			}
			
			//--plus
			if ( phpLogin.curMotorBucks >= curCost && upValue < Game.maxUpgradeLevelPerStat ) {
				if ( isPlusBtn ) {
					PlayerPrefs.SetInt(changedKey,upValue+1);
					// Buying costs costForUpgrade of the current level, e.g. level 2 pays
					// costForUpgrade(2) to reach level 3.
					phpLogin.curMotorBucks -= curCost;
					AudioSource.PlayClipAtPoint(upgradeSnd, Camera.main.transform.position);
				}
			}
			
			updateView();
		}//method
	}//class

	public class GarageUI : SplashUI {
		public static GarageUI s;
		[Header("GarageUI")]
		public GameObject upgradesPanel;

		void Awake () {
			s = this;
		}//Awake

		void Start () {
		}//Start

		void Update () {
		}//Update

		public void exitToLobby () {
			// Stops coroutines on this component before the scene load.
			StopAllCoroutines();
			SceneManager.LoadScene("Splash");
		}//exitToLobby
	}//GarageUI
}//namespace
