/*
 * Runs the account flow for the splash scene against a PHP backend and the Photon network. Awake
 * builds every backend URL from the host settings, and Start fetches the Photon AppID and region.
 * Only after that reply parses does FixedUpdate begin retrying the connection and init prepare the
 * login panel. Update mirrors the connection state into the panel and sanitizes input each frame.
 * The Login coroutine posts the form, parses the '~'-separated reply through readSavedPlayerData
 * and, on success, sets logged, which publishes the status through NetworkStatus. XP, level, rank
 * and the upgrade budget live in static fields shared with Game and SplashUI, and updateXPstats
 * recomputes them.
 */
using System.Text.RegularExpressions;
using System.Collections.Generic;
using System.Collections;
using Zalritor;
using UnityEngine;
using UnityEngine.Networking;

namespace Zalritor {
public class phpLogin : MonoBehaviour
{
	/// <summary>
	/// Login name the server returned for a guest session; when non-empty it replaces formLogin in
	/// rank and country requests and keeps the login from being saved to PlayerPrefs.
	/// </summary>
	public static string loggedWithIP = string.Empty;

	/// <summary>
	/// XP value from the last updateXPstats call; -1 means none yet, so the next call always
	/// requests the rank.
	/// </summary>
	public static int updateXPstats_prevXP = -1;
	public static string formLogin = string.Empty;
	public static string formNickname = string.Empty;
	public static string formPassword = string.Empty;
	static public string hash = "YOUR_LOGIN_HASH";

	public static string savedLogin = string.Empty;

	public static bool useIdNet = false;

    // log in
    #region Log In Status
    public Rect quitBtnRect = new Rect(0, 145, 300, 28);

    public bool countryDataEnabled = true;

	public int width = 250;
	public int formTextWidth = 300;
	public int height = 170;
	public float statusBoxX = 1f;
	public float statusBoxXidnet = 1.14f;
	public float statusBoxY = 0.5f;

	[HideInInspector]
	public string formText = string.Empty;
	public string guiMode = "login";
	[HideInInspector]
	public bool newIdNetAccount = false;

	string assignNickname = string.Empty;

	private static bool _logged = false;
	/// <summary>
	/// Setting this always publishes a status: true becomes LoggedIn and false becomes
	/// DirectConnectEditor, and NetworkStatus fires its change callback either way.
	/// </summary>
	public static bool logged
    {
        get => _logged;
		private set
        {
			_logged = value;
			NetworkStatus.curStatus = _logged ? NetStatus.LoggedIn : NetStatus.DirectConnectEditor;
        }
    }

	public static bool isGuest = false;

	public static bool lockForms = false;

	public static int curXP; // player's current total EXP
	public static int initXP; // player's original EXP when logged in (signifies level)

	public static int accountStatusNum = 0;
	public static bool chatBanned = false;

	Game g;
	#endregion

	public float PanelX;
	public float PanelY;
	public GUISkin customSkin;

	private WWW www;

	static public string phpPath;
	static public string phpChatPath;
	static public string URL_reportPlayer;
	static public string URL_getPhotonAppID;
	static public string URL_playerUpdate;
	static public string URL_getLeaders;
	static public string URL_getRank;
	static public string URL_playerSetCountryCode;
	#region Static Variables
	static public int curLevel;
	static public int curRank;

	static public int xp; // player's current total EXP
	static public int xpNeeded;
	static public int curMotorBucks;
	static public int totalMotorBucks;
	static public int curTecsiBucks;

	#endregion

	public static int playerIDnum;
	public static phpLogin _phpLogin;
	public static SplashUI splashUI;
	public static phpLogin s;

	/// <summary>
	/// Set only after the AppID reply parses; FixedUpdate does not try to connect before that.
	/// </summary>
	bool hasPhotonAppID;
	/// <summary>
	/// Counts FixedUpdate steps spent disconnected; FixedUpdate and Update reset it to zero once
	/// connected.
	/// </summary>
	int cPhotonConnectAttempt = 0;
	bool isUnableToConnect = false;
	bool waitingForPhotonConnect = false;
	/// <summary>
	/// Time.time of the last login request; zero means no throttle, so the next Login call is sent
	/// at once.
	/// </summary>
	float timeOfLastLoginAttempt;

