/*
 * Runs the Splash scene's login flow against the GameServer Server from startServer(): fetching
 * the Photon app id and region, failing and reconnecting, logging in, making accounts and their
 * refusals, guest play, logout, XP and bucks arithmetic, the upgrades string, status notices, the
 * connection overlay, ad requests and the lobby list. splash() starts one server per test and
 * counts Splash loads so reloads can be checked; account() seeds accounts straight into the
 * server, and login() types into the panel and waits for success or a "PROBLEM" message.
 */
using System.Linq;
using GameServer;
using Play;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Zalritor.Tests
{
	public class LoginTests : World
	{
		Server server;
		/// <summary>
		/// Counts loads including the first Splash, so 2 means exactly one reload.
		/// </summary>
		int splashLoads;
		string info => LoginPanel.s.txtInfo.text;

		/// <summary>The Splash scene against the stand-in server, run until Photon is connected and the welcome shows.</summary>
		void splash(bool waitForWelcome = true)
		{
			// ??= keeps a server the test already made and configured, such as one with a changed
			// region or app id.
			server ??= startServer();
			Scenes.register();
			SceneManager.sceneLoaded += (s, m) => splashLoads++;
			SceneManager.LoadScene("Splash");
			// Failure cases pass false, since no welcome shows and they read the error text
			// instead.
			if (waitForWelcome) Assert.True(Loop.RunUntil(() => LoginPanel.s && PhotonNetwork.connected && info.StartsWith("Welcome"), 5));
		}

		/// <summary>
		/// Writes into the server's dictionary, replacing any account with the same login.
		/// </summary>
		void account(string login, string password, string nickname, int xp = 0, bool banned = false) =>
			server.accounts[login] = new Account { login = login, password = password, nickname = nickname, xp = xp, banned = banned };

		void login(string login, string password)
		{
			LoginPanel.s.inputLogin.text = login;
			LoginPanel.s.inputPass.text = password;
			Loop.Run(0.04f);
			phpLogin.s.startLogin();
			// The run stops on success or any "PROBLEM" text; callers assert which happened.
			Loop.RunUntil(() => phpLogin.logged || info.StartsWith("PROBLEM"), 5);
		}

		[Fact]
		public void Start_up_takes_the_photon_app_and_region_from_the_server_and_offers_a_noob_name()
		{
			server = startServer();
			// The server's region "jp" becomes CloudRegionCode.jp and its app id becomes Photon's
			// AppID.
			server.region = "jp";
			PlayerPrefs.SetString("savedLogin", "pilot");
			splash();
			Assert.Equal("stand-in-app-id", PhotonNetwork.PhotonServerSettings.AppID);
			Assert.Equal(CloudRegionCode.jp, PhotonNetwork.PhotonServerSettings.PreferredRegion);
			Assert.Equal("Welcome to Team Battle !", info);
			Assert.Equal("pilot", LoginPanel.s.inputLogin.text);
			// A fresh nickname is "Noob " and four digits, and the same name becomes the Photon
			// playerName.
			Assert.Matches("^Noob [0-9]{4}$", LoginPanel.s.inputNickname.text);
			Assert.Equal(LoginPanel.s.inputNickname.text, PhotonNetwork.playerName);
			Assert.Equal("login", phpLogin.s.guiMode);
		}

		[Theory]
		[InlineData(false, "Malformed photon region data")]
		[InlineData(true, "Cause: ")]
		public void A_bad_or_missing_server_reply_says_cannot_connect_and_reloads_splash_after_7_s(bool unreachable, string cause)
		{
			server = startServer();
			// An empty app id makes the reply malformed; disposing the server first makes it
			// unreachable, and the cause then starts with "Cause: ".
			server.appId = "";
			if (unreachable) server.Dispose();
			splash(false);
			Loop.Run(1);
			Assert.StartsWith("Cannot connect!\nPlease try again later", info);
			Assert.Contains(cause, info);
			Assert.False(PhotonNetwork.connected);
			// After 1 + 6.2 = 7.2 s Splash has loaded twice, the first load and one reload near 7
			// s.
			Loop.Run(6.2f);
			Assert.Equal(2, splashLoads);
		}

		[Fact]
		public void Photon_reconnects_after_losing_the_connection_and_the_panel_shows_the_state_meanwhile()
		{
			splash();
			// Losing the connection shows "Connecting", and the welcome returns within a second.
			PhotonNetwork.Disconnect();
			Loop.Run(0.04f);
			Assert.Equal("Connecting", info);
			Assert.True(Loop.RunUntil(() => info.StartsWith("Welcome"), 1));
			Assert.True(PhotonNetwork.connected);
		}

		[Fact]
		public void Logging_in_reads_the_account_strips_typed_symbols_and_shows_the_player_in_the_lobby()
		{
			splash();
			account("pilot", "secret", "Ace", 450);
			// "pi-lot!" is stripped to "pilot"; the account "top" with more XP is expected to put
			// pilot second, hence "Rank 2".
			account("top", "x", "Top", 1000);
			login("pi-lot!", "secret");
			Assert.True(phpLogin.logged);
			Assert.Equal("pilot", Game.login);
			Assert.Equal("pilot", PlayerPrefs.GetString("savedLogin"));
			Assert.Equal("Ace", PlayerPrefs.GetString("nickname"));
			// 450 XP gives level 3 with 450 XP to go and $1,100.
			Loop.Run(0.2f);
			var ui = SplashUI.s;
			Assert.Equal(new[] { "Ace", "Level 3", "450 XP (450 to next level)", "$1,100", "Rank 2" },
				new[] { ui.txtNickname.text, ui.txtLevel.text, ui.txtXP.text, ui.txtBucks.text, ui.txtRank.text });
			Assert.True(ui.lobbyPanel.activeSelf);
			Assert.False(LoginPanel.s.gameObject.activeSelf);
		}

		/// <summary>
		/// Each case seeds "pilot" and a banned "outlaw"; the newAccount cases switch the panel
		/// first and clash with pilot's login or its nickname "Ace".
		/// </summary>
		[Theory]
		[InlineData("login", "pilot", "wrong", "", "PROBLEM!\nYour Login or Password is wrong!")]
		[InlineData("login", "ghost", "x", "", "PROBLEM!\nWe cannot find that Login.\nHave you created an account?")]
		[InlineData("login", "", "", "", "PROBLEM!\nYou must enter your Login and Password!")]
		[InlineData("login", "outlaw", "x", "", "PROBLEM!\nYou have been banned!\nContact: support@game-studio.example")]
		[InlineData("newAccount", "pilot", "x", "Newbie", "PROBLEM!\nThat Login ID already exists!\n(Please choose another)")]
		[InlineData("newAccount", "newbie", "x", "Ace", "PROBLEM!\nNickname \"Ace\" already exists!\n(Please choose another)")]
		public void A_refused_login_or_account_says_why_and_stays_logged_out(string mode, string login, string password, string nickname, string problem)
		{
			splash();
			account("pilot", "secret", "Ace");
			account("outlaw", "x", "Outlaw", banned: true);
			if (mode == "newAccount") LoginPanel.s.SetMode(LoginPanel.LoginPanelMode.NewAccount);
			LoginPanel.s.inputNickname.text = nickname;
			// this.login is needed because the parameter login hides the method.
			this.login(login, password);
			Loop.Frame();
			Assert.Equal(problem, info);
			Assert.False(phpLogin.logged);
		}

		[Fact]
		public void A_new_account_is_made_with_a_clean_nickname_and_logged_in()
		{
			splash();
			LoginPanel.s.SetMode(LoginPanel.LoginPanelMode.NewAccount);
			Assert.True(LoginPanel.s.inputNickname.gameObject.activeSelf);
			// The nickname filter removes the offending word, leaving "Ace", which is stored on
			// the server and joins its lobby list within a second.
			LoginPanel.s.inputNickname.text = "shitAce";
			login("rookie", "pw");
			Assert.True(phpLogin.logged);
			// This welcome differs in case and spacing from the start-up one.
			Assert.Equal("Welcome To Team Battle!", info);
			Assert.Equal("Ace", server.accounts["rookie"].nickname);
			Assert.Equal("rookie", PlayerPrefs.GetString("savedLogin"));
			Assert.Equal("rookie", Game.login);
			Assert.True(Loop.RunUntil(() => server.lobby.Contains("Ace"), 1));
			Assert.True(SplashUI.s.lobbyPanel.activeSelf);
			Assert.Equal(("Ace", "Level 1"), (SplashUI.s.txtNickname.text, SplashUI.s.txtLevel.text));
		}

		[Fact]
		public void Back_from_the_garage_a_logged_in_player_is_in_the_lobby()
		{
			splash();
			account("pilot", "secret", "Ace", 450);
			login("pilot", "secret");
			// Login state survives a trip to the Garage: leaving it shows the lobby with the same
			// name and level.
			SceneManager.LoadScene("Garage");
			Loop.Frame();
			GarageUI.s.exitToLobby();
			Loop.Run(0.5f);
			Assert.True(SplashUI.s.lobbyPanel.activeSelf);
			Assert.Equal(("Ace", "Level 3"), (SplashUI.s.txtNickname.text, SplashUI.s.txtLevel.text));
		}

		[Fact]
		public void Playing_as_a_guest_makes_an_account_for_the_address_and_logs_into_it()
		{
			splash();
			phpLogin.s.playAsGuest();
			Assert.True(Loop.RunUntil(() => phpLogin.logged, 10));
			Assert.Equal("ip127001", Game.login);
			Assert.Equal("ip127001", phpLogin.formLogin);
			Assert.False(phpLogin.isGuest);
			Assert.Equal("Guest 1", SplashUI.s.txtNickname.text);
			Assert.Equal("", PlayerPrefs.GetString("savedLogin"));
		}

		[Fact]
		public void XP_gives_the_level_the_xp_needed_and_the_bucks_left_after_the_chosen_cars_upgrades()
		{
			phpLogin.formLogin = "pilot";
			PlayerPrefs.SetInt("pilot.1.1", 2);
			phpLogin.curXP = 450;
			phpLogin.updateXPstats();
			// At 450 XP the level is 3 with a total of 1100 bucks; stat 1 at level 2 cost 100 +
			// 200, leaving 800.
			Assert.Equal((3, 450, 1100, 800), (phpLogin.curLevel, phpLogin.xpNeeded, phpLogin.totalMotorBucks, phpLogin.curMotorBucks));
			Assert.Equal(3, Game.curPlayerLevel);
			PlayerPrefs.SetInt("pilot.1.2", 5);
			// Stat 2 at level 5 adds 100 + 200 + 300 + 400 + 500 = 1500, bringing the spend to
			// 1800 against 1100, and both stats are then back at 0.
			phpLogin.updateXPstats();
			Assert.Equal(0, PlayerPrefs.GetInt("pilot.1.1"));
			Assert.Equal(0, PlayerPrefs.GetInt("pilot.1.2"));
		}

		[Fact]
		public void The_country_code_is_saved_on_the_account_at_login()
		{
			splash();
			account("pilot", "secret", "Ace");
			PlayerPrefs.SetString("CountryCode", "DE ");
			login("pilot", "secret");
			// The saved "DE " reaches the account trimmed to "DE".
			Assert.True(Loop.RunUntil(() => server.accounts["pilot"].countryCode == "DE", 1));
		}

		[Fact]
		public void Logging_out_of_a_guest_session_forgets_its_login_and_shows_the_form_again()
		{
			splash();
			phpLogin.s.playAsGuest();
			Assert.True(Loop.RunUntil(() => phpLogin.logged, 10));
			phpLogin.logout();
			Loop.Frame();
			Assert.False(phpLogin.logged);
			// Logging out clears the form login, the IP login and Game.login, empties the login
			// field and returns to the form with the start-up welcome.
			Assert.Equal(("", "", ""), (phpLogin.formLogin, phpLogin.loggedWithIP, Game.login));
			Assert.Equal("", LoginPanel.s.inputLogin.text);
			Assert.False(SplashUI.s.lobbyPanel.activeSelf);
			Assert.True(LoginPanel.s.gameObject.activeSelf);
			Assert.Equal("Welcome to Team Battle !", info);
		}

		[Fact]
		public void The_upgrades_text_lists_the_chosen_cars_levels_and_reads_back()
		{
			phpLogin.formLogin = "pilot";
			Game.chosenCarNum = 2;
			PlayerPrefs.SetInt("pilot.2.1", 1);
			PlayerPrefs.SetInt("pilot.2.4", 2);
			var txt = phpLogin.getUpgradesTxt();
			// Car 2's four stat levels are each followed by a dot, so 1, 0, 0, 2 give "1.0.0.2.",
			// and getUpgradesList parses them back.
			Assert.Equal("1.0.0.2.", txt);
			Assert.Equal(new[] { 1, 0, 0, 2 }, phpLogin.getUpgradesList(txt));
		}

		[Fact]
		public void NetworkStatus_tells_its_listener_each_change_of_the_login()
		{
			var seen = new System.Collections.Generic.List<NetStatus>();
			NetworkStatus.onStatusChange = seen.Add;
			splash();
			account("pilot", "secret", "Ace");
			login("pilot", "secret");
			// Distinct drops repeats; DirectConnectEditor is seen before LoggedIn.
			Assert.Equal(new[] { NetStatus.DirectConnectEditor, NetStatus.LoggedIn }, seen.Distinct());
			Assert.Equal(NetStatus.LoggedIn, NetworkStatus.curStatus);
		}

		[Fact]
		public void ShowStatusWhenConnecting_shows_the_connection_until_in_a_room()
		{
			var status = add<ShowStatusWhenConnecting>();
			status.Skin = new GUISkin { customStyles = new[] { new GUIStyle() } };
			PhotonNetwork.ConnectUsingSettings("1.0");
			Loop.Frame();
			// Two labels are drawn, the state alone and with "Status: " in front; the second
			// follows the state to ConnectedToMaster.
			Assert.Equal(new[] { "Connecting", "Status: Connecting" }, GUI.drawn.Select(d => d.text));
			Loop.Run(0.4f);
			Assert.Equal("Status: ConnectedToMaster", GUI.drawn[1].text);
			PhotonNetwork.CreateRoom(null);
			Loop.Frame();
			// Entering a room disables the overlay; in single player a new one is gone after a
			// frame.
			Assert.False(status.enabled);
			Game.isSinglePlayer = true;
			var single = add<ShowStatusWhenConnecting>();
			Loop.Frame();
			Assert.False(single);
		}

		[Fact]
		public void ShowAd_asks_for_an_ad_after_a_round_and_once_after_login()
		{
			// A finished round makes the Splash start request one ad; logging in requests a second
			// and sets hasShownLogginAd.
			Poki.s.finishedRound = true;
			splash();
			Assert.Equal(1, Poki.s.adsRequested);
			account("pilot", "secret", "Ace");
			login("pilot", "secret");
			Loop.Run(1);
			Assert.Equal(2, Poki.s.adsRequested);
			Assert.True(Poki.s.hasShownLogginAd);
		}

		[Fact]
		public void The_lobby_list_on_the_server_gets_the_player_and_the_chat_shows_it()
		{
			splash();
			// Bob is already listed; the client adds "Ace" after him and the chat shows the names
			// one per line in that order.
			server.lobby.Add("Bob");
			phpLogin.formNickname = "Ace";
			mgChat.s.startAddLobbyPlayer();
			Assert.True(Loop.RunUntil(() => mgChat.s.txtLobby.text == "Bob\nAce", 1));
		}
	}
}
