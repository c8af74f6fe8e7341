/*
 * Drives the Garage scene through its upgrade buttons, car arrows and Go button. Upgrade levels
 * live in PlayerPrefs under "login.car.stat" keys and bucks in phpLogin.curMotorBucks; garage()
 * sets the login, bucks and level before building the scene and records each later scene load in
 * loaded. The checks show each level costing 100 times the next level number, level 5 as "Maxed",
 * refunds of the last price, locks by level or rank with their messages, and a scene load two
 * seconds after Go on a free car.
 */
using System.Linq;
using Play;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Zalritor.Tests
{
	public class GarageTests : World
	{
		/// <summary>
		/// Stays null through garage() itself; only a load after the build sets it.
		/// </summary>
		string loaded;

		void garage(int bucks = 1234)
		{
			phpLogin.formLogin = "pilot";
			phpLogin.curMotorBucks = bucks;
			Game.curPlayerLevel = 1;
			SceneManager.sceneLoaded += (s, m) => loaded = s.name;
			Scenes.build("Garage");
			Loop.Frame();
		}

		static Transform row(int stat) => GameObject.Find("Stat" + stat).transform;
		static bool shown(int stat, string button) => row(stat).Find(button).gameObject.activeSelf;
		/// <summary>
		/// Cost labels are children of "Costs" in stat order, zero based, so stat n is child n - 1.
		/// </summary>
		static string cost(int stat) => GameObject.Find("Costs").transform.GetChild(stat - 1).GetComponent<Text>().text;
		/// <summary>
		/// Invokes the onClick listeners of a stat row's "plus" or "minus" button directly.
		/// </summary>
		static void click(int stat, string button) => row(stat).Find(button).GetComponent<UpgradeBtn>().onClick.Invoke();

		[Fact]
		public void The_upgrades_view_shows_bucks_levels_costs_and_the_buttons_the_rules_allow()
		{
			PlayerPrefs.SetInt("pilot.1.1", 2);
			PlayerPrefs.SetInt("pilot.1.2", 5);
			garage();
			Assert.Equal("$1,234", GameObject.Find("Bucks").GetComponent<Text>().text);
			// Stat 1 at level 2 shows "dots2"; prices follow the next level, $300 for level 3,
			// "Maxed" at 5 and $100 for level 1.
			Assert.Equal("dots2", GameObject.Find("Dots1").GetComponent<Image>().sprite.name);
			Assert.Equal(("$300", "Maxed", "$100"), (cost(1), cost(2), cost(3)));
			// Minus shows only above level 0, plus only below the maximum.
			Assert.Equal((true, true), (shown(1, "minus"), shown(1, "plus")));
			Assert.Equal((true, false), (shown(2, "minus"), shown(2, "plus")));
			Assert.Equal((false, true), (shown(3, "minus"), shown(3, "plus")));
		}

		[Fact]
		public void Plus_buys_the_next_level_of_a_stat_and_minus_sells_it_back()
		{
			garage();
			// Buying level 1 of stat 3 costs $100, 1234 to 1134, plays one sound and raises the
			// price to $200; selling refunds it.
			click(3, "plus");
			Assert.Equal((1, 1134), (PlayerPrefs.GetInt("pilot.1.3"), phpLogin.curMotorBucks));
			Assert.Equal("$200", cost(3));
			Assert.Single(AudioSource.playedAtPoint);
			click(3, "minus");
			Assert.Equal((0, 1234), (PlayerPrefs.GetInt("pilot.1.3"), phpLogin.curMotorBucks));
		}

		[Fact]
		public void Upgrade_rules_no_sale_below_zero_no_buy_unaffordable_or_maxed_and_a_refund_of_the_last_cost()
		{
			PlayerPrefs.SetInt("pilot.1.1", 3);
			PlayerPrefs.SetInt("pilot.1.2", 5);
			garage(150);
			// With $150, selling stat 3 at level 0 is refused, stat 1's $400 fourth level is
			// unaffordable and maxed stat 2 cannot rise, so nothing changes.
			click(3, "minus");
			click(1, "plus");
			click(2, "plus");
			Assert.Equal((3, 5, 0, 150), (PlayerPrefs.GetInt("pilot.1.1"), PlayerPrefs.GetInt("pilot.1.2"), PlayerPrefs.GetInt("pilot.1.3"), phpLogin.curMotorBucks));
			// Selling stat 1 from 3 to 2 refunds $300, the price of its third level, giving 450.
			click(1, "minus");
			Assert.Equal((2, 450), (PlayerPrefs.GetInt("pilot.1.1"), phpLogin.curMotorBucks));
		}

		[Fact]
		public void The_arrows_step_through_the_cars_and_tell_whether_the_choice_is_locked()
		{
			// With required ranks 0, 5, 0, car 2 reports a rank lock and car 3 a lock not by rank;
			// the arrows wrap from 3 to 1 and from 1 to 3.
			GameData.s.settings.carPrefabs = new GameObject[0];
			Scenes.prefabs();
			GameData.s.settings.reqRankCars = new[] { 0, 5, 0 };
			Game.curRank = 7;
			garage();
			var right = GameObject.Find("ArrowRight");
			right.SendMessage("OnMouseUp");
			Assert.Equal((2, true, true), (Game.chosenCarNum, btn_garage_Arrow2.curChoiceLocked, btn_garage_Arrow2.curChoiceLockedRank));
			right.SendMessage("OnMouseUp");
			Assert.Equal((3, true, false), (btn_garage_Arrow2.curChosenNum, btn_garage_Arrow2.curChoiceLocked, btn_garage_Arrow2.curChoiceLockedRank));
			right.SendMessage("OnMouseUp");
			Assert.Equal((1, false), (Game.chosenCarNum, btn_garage_Arrow2.curChoiceLocked));
			GameObject.Find("ArrowLeft").SendMessage("OnMouseUp");
			Assert.Equal(3, Game.chosenCarNum);
		}

		[Fact]
		public void Go_shows_why_a_locked_car_cannot_go_and_ignores_clicks_on_it()
		{
			garage();
			var go = GameObject.Find("Go");
			var material = go.GetComponent<Renderer>().material;
			// Hovering swaps the Go texture to "go over", and leaving restores "go".
			go.SendMessage("OnMouseEnter");
			Assert.Equal("go over", material.mainTexture.name);
			go.SendMessage("OnMouseExit");
			Assert.Equal("go", material.mainTexture.name);
			// Left from car 1 wraps to car 3, which needs level 3 while the player is level 1;
			// three labels carry the message.
			GameObject.Find("ArrowLeft").SendMessage("OnMouseUp");
			Loop.Frame();
			Assert.Equal("go locked", material.mainTexture.name);
			Assert.Equal(Enumerable.Repeat("Locked Until Level 3", 3), GUI.drawn.Select(d => d.text));
			GameData.s.settings.reqRankCars[1] = 5;
			GameObject.Find("ArrowLeft").SendMessage("OnMouseUp");
			Loop.Frame();
			Assert.Equal("Locked Until Rank 5", GUI.drawn[0].text);
			// A required level of 999999 changes the message to "Coming Soon!"; clicking Go on a
			// locked car leaves it shown and loads nothing for 3 seconds.
			GameData.s.settings.reqLevelCars[1] = 999999;
			Loop.Frame();
			Assert.Equal("Coming Soon!", GUI.drawn[0].text);
			go.SendMessage("OnMouseUp");
			Loop.Run(3);
			Assert.True(go.GetComponent<Renderer>().enabled);
			Assert.Null(loaded);
		}

		[Fact]
		public void Go_on_a_free_car_hides_the_controls_shows_loading_and_loads_the_map_two_seconds_later()
		{
			garage();
			var go = GameObject.Find("Go");
			go.SendMessage("OnMouseUp");
			// Go on a free car at once shows loading, hides the upgrades and disables the
			// renderers and colliders of Go and both arrows; "Arena" loads between 1.9 and 2.1 s
			// later.
			Assert.True(GarageUI.s.loadingObj.activeSelf);
			Assert.False(GarageUI.s.upgradesPanel.activeSelf);
			foreach (var name in new[] { "Go", "ArrowLeft", "ArrowRight" })
				Assert.False(GameObject.Find(name).GetComponent<Renderer>().enabled || GameObject.Find(name).GetComponent<Collider>().enabled);
			Loop.Run(1.9f);
			Assert.Null(loaded);
			Loop.Run(0.2f);
			Assert.Equal("Arena", loaded);
		}

		[Fact]
		public void Exit_to_lobby_loads_the_splash_scene()
		{
			garage();
			// exitToLobby loads "Splash" within a frame.
			GarageUI.s.exitToLobby();
			Loop.Frame();
			Assert.Equal("Splash", loaded);
		}
	}
}