	void Awake()
	{
	#region GET VARIABLES

		s = this;
		useIdNet = false;

		// Start's AppID request and every later post depend on these URLs being built here first.
		phpPath = GameData.s.settings.host + "/games/" + Game.title + "/" + Game.phpFolder + "/";
		phpChatPath = phpPath;
		URL_getPhotonAppID = phpPath + "getPhotonAppIDregion.php";
		URL_reportPlayer = phpPath + "reportPlayer.php";
		URL_playerUpdate = phpPath + "playerUpdate.php";
		URL_getLeaders = phpPath + "getLeaders.php";
		URL_getRank = phpPath + "getRank.php";
		URL_playerSetCountryCode = phpPath + "playerSetCountryCode.php";

	guiMode = "login";
		newIdNetAccount = false;

		// _phpLogin and s both end up referring to a phpLogin instance; static methods such as
		// logout and updateXPstats use _phpLogin to run coroutines and call init.
		_phpLogin = FindObjectOfType(typeof(phpLogin)) as phpLogin;
		splashUI = FindObjectOfType(typeof(SplashUI)) as SplashUI;
		if (useIdNet) {
			guiMode = "loginIDNET";
		}

		g = Game.s;
	#endregion
	}

	void Start()
	{
		// Assigning false still runs the setter, so DirectConnectEditor is published before any
		// connection starts.
		if (!logged) {
			logged =  false;
		}
		StartCoroutine(getPhotonAppID());
	}

	IEnumerator getPhotonAppID()
	{
		Debug.Log("getPhotonAppID: " + URL_getPhotonAppID);
		WWW www = new WWW(URL_getPhotonAppID);
		yield return www;

		if (mgExtensions.hasError(www))
		{
			Debug.LogError("www error: " + www.error + ":" + mgExtensions.text(www));
			unableToConnect(www.error);
		}
		else
		{
			string data = mgExtensions.text(www);
			// The reply is expected as AppID~region, for example "abc~eu"; fewer than two fields
			// counts as a failure.
			string[] elems = data.Split('~');

			if (elems.Length > 1)
			{
				PhotonNetwork.PhotonServerSettings.AppID = elems[0];
				PhotonNetwork.PhotonServerSettings.PreferredRegion = getCloudRegionByName(elems[1]);
				hasPhotonAppID = true;
				Debug.Log("AppID: " + PhotonNetwork.PhotonServerSettings.AppID);
				Debug.Log("PreferredRegion: " + PhotonNetwork.PhotonServerSettings.PreferredRegion);

				// init runs only after the AppID is stored, so the login panel appears once a
				// connection is possible.
				init();
			}
			else
				unableToConnect("Malformed photon region data");
		}

		www.Dispose();
	}

	void unableToConnect(string cause)
	{
		isUnableToConnect = true;
		LoginPanel.s.txtInfo.text = "Cannot connect!\n" +
		                            "Please try again later\n" +
		                            "Support: support@game-studio.example\n" +
			                        "Cause: " + cause;

		// Gives the player seven seconds to read the message before the Splash scene is loaded
		// again.
		Invoke("reloadScene", 7);
	}

	void reloadScene()
	{
		UnityEngine.SceneManagement.SceneManager.LoadScene("Splash");
	}

	/// <summary>
	/// Maps the region field of the AppID reply to a Photon region code; null or any unlisted name
	/// falls back to us.
	/// </summary>
	CloudRegionCode getCloudRegionByName(string regionName)
	{
		if (regionName != null)
		{
			switch (regionName)
			{
				case "eu":
					return CloudRegionCode.eu;
				case "us":
					return CloudRegionCode.us;
				case "asia":
					return CloudRegionCode.asia;
				case "jp":
					return CloudRegionCode.jp;
				case "au":
					return CloudRegionCode.au;
				case "usw":
					return CloudRegionCode.usw;
				case "sa":
					return CloudRegionCode.sa;
				case "cae":
					return CloudRegionCode.cae;
				case "kr":
					return CloudRegionCode.kr;
			}
		}

		return CloudRegionCode.us;
	}

	public void init()
	{
		LoginPanel.s.gameObject.SetActive(true);
		// Single player skips the server: the player counts as a logged-in guest at once, which
		// also makes Update hide the login panel.
		if (Game.isSinglePlayer)
		{
			logged = true;
			print("logged=" + logged);
			isGuest = true;
		}
		else
			showWelcome();

		if (!useIdNet) {
			formLogin = PlayerPrefs.GetString("savedLogin");
			LoginPanel.s.inputLogin.text = formLogin;
		}

		// Assign default noob name
		assignNickname = "Noob " + Random.Range(1000, 9999);
		PhotonNetwork.playerName = assignNickname;
		LoginPanel.s.inputNickname.text = assignNickname;

		// After logout, logged is false, so this branch is taken only on the single-player path.
		if (logged)
		{
			mgChat.s.startAddLobbyPlayer();
		}
	}

	void showWelcome()
	{
		LoginPanel.s.SetMode(LoginPanel.LoginPanelMode.Login);
		formText = "Welcome to " + GameData.s.settings.displayTitle + " !";
	}

	void FixedUpdate()
	{
		// Retries are counted in fixed steps, so their timing follows the physics timestep rather
		// than the frame rate.
		if (Game.isSinglePlayer || isUnableToConnect)
			return;

		// Ready to connect now!
		if (hasPhotonAppID && !PhotonNetwork.connected)
		{
			cPhotonConnectAttempt++;
			// Step 700 gives up: any connection in progress is dropped and the scene is reloaded.
			if (cPhotonConnectAttempt == 700)
			{
				if (PhotonNetwork.connectionState != ConnectionState.Disconnecting)
				{
					PhotonNetwork.Disconnect();
				}

				reloadScene();
			}
			else
			if ((cPhotonConnectAttempt == 1 || cPhotonConnectAttempt % 120 == 0) &&
			    PhotonNetwork.connectionState != ConnectionState.Connecting &&
			    PhotonNetwork.connectionState != ConnectionState.InitializingApplication &&
			    PhotonNetwork.connectionState != ConnectionState.Disconnecting)
			{
				if (PhotonNetwork.connectionState == ConnectionState.Disconnected)
				{
					PhotonNetwork.ConnectUsingSettings(Game.gameVersion);
				}
			}
		}
		else
			cPhotonConnectAttempt = 0;
	}

	/// <summary>
	/// Fills the form fields from the given values, saves the nickname to PlayerPrefs and starts
	/// Login right away.
	/// </summary>
	public void initializeIDnetUser(string _email, string _nickname)
	{
		formText = "...Connecting...";
		formLogin = _email;
		formPassword = _email;
		formNickname = _nickname;
		PlayerPrefs.SetString("nickname", _nickname);
		StartCoroutine(Login());
	}

	bool pressingEnter = false;

	void OnGUI()
	{
		pressingEnter = (Event.current.type == EventType.keyDown && Event.current.keyCode == KeyCode.Return);
	}

	void Update()
	{
		if (isUnableToConnect)
			return;

		if (logged|| Game.isSinglePlayer)
		{
			if(LoginPanel.s.gameObject.activeSelf)
				LoginPanel.s.gameObject.SetActive(false);

			return;
		}
		else
		if(!LoginPanel.s.gameObject.activeSelf)
			LoginPanel.s.gameObject.SetActive(true);

		// Shows the formText from earlier work, since formText is updated below and by Login after
		// this assignment.
		LoginPanel.s.txtInfo.text = formText;

		if (!PhotonNetwork.connected)
		{
			waitingForPhotonConnect = true;
			formText = string.Empty + PhotonNetwork.connectionState;
		}
		else
		{
			cPhotonConnectAttempt = 0;

			// Switches the panel to the welcome state once, on the first frame after a connection
			// is made.
			if (waitingForPhotonConnect)
			{
				waitingForPhotonConnect = false;
				showWelcome();
			}

			// While Login has a request or follow-up in progress, the input fields are covered and
			// left untouched.
			if (lockForms) {
				LoginPanel.s.lockFormsObj.SetActive(true);
				return;
			}
			else
				LoginPanel.s.lockFormsObj.SetActive(false);
				
			switch (guiMode)
			{
				case "login":
					formLogin = LoginPanel.s.inputLogin.text;
					// Anything other than ASCII letters, digits and spaces is stripped from the
					// field as it is typed; for example "ab-c!" becomes "abc".
					LoginPanel.s.inputLogin.text = Regex.Replace(formLogin, @"[^a-zA-Z0-9 ]", string.Empty);

					formPassword = LoginPanel.s.inputPass.text;
					LoginPanel.s.inputPass.text = Regex.Replace(formPassword, @"[^a-zA-Z0-9 ]", string.Empty);
					break;
				
				case "newAccount":
					formLogin = LoginPanel.s.inputLogin.text;
					LoginPanel.s.inputLogin.text = Regex.Replace(formLogin, @"[^a-zA-Z0-9 ]", string.Empty);
					
					formPassword = LoginPanel.s.inputPass.text;
					LoginPanel.s.inputPass.text = Regex.Replace(formPassword, @"[^a-zA-Z0-9 ]", string.Empty);
					
					assignNickname = LoginPanel.s.inputNickname.text;
					// Nicknames shorter than two characters are left alone and not saved.
					if (assignNickname.Length > 1)
					{
						assignNickname = Badwords.CleanNickname(assignNickname);
						LoginPanel.s.inputNickname.text = assignNickname;

						if (assignNickname.Length == 0)
							assignNickname = string.Empty;
						else
						{
							string trimmedNickname = assignNickname.Trim();
							// Short names are padded with dashes, so "Al" becomes "-Al-"; Login
							// sends the padded form, while the field keeps the unpadded text.
							if (trimmedNickname.Length < 3)
							{
								trimmedNickname = "-" + trimmedNickname + "-";
							}
							formNickname = trimmedNickname;
							PlayerPrefs.SetString("nickname", trimmedNickname);
						}
					}
					LoginPanel.s.inputNickname.text = assignNickname;
					break;
			}
		}
	}

	/// <summary>
	/// Clears the credentials and marks the session as a guest, so Login sends fixed guest values
	/// and asks the server for a nickname.
	/// </summary>
	public void playAsGuest()
	{
		curXP = 0;
		formLogin = string.Empty;
		formPassword = string.Empty;
		lockForms = true;
		isGuest = true;

		startLogin();
	}

	public void startLogin()
	{
		StartCoroutine(Login());
	}

	/// <summary>
	/// Login
	/// </summary>
	IEnumerator Login()
	{
		print("Login()");

		formText = "...Connecting...";

		// A call after a successful login only refreshes the lobby UI instead of sending another
		// request.
		if (logged)
		{
			print("WARNING:  Already logged in!  (ABORT)");
			splashUI.updateUI();
			splashUI.showLobby();
			yield break;
		}
		lockForms = true;

		// Requests other than account creation are spaced at least five seconds apart; the loop
		// polls once a second until that time has passed.
		if (guiMode != "newAccount")
		{
			while (timeOfLastLoginAttempt > 0 && Time.time - timeOfLastLoginAttempt < 5f)
			{
				print("WAITING FOR 5 SECONDS BEFORE CALLING ANOTHER LOGIN()...");
				formText = "...Connecting...";
				yield return new WaitForSeconds(1);
			}
		}
		
		timeOfLastLoginAttempt = Time.time;

		WWWForm form = new WWWForm();
		form.AddField("hash", hash);
		if (isGuest)
		{
			form.AddField("formLogin", "Guest");
			form.AddField("formPassword", "Guest");
			form.AddField("requestNickname", "1");
		}
		else
		{
			form.AddField("formLogin", formLogin);
			form.AddField("formPassword", formPassword);
			form.AddField("formNickname", formNickname);
			Debug.Log("AddField:formNickname=" + formNickname);
		}

		// A pending new-account flag overrides guiMode once and is then cleared, so only one
		// request carries it.
		if (newIdNetAccount) {
			form.AddField("guiMode", "newAccount");
			newIdNetAccount = false;
		}
		else
			form.AddField("guiMode", guiMode);

		print(phpPath + "playerLogin.php");
		UnityWebRequest www = UnityWebRequest.Post(phpPath + "playerLogin.php", form);
		www.chunkedTransfer = false;
		www.useHttpContinue = false;
		yield return www.SendWebRequest();

		print("www.downloadHandler.text=" + www.downloadHandler.text);

		// Forms are unlocked as soon as the reply arrives; the success path locks them again while
		// it finishes.
		lockForms = false;

		if (mgExtensions.hasError(www))
		{
			print("www.error=" + www.error + "   :   www.text()=" + mgExtensions.text(www));
			formText = "Cannot Connect! (Sorry)\nEmail support at: support@game-studio.example\n";
			www.Dispose();
		}
		else
		{
			if (readSavedPlayerData(mgExtensions.text(www)))
			{
				// Only a named account's login is remembered; guest sessions that received a
				// server login are not saved.
				if (loggedWithIP.Length == 0) {
					PlayerPrefs.SetString("savedLogin", formLogin);
				}

			    if (formNickname.Length > 0)
				{
					formText = "Welcome Back, " + formNickname + "!";
				}
			    else
			    {
			        formText = string.Empty;
			    }

				formText += "\n...Connecting...";
				lockForms = true;
				yield return new WaitForSeconds(1);

				if (isGuest)
				{
					// A guest reply of seven or more characters counts as success: the returned
					// login becomes both login and password, so later requests use the same
					// identity.
					if (mgExtensions.text(www).Length >= 7)
					{
						// Use the same login/password as "loggedWithIP" so that you won't have sync issues
						www.Dispose();
						formLogin = loggedWithIP;
						formPassword = loggedWithIP;
						Game.login = loggedWithIP;

						logged = true;
						isGuest = false;
						timeOfLastLoginAttempt = 0;
					}
					else
					{
						// A ban reply ends the attempt with the forms still locked, so the panel
						// stays covered.
						if (mgExtensions.text(www) == "banned")
						{
							formText = "PROBLEM!\n" + "You have been banned!\n" +
							           "Contact: support@game-studio.example";

							isGuest = false;
							logged = false;
							loggedWithIP = string.Empty;
							lockForms = true;
							yield break;
						}

						print("WARNING: www.text()==" + mgExtensions.text(www));
						loggedWithIP = string.Empty;
					}
				}
				else
				{
					print("logged in:   www.text()=" + mgExtensions.text(www));
					logged = true;
					isGuest = false;
					Game.login = formLogin;
					www.Dispose();
				}
				// Each path that did not exit above reaches this point to compute level and
				// budget, request rank and country code, and enter the lobby.
				updateXPstats();
				StartCoroutine(savePlayerCountryCode());
				mgChat.s.startAddLobbyPlayer();

				if (splashUI) {
					splashUI.updateUI();
					splashUI.showLobby();
				}
			}
			else
			{
				print("readSavedPlayerData returned false!");
				print("formNickname="+formNickname);
				print("www.text()=" + mgExtensions.text(www));
				// Replies without a '~' are single status words; an unlisted word leaves formText
				// at its connecting text and only frees the forms.
				switch (mgExtensions.text(www))
				{
					case "banned":
						formText = "PROBLEM!\n" + "You have been banned!\n" +
						           "Contact: support@game-studio.example";

						isGuest = false;
						logged = false;
						loggedWithIP = string.Empty;
						lockForms = true;
						yield break;

					case "missingLoginOrPass":
						formText = "PROBLEM!\n" +  "You must enter your Login and Password!";
						break;
					case "wrongPassword":
						formText = "PROBLEM!\n" +  "Your Login or Password is wrong!";
						formPassword = string.Empty;
						break;
					case "noAccount":
						// With useIdNet set, an unknown login turns into an immediate
						// account-creation request, which also skips the five-second wait.
						if (useIdNet) {
							print("noAccount, so Create new account:"+formLogin+":"+formNickname);
							guiMode = "newAccount";
							startLogin();
							yield break;
						}else{
							formPassword = string.Empty;
							formText = "PROBLEM!\n" +  "We cannot find that Login.\n" +
								"Have you created an account?";
						}
						break;
					// The server created a guest account; Login runs again in login mode and,
					// because the last attempt was just stamped, waits about five seconds first.
					case "createdIPAccount":
						guiMode = "login";
						www.Dispose();
						StartCoroutine(Login());
						yield break;

					case "createdAccount":
						formText = "Welcome To " + GameData.s.settings.displayTitle +"!";
						PlayerPrefs.SetString("savedLogin", formLogin);
						PlayerPrefs.SetString("nickname", formNickname.Trim());

						// A new account starts at zero XP; the one-second pause lets the welcome
						// text show before logged is set and the lobby data is fetched.
						curXP = 0;
						if (formLogin != null && formLogin.Length > 0)
						{
							PhotonNetwork.playerName = formLogin;
						}
						lockForms = true;
						yield return new WaitForSeconds(1);

						Game.login = formLogin;
						logged = true;
						isGuest = false;
						updateXPstats();
						StartCoroutine(savePlayerCountryCode());
						mgChat.s.startAddLobbyPlayer();
						break;

					case "accountAlreadyExists":
						formText = "PROBLEM!\n" +  "That Login ID already exists!\n" +
							"(Please choose another)";
						break;

					// The rejected nickname is cleared from memory, from the field and from
					// PlayerPrefs, so it is not sent again.
					case "nicknameTaken":
						formText = "PROBLEM!\n" +  "Nickname \"" + formNickname + "\" already exists!\n" +
						           "(Please choose another)";

						formNickname = string.Empty;
						LoginPanel.s.inputNickname.text = string.Empty;
						
						PlayerPrefs.SetString("nickname", string.Empty);
						break;
				}

				www.Dispose();
			}
		}
	}

	/// <summary>
	/// Read SAVE GAME
	/// </summary>
	bool readSavedPlayerData (string webdata)
	{
		// All XP, rank and level stats are cleared first, so a reply that fails to parse leaves
		// them at zero.
		curXP = 0;
		xp = 0;
		xpNeeded = 0;
		initXP = 0;
		curRank = 0;
		Game.curRank = curRank;
		curLevel = 0;
		Game.curPlayerLevel = curLevel;

		updateXPstats_prevXP = -1;

		PhotonNetwork.playerName = formLogin;

		// A success reply has at least two '~'-separated fields (name, XP and an optional account
		// status); for example "racer~1500~1" gives nickname racer, initXP 1500 and chatBanned
		// true.
		string[] values = webdata.Split('~');

		if (values.Length > 1) {
			if (values[0] != null && values[0].Length > 0) {
				// For guests the first field is the server-assigned login and the third is the
				// nickname; blanking values[2] afterwards keeps the nickname from being parsed as
				// an account status.
				if (isGuest) {
					loggedWithIP = values[0];
					if (values.Length >= 3 && values[2].Length > 0) {
						assignNickname = values[2];
						values [2] = string.Empty;
					}
					formNickname = assignNickname;
					PlayerPrefs.SetString("nickname", assignNickname);
				} else {
					if (useIdNet) {
						values[0] = formNickname;
					}
					PlayerPrefs.SetString("nickname", values[0]);
					formNickname = values[0];
					print ("values[0]=" + values[0]);
				}
			} else {
				print ("WARNING!  nickname data is missing!");
			}

			if (values.Length > 1 && values [1].Length > 0) {
				// int.Parse throws a FormatException if the field is not a plain integer, which
				// ends the calling coroutine.
				initXP = int.Parse (values [1]);
				print ("FOUND initXP:" + initXP);
				curXP = initXP;
				updateXPstats ();

				if (values.Length > 2 && values [2].Length > 0) {
					accountStatusNum = int.Parse (values [2]);
					chatBanned = (accountStatusNum == 1);

					print ("accountStatusNum=" + accountStatusNum);
					print ("chatBanned=" + chatBanned);
				}
			} else {
				initXP = 0;
				print ("xp data is missing! RESET initXP=" + initXP);
			}
			return true;
		}
		
		print ("No Values found for:" + loggedWithIP);
		print ("webdata=" + webdata);
		print ("values.Length=" + values.Length);
		return false;
	}

    /// <summary>
    /// Posts the login name to the rank endpoint and stores the integer reply in curRank and
    /// Game.curRank; guests without a form login are looked up by loggedWithIP.
    /// </summary>
    public static IEnumerator UpdateRank()
    {
    	int rank = 0;

		WWWForm form = new WWWForm();
		if (formLogin.Length == 0 && loggedWithIP.Length > 0) {
			form.AddField("loginName", loggedWithIP);
		} else {
			form.AddField("loginName", formLogin);
			print ("getRank for: " + formLogin);
		}

		UnityWebRequest www = UnityWebRequest.Post(URL_getRank, form);
		www.chunkedTransfer = false;
		www.useHttpContinue = false;
		yield return www.SendWebRequest();

		if (mgExtensions.hasError(www))
		{
			print(www.error);
			www.Dispose();
		}
		else
		{
			string rankTxt = mgExtensions.text(www);
			www.Dispose();
			rank = int.Parse (rankTxt);

			curRank = rank;
			Game.curRank = curRank;

			if (splashUI) {
				splashUI.updateUI();
			}
		}
    }

	/// <summary>
	/// Resets the session and re-runs init and the splash UI; formLogin is cleared only for
	/// server-assigned guest logins, so a named account's login stays in memory.
	/// </summary>
	public static void logout()
	{
		formPassword = string.Empty;
		isGuest = false;
		logged =  false;
		lockForms = false;
		initXP = 0;

		if (loggedWithIP.Length > 0)
		{
			loggedWithIP = string.Empty;
			formLogin = string.Empty;
			savedLogin = null;
		}

		LoginPanel.s.inputPass.text = string.Empty;
		LoginPanel.s.inputLogin.text = string.Empty;
		LoginPanel.s.inputNickname.text = string.Empty;

		Game.login = string.Empty;

		_phpLogin.init();
		splashUI.init();
		_phpLogin.guiMode = "login";
	}

	/// <summary>
	/// Recomputes level and upgrade budget from curXP and pushes them to Game, the client and
	/// SplashUI; the rank is re-requested only when XP differs from the previous call.
	/// </summary>
	public static void updateXPstats()
	{
		if (formLogin == "Guest") {
			print("ABORT updateXPstats, waiting for formLogin...");
			return;
		}

		xp = curXP;
		xpNeeded = Game.calcXPNeededForNextLevel();
		curLevel = Game.calcLevel(xp);

		if (!Game.isSinglePlayer && curXP != updateXPstats_prevXP && _phpLogin != null)
		{
			_phpLogin.StartCoroutine(UpdateRank());
		}
		updateXPstats_prevXP = xp;

		// The budget grows triangularly with level: with startCash 100, bucksPerLevel 50 and level
		// 4, floor(4*5/2) = 10, so the total is 100 + 10*50 = 600.
		totalMotorBucks = GameData.s.settings.startCash + 
		                  Mathf.FloorToInt(curLevel * (curLevel + 1) / 2f) * GameData.s.settings.bucksPerLevel;
		curMotorBucks = 0;

		// Spending is checked only when a car is chosen; if its saved upgrades cost more than the
		// budget, all of that car's upgrades are reset to zero.
		if (Game.chosenCarNum > 0)
		{
			curMotorBucks = totalMotorBucks - getTotalBucksSpent();
			if (curMotorBucks < 0)
			{
				Debug.Log("RESETTING UPGRADES!");
				resetCurUpgrades();
			}
		}

		Game.curPlayerLevel = curLevel;

		Game g = Game.s;
		if (g != null && g.client != null) {
			g.client.assignLevel(xp);
		}

		if (splashUI)
		{
			splashUI.updateUI();
		}
	}

	/// <summary>
	/// Sums the cost of every upgrade level bought for the chosen car, read from PlayerPrefs keys
	/// login.car.slot; a slot at level 3 costs costForUpgrade(2) + costForUpgrade(1) +
	/// costForUpgrade(0).
	/// </summary>
	public static int getTotalBucksSpent()
	{
		int totalBucksSpent = 0;
		for (int u = 1; u <= Game.totalUpgrades; u++)
		{
			string upgradeKey = formLogin + "." + Game.chosenCarNum + "." + u;
			int minUpgradeNum = 0;
			int upgradeNum = PlayerPrefs.GetInt(upgradeKey);
			for (int upNum = minUpgradeNum + upgradeNum; upNum > minUpgradeNum; upNum--)
			{
				totalBucksSpent += Game.costForUpgrade(upNum - 1);
			}
		}

		return totalBucksSpent;
	}

	public static void resetCurUpgrades()
	{
		for (int u = 1; u <= Game.totalUpgrades; u++) {
			string upgradeKey = formLogin + "." + Game.chosenCarNum + "." + u;
			PlayerPrefs.SetInt(upgradeKey, 0);
		}
	}

	/// <summary>
	/// Builds a dot-terminated list of slot levels after refreshing the XP stats, for example
	/// "2.0.1." for three slots.
	/// </summary>
	public static string getUpgradesTxt()
	{
		string txt = string.Empty;
		updateXPstats();

		for (int u = 1; u <= Game.totalUpgrades; u++)
		{
			string upgradeKey = formLogin + "." + Game.chosenCarNum + "." + u;
			txt += PlayerPrefs.GetInt(upgradeKey) + ".";
		}
		return txt;
	}

	/// <summary>
	/// Parses getUpgradesTxt output back into one int per slot: "2.0.1." gives [2,0,1], and the
	/// empty piece after the last dot is ignored. Fewer pieces than totalUpgrades throw
	/// IndexOutOfRangeException.
	/// </summary>
	public static int[] getUpgradesList(string upgradesTxt)
	{
		int[] upgradesList = new int[Game.totalUpgrades];
		for (int u = 1; u <= Game.totalUpgrades; u++)
		{
			string upgradeTxt = upgradesTxt.Split('.')[u-1];
			upgradesList[u-1] = int.Parse(upgradeTxt);
		}

		return upgradesList;
	}

	IEnumerator savePlayerCountryCode()
	{
		if (!countryDataEnabled) yield break;

		string countryCodeTxt = PlayerPrefs.GetString("CountryCode").Trim();
		// Only a two-character stored country code is sent; anything else ends the coroutine
		// without a request.
		if (countryCodeTxt.Length != 2) {
			print("WARNING: countryCodeTxt:"+countryCodeTxt+" is missing.  (ABORT)");
			yield break;
		}

		WWWForm form = new WWWForm();
		if (loggedWithIP.Length > 0) {
			form.AddField("login", loggedWithIP);
		} else {
			form.AddField("login", formLogin);
		}
		form.AddField("countryCode", countryCodeTxt);

		UnityWebRequest www = UnityWebRequest.Post(URL_playerSetCountryCode, form);
		www.chunkedTransfer = false;
		www.useHttpContinue = false;
		yield return www.SendWebRequest();

		if (mgExtensions.hasError(www)) {
			print ("countryCode DB ERROR:" + www.error + ":" + mgExtensions.text(www));
		}
		www.Dispose();
	}

}
}
