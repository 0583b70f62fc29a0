/*
 * Runs every exchange with the game's HTTP backend. It builds GET URLs, waits on Unity's WWW,
 * parses the JSON replies with SimpleJSON and hands the results to other singletons and UI
 * objects. Each scene load restarts InitCR, which either shows the sign-up/guest panel or logs in
 * from the credentials stored in PlayerPrefs (Username, Password, Email, UseGoogleServices).
 * LoginCR then waits on GetUserDataCR, which loads the account, cards, crates, shop settings,
 * fleet and projectile stats, and then routes the player by the PlayAgain preference. Every other
 * request reads the stored credentials again and authenticates with either username/password or a
 * game-services identifier. Most follow one pattern: send the request, check the reply's "status",
 * refresh with GetUserDataCR, then notify a callback object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using SimpleJSON;
using System;
using VoxelBusters.NativePlugins;
using VoxelBusters.NativePlugins.Demo;
using DarkTonic.MasterAudio;

/// <summary>
/// Singleton owning all backend requests; each public method only starts a coroutine, so callers
/// return at once and get results through callbacks or shared singleton state.
/// </summary>
public class ServerController : MonoSingleton<ServerController> {
	/// <summary>
	/// Prefix joined to every endpoint path below; being a public field, a value set in the
	/// Inspector replaces this default.
	/// </summary>
	public string baseUrl = "https://game-server.example";
	/// <summary>
	/// Starts with '&amp;', so it must come after a parameter that has already opened the query
	/// with '?'; every authenticated URL appends it after the credentials.
	/// </summary>
	const string secret = "&app_secret=APP_SECRET_PLACEHOLDER";
	/// <summary>
	/// Endpoint paths joined to baseUrl; several routes add a "/value" path segment after the path
	/// and before the query string.
	/// </summary>
	string registerEdge = "/users/register";
	string loginEdge = "/users/validate_password";
	string getRandomUsernameEdge = "/users/get_random_username";
	string getInfoEdge = "/users/get_info";
	string getRankEdge = "/users/get_rank";
    string reportStartEdge = "/games/report_start";
    string reportEndEdge = "/games/report_end";
	string calcEloEdge = "/games/calc_elo";
	string getFleetEdge = "/spaceships/get_fleet";
	string getProjectilesEdge = "/spaceships/get_projectiles";
	string editUserDetailsEdge = "/users/edit_user_details";
	string getScoresEdge = "/users/get_high_scores";
	string getShipEdge = "/spaceships/get";
	string settingsEdge = "/settings/get";

	/// <summary>
	/// Matchmaking, crate, upgrade, store and reward paths, used the same way as those above.
	/// </summary>
	string joinQueueEdge = "/matchmaking/join_queue";
	string reportNoRoomEdge = "/matchmaking/report_no_room";
	string getUserDataEdge = "/users/get_user_data";
	string crateOpenEdge = "/crates/open";
	string crateUnlockEdge = "/crates/unlock";
	string crateGiftEdge = "/crates/gift";
	string upgradeCardEdge = "/upgrades/upgrade";
	string buyCrateEdge = "/store/buy_crate";
	string buyCardsEdge = "/store/buy_cards";
	string buyCreditsEdge = "/store/buy_credits";
	string buyCrystalsEdge = "/store/buy_crystals";
	string increaseWinsEdge = "/users/increase_wins";
	string giveCrystalsEdge = "/users/give_crystals";

	// ------UI elements:
	public LoginWindow loginWindow;
	/// <summary>
	/// Panel offering guest play or game-services sign-up, shown by InitCR only when no Username
	/// preference exists yet.
	/// </summary>
	public GameObject signUpOrGuestParent;
	/// <summary>
	/// Round-trip time copied from Ping.time by PingGoogle; stays 0 until that coroutine has run to
	/// completion.
	/// </summary>
	public int ping = 0;



	/// <summary>
	/// Adds nothing beyond the base singleton's Init.
	/// </summary>
	public override void Init () {
		base.Init ();
	}

	/// <summary>
	/// Subscribes to scene loads; OnDisable removes the handler so a disabled or destroyed
	/// controller is not called on later loads.
	/// </summary>
	void OnEnable()
	{
		SceneManager.sceneLoaded += OnLevelFinishedLoading;
	}

	void OnDisable()
	{
		SceneManager.sceneLoaded -= OnLevelFinishedLoading;
	}

	/// <summary>
	/// Runs after every scene load, so the whole login sequence repeats each time. This is also
	/// where LoginCR later reads the PlayAgain preference and skips the main menu.
	/// </summary>
	void OnLevelFinishedLoading(Scene scene, LoadSceneMode mode)
	{
		loginWindow.gameObject.SetActive (false);
		//wait untill new scene is running
		StartCoroutine (InitCR());
	}

	/// <summary>
	/// Polls once per frame until the ping finishes, then stores its time in the public ping field.
	/// </summary>
	IEnumerator PingGoogle()
	{
		var googPing = new Ping("74.125.224.72");
		while (googPing.isDone == false)
			yield return null;
		ping = googPing.time;
		print ("googPing.time="+googPing.time);
	}

	/// <summary>
	/// Drops any Photon connection before logging in again, so flows such as PlayAgain 1 start
	/// ConnectToGame from a disconnected state.
	/// </summary>
	IEnumerator InitCR()
	{
		if (PhotonNetwork.connected)
			PhotonNetwork.Disconnect ();
		yield return new WaitForEndOfFrame ();
		yield return new WaitForEndOfFrame ();
		yield return new WaitForEndOfFrame ();
		//check if first time player
		if (PlayerPrefs.HasKey ("UseGoogleServices") == false) {
			print ("!PlayerPrefs.HasKey(UseGoogleServices)");
			// Writes 0 so the key exists; every later check treats only the value 1 as the
			// game-services account mode.
			PlayerPrefs.SetInt ("UseGoogleServices", 0);
		}

		// No stored Username means no account has been created on this device. The sign-up/guest
		// panel is shown over a dark overlay and the coroutine stops; the flow resumes from
		// OnPlayAsGuest or OnSignUpWithGoogle.
		if (PlayerPrefs.HasKey ("Username") == false) {

			GUIController.instance.loadingIndicator.SetActive (false);
			signUpOrGuestParent.SetActive (true);
			GUIController.instance.blackOverlay.value = 1;
			GUIController.instance.enabled=false;
			GUIController.instance.mainMenuParent.SetActive(false);
			yield break;

		} else {
			// player has registered before. PlayerPrefs.GetString("UseGoogleServices")==1 if first registration was with google
			PlayerData playerData = new PlayerData ();
			// Rebuilds the credentials from the values LoginCR or RegisterCR saved earlier.
			playerData.userName = PlayerPrefs.GetString ("Username");
			playerData.password = PlayerPrefs.GetString ("Password");
			playerData.email = PlayerPrefs.GetString ("Email");
			playerData.useGoogle = PlayerPrefs.GetInt ("UseGoogleServices") == 1;
			//login with username and pass OR google token
			if (playerData.useGoogle) {
				// With an existing game-services session, logs in right away with its Identifier.
				// The empty name is fine here because LoginCR replaces it with LocalUser.Name when
				// UseGoogleServices is 1.
				if(NPBinding.GameServices.LocalUser.IsAuthenticated==true){
					print ("local user already authenticated, LocalUser.Identifier= "+NPBinding.GameServices.LocalUser.Identifier);
					Login (string.Empty, string.Empty, string.Empty, null, NPBinding.GameServices.LocalUser.Identifier);
				}
				else{
					// Otherwise authenticates first; on failure GameController.Back is called and
					// no login request is sent.
					NPBinding.GameServices.LocalUser.Authenticate((bool _success, string _error) => {
						
						if (_success) {
							Debug.Log("Sign-In Successfully");
							Debug.Log("Local User Details : " + NPBinding.GameServices.LocalUser.ToString());
							Login(string.Empty, string.Empty, string.Empty, null, NPBinding.GameServices.LocalUser.Identifier);
						}else{
							Debug.Log("Sign-In Failed with error " + _error);
							GameController.instance.Back();
							return;
						}                                      
					});
				}
			} else {
				// Account mode 0: logs in with the stored username and password.
				Login (playerData.userName, playerData.password, playerData.email, null, string.Empty);
			}
		}
		yield break;

	}

	/// <summary>
	/// Sets UseGoogleServices to 0 before registering, because RegisterCR and LoginCR read this
	/// preference to choose between a password login and a token login.
	/// </summary>
	public void OnPlayAsGuest()
	{
		PlayerPrefs.SetInt("UseGoogleServices", 0);
		PlayerPrefs.Save ();
		signUpOrGuestParent.SetActive (false);
		RegisterRandom ();
	}

	public void OnSignUpWithGoogle()
	{
		// Runs as a coroutine because it may have to wait several frames for a sign-out to finish.
		StartCoroutine (OnSignUpWithGoogleCR ());
	}

	/// <summary>
	/// Signs out any existing session and waits until IsAuthenticated turns false, so the
	/// Authenticate call below always starts a fresh sign-in.
	/// </summary>
	IEnumerator OnSignUpWithGoogleCR()
	{
		//sign out if already authenticated
		if (NPBinding.GameServices.LocalUser.IsAuthenticated==true) {
			MonoSingleton<NativePluginsController>.instance.SignOut ();
			while (NPBinding.GameServices.LocalUser.IsAuthenticated==true)
				yield return null;
		}

		NPBinding.GameServices.LocalUser.Authenticate((bool _success, string _error) => {
			
			if (_success) {
				Debug.Log("Sign-In Successfully");
				Debug.Log("Local User Details : " + NPBinding.GameServices.LocalUser.ToString());

				// The Identifier serves as the token; the email is built from the player's display
				// name plus a fixed domain, since this sign-in provides no address.
				string goog_token = NPBinding.GameServices.LocalUser.Identifier;
				string email = NPBinding.GameServices.LocalUser.Name+"@players.example";
				string userName = NPBinding.GameServices.LocalUser.Name;
				// Must be set to 1 before Register, because RegisterCR copies this preference into
				// useGoogle and picks the login route from it.
				PlayerPrefs.SetInt("UseGoogleServices", 1);
				PlayerPrefs.Save ();
				signUpOrGuestParent.SetActive (false);
				// A non-empty token makes RegisterCR load external credentials and send goog_token
				// instead of a plain password.
				Register(userName, string.Empty, email, goog_token);
				signUpOrGuestParent.SetActive (false);


			}else{
				Debug.Log("Sign-In Failed with error " + _error);
				GameController.instance.Back();
				return;
			}                                      
		});
	}



	/// <summary>
	/// Whether a token or username/password is sent is decided inside LoginCR by the
	/// UseGoogleServices preference, not by the google_token argument.
	/// </summary>
	public void Login(string name, string password, string email, GameObject callbackObject=null, string google_token="")
	{
		StartCoroutine (LoginCR (name, password, email, callbackObject, google_token));
	}

	
	/// <summary>
	/// Sends the login request. On success it waits for the full user-data refresh, copies the
	/// account into GamePlayerController, builds the fleet, then enters the menu or game chosen by
	/// PlayAgain. On empty or false replies it reports failure to callbackObject, or calls
	/// GameController.Back when there is no callback.
	/// </summary>
	IEnumerator LoginCR(string name, string password, string email, GameObject callbackObject=null, string google_token="")
	{
		PlayerData playerData = new PlayerData ();

		//get login url string
		string url = baseUrl + loginEdge;

		playerData.userName = name;
		playerData.password = password;
		playerData.email = email;
		playerData.useGoogle = PlayerPrefs.GetInt ("UseGoogleServices")==1;
		// In game-services mode the shown and stored username is always the signed-in player's
		// name, whatever name was passed in.
		if (playerData.useGoogle){
			playerData.userName=NPBinding.GameServices.LocalUser.Name;
		}
		//save username and pass in case we have to display some kind of error
		PlayerPrefs.SetString ("Username", playerData.userName);
		// Saved before the server answers, so even a failed login leaves Username stored; InitCR
		// will then try these same credentials again on the next scene load.
		PlayerPrefs.SetString ("Password", playerData.password);
		PlayerPrefs.SetString ("Email", playerData.email);
		PlayerPrefs.Save ();

		//display "waiting for server" icon
		Vector3 pos = GUIController.instance.loadingIndicator.transform.localPosition;
		// Moves the loading indicator down while waiting; it goes back to the origin only at the
		// end of a successful login.
		pos.y = -250f;
		GUIController.instance.loadingIndicator.transform.localPosition = pos;

		print ("NPBinding.GameServices.LocalUser.Identifier="+NPBinding.GameServices.LocalUser.Identifier);
		// create get request string
		url += playerData.useGoogle ? "?goog_token="+NPBinding.GameServices.LocalUser.Identifier + secret : "?username=" + WWW.EscapeURL(playerData.userName) + "&password=" + WWW.EscapeURL(playerData.password)+secret;

		// Prints only the part before '?', so the credentials and the secret in the query do not
		// reach the log.
		print(url.Split('?')[0]);

		//send query
		WWW www = new WWW (url);
		yield return www;
		print (www.text);

		//in case internet connection is down..
		if (www.text == string.Empty) {
			print ("returned string is empty");
			GUIController.instance.commentText.text+="\nLogin Failed.";
			if (callbackObject)
				callbackObject.SendMessage ("OnLoginEnded", false, SendMessageOptions.DontRequireReceiver);
			else
				GameController.instance.Back();
			yield break;
		}





		//in case server connection is down..
		if (www.error != null) {
			print (www.error);
			GUIController.instance.commentText.text+="\nLogin Failed.";
			yield break;
		}



		// The reply's boolean "status" decides success; everything after it reads fields under
		// "msgs".
		JSONNode N = JSON.Parse (www.text);
		bool status = N ["status"].AsBool;
		if (status == true) {
			if (callbackObject) {
				// the bool is for showing or not showing a comment
				callbackObject.SendMessage ("OnLoginEnded", true, SendMessageOptions.DontRequireReceiver);
			}

			loginWindow.gameObject.SetActive (false);

			// Store products are requested only once the login has succeeded.
			GameShopController.instance.billingController.RequestBillingProducts();

			//query for user data
			//don't return null if you want the coming command to be executed! 
			yield return StartCoroutine (GetUserDataCR ());


			//save settings in class instance of player data
			playerData.rank = PlayerPrefs.GetInt ("Rank");




			//move user data to player controller instance
			GamePlayerController.instance.playerData.userName = playerData.userName;
			GamePlayerController.instance.playerData.password = playerData.password;
			// The rank copied here came from the Rank preference that GetUserDataCR has just
			// stored, so it matches the server's value.
			GamePlayerController.instance.playerData.rank = playerData.rank;
			GamePlayerController.instance.playerData.useGoogle = PlayerPrefs.GetInt ("UseGoogleServices")==1;
			// Called after the user-data refresh, because the fleet is built from the card and
			// ship data that refresh has just loaded.
			GamePlayerController.instance.InitFleet ();

			//update player name and rank GUI
			GUIController.instance.labelUsername.text = playerData.userName;
			GUIController.instance.labelRank.text = "Rank: "+playerData.rank;



			//if this is a re-login after quit by playAgain, skip Main Menu and enter game immediately
			int playAgain = PlayerPrefs.GetInt ("PlayAgain");
			PlayerPrefs.SetInt ("PlayAgain", 0);
			PlayerPrefs.Save ();

			// 0 opens the main menu and the tutorial, 1 rejoins ranked matchmaking, 2 reopens the
			// custom-room menu and rejoins the room named in CustomRoomController's input, 3
			// starts a practice game against the AI; any other value only gets the UI updates
			// below.
			if(playAgain==0){ //first time login
				GameController.instance.EnterMenu ();
				GUIController.instance.tutorialController.StartTutorial ();
			}
			else if(playAgain==1){ //returning from ranked game
				GameController.instance.ConnectToGame ();//enter ranked game
			}
			else if(playAgain==2){//returning from custom game
				GameController.instance.EnterPracticeMenu ();
				GUIController.instance.OnEnterRoomMakingMenu ();

				// FindObjectOfType returns the first active CustomRoomController in the scene, so
				// the rejoin uses whatever room name that instance still holds.
				CustomRoomController customRoomController = FindObjectOfType<CustomRoomController>();
				print("rejoinging room "+customRoomController.roomNameInput.value);
				customRoomController.JoinRoom();
			}
			else if(playAgain==3){
				GameController.instance.StartPracticeVsAI();
			}

		} else {
			// A false status follows the same failure path as an empty reply: message, callback or
			// Back, then stop.
			GUIController.instance.commentText.text+="\nLogin Failed.";
			if (callbackObject)
				callbackObject.SendMessage ("OnLoginEnded", false, SendMessageOptions.DontRequireReceiver);
			else
				GameController.instance.Back();
			print ("login failed");
			yield break;

		}





		// Reached only on success, since every failure path above exits early.
		MainMenuController.instance.UpdatePlayerData (GamePlayerController.instance.playerData);

		if (callbackObject) {
			// the bool is for showing or not showing a comment
			callbackObject.SendMessage ("OnLoginEnded", status);
		}
		
		// Puts back the loading indicator that was moved to y = -250 at the start.
		GUIController.instance.loadingIndicator.transform.localPosition = Vector3.zero;
	
		MainMenuController.instance.UpdateDifference();
	}


 


	//--- Get Rank -------------------------------

	ProjectileData FindProjectileDataByIndex(List<ProjectileData> list, int index){
		// Linear search by id that returns the first match, or null when there is none;
		// GetUserDataCR uses the null to skip local projectiles the server did not list.
		ProjectileData returnProjectileData = null;
		foreach (ProjectileData projectileData in list) {
			if(projectileData.id == index)
				return projectileData;
		}
		return returnProjectileData;
	}

	public void GetRank( GameObject callbackObject=null)
	{
		// Fire-and-forget wrapper; the new rank arrives through the Rank preference and an
		// optional OnRankUpdated message.
		StartCoroutine (GetRankCR (callbackObject));
	}

	
	/// <summary>
	/// Fetches the rank on its own, stores msgs.rank in the Rank preference and saves it to disk.
	/// </summary>
	IEnumerator GetRankCR(GameObject callbackObject=null)
	{
		PlayerData playerData = new PlayerData ();
		playerData.userName = PlayerPrefs.GetString ("Username");
		playerData.password = PlayerPrefs.GetString ("Password");
		playerData.useGoogle = PlayerPrefs.GetInt ("UseGoogleServices")==1;
		string url = baseUrl + getRankEdge;

		// The token is used only when it is non-empty: with UseGoogleServices 1 but an empty
		// Identifier, the request falls back to the stored username and password.
		string google_token = playerData.useGoogle ? NPBinding.GameServices.LocalUser.Identifier : string.Empty;
		url += google_token == string.Empty ? "?username=" + WWW.EscapeURL(playerData.userName) + "&password=" + WWW.EscapeURL(playerData.password) + secret : "?goog_token="+google_token + secret;

		WWW www = new WWW (url);
		yield return www;

		print (www.url.Split('?')[0]);
		print (www.text);

		JSONNode N = JSON.Parse (www.text);
		bool status = N ["status"].AsBool;
		
		if (status == true) {
			//save the user's new rank
			int rank = N["msgs"]["rank"].AsInt;
			PlayerPrefs.SetInt ("Rank",rank);
			PlayerPrefs.Save();
		} else {
			print ("connection failed");
			yield break;
		}

		// Only reached on success; the SendMessage has no DontRequireReceiver, so the callback
		// object must implement OnRankUpdated.
		if (callbackObject)
			callbackObject.SendMessage ("OnRankUpdated");
	}


	//--- Get user data -------------------------------

	public void GetUserData(bool updateUI=true)
	{
		// Fire-and-forget form; code that must wait for the data yields on GetUserDataCR directly.
		StartCoroutine (GetUserDataCR (updateUI));
	}
	
	/// <summary>
	/// Makes three requests in a row: get_user_data fills player, card, crate and shop state;
	/// get_fleet is handed to LocalShipDataBase; get_projectiles overwrites local projectile stats.
	/// The arrays are rebuilt on every call, so references to the old arrays go stale.
	/// </summary>
	public IEnumerator GetUserDataCR(bool updateUI=true)
	{
		PlayerData playerData = new PlayerData ();
		playerData.userName = PlayerPrefs.GetString ("Username");
		playerData.password = PlayerPrefs.GetString ("Password");
		playerData.useGoogle = PlayerPrefs.GetInt ("UseGoogleServices")==1;
		string url = baseUrl + getUserDataEdge;

		// Computed once and reused for the fleet and projectile requests below, so all three
		// requests use the same authentication mode.
		string google_token = playerData.useGoogle ? NPBinding.GameServices.LocalUser.Identifier : string.Empty;
		url += google_token == string.Empty ? "?username=" + WWW.EscapeURL(playerData.userName) + "&password=" + WWW.EscapeURL(playerData.password) + secret : "?goog_token="+google_token + secret;

		// Shown for the whole chain and hidden on the status-false exit, on the empty projectile
		// reply and at the end.
		GUIController.instance.ShowLoading (true);
		WWW www = new WWW (url);
		yield return www;
		
		print (www.url.Split('?')[0]);
		
		JSONNode N = JSON.Parse (www.text);
		bool status = N ["status"].AsBool;
		
		// A false status stops before any shared state changes, so the previous data stays in
		// place.
		if (status == false) {
			print ("connection failed");
			GUIController.instance.ShowLoading(false);
			yield break;
		}

		//user data
		DateTime created = DateTime.Parse(N["msgs"]["data"]["created"].Value);
		int amount_games_played = N["msgs"]["data"]["amount_games_played"].AsInt;
		print (created);
		int newRank = N ["msgs"] ["data"] ["rank"].AsInt;
		int newWins =N["msgs"]["data"]["consecutive_wins"].AsInt;

	
		GamePlayerController playerController = GamePlayerController.instance;
		playerController.playerData.created = created;
		
		playerController.playerData.amount_games_played = amount_games_played;
		playerController.playerData.rank = newRank;
		// Mirrored into the Rank preference so LoginCR and later sessions read the same value.
		PlayerPrefs.SetInt ("Rank", newRank);// so i would be updated upon game closing

		playerController.playerData.consecutive_wins = newWins;
		playerController.playerData.credits = N ["msgs"] ["data"] ["credits"].AsInt;
		playerController.playerData.crystals = N ["msgs"] ["data"] ["crystals"].AsInt;
		int is_power_user = N ["msgs"] ["data"] ["is_power_user"].AsInt;
		// Only exactly 1 marks a power user; 0, a missing field or any other number gives false.
		playerController.playerData.isPowerUser = is_power_user==1;



		//save cards
		JSONArray cardsArray = N ["msgs"] ["data"] ["user_cards"].AsArray;
		// The card array is resized to the server's list, so cards the server no longer sends are
		// dropped.
		playerController.playerData.cards = new CardData[cardsArray.Count];
		for (int i=0; i<cardsArray.Count; i++) {
			playerController.playerData.cards[i] = new CardData ();
			playerController.playerData.cards[i].id = cardsArray [i] ["id"].AsInt;
			playerController.playerData.cards[i].card_id = cardsArray [i] ["card_id"].AsInt;
			playerController.playerData.cards[i].amount = cardsArray [i] ["amount"].AsInt;
			playerController.playerData.cards[i].amount_used = cardsArray [i] ["amount_used"].AsInt;
			playerController.playerData.cards[i].amount_total = cardsArray [i] ["amount_total"].AsInt;
			playerController.playerData.cards[i].level = cardsArray [i] ["level"].AsInt;
			playerController.playerData.cards[i].spaceship_id = cardsArray [i]["spaceship_id"].AsInt;
			playerController.playerData.cards[i].projectile_id = cardsArray [i]["projectile_id"].AsInt;
			playerController.playerData.cards[i].type = cardsArray [i]["type"].Value;
			// Only these two lowercase names get capitalised; any other type, such as "passive",
			// is kept as the server sent it.
			if(playerController.playerData.cards[i].type == "spaceship")
				playerController.playerData.cards[i].type = "Spaceship";	
			if(playerController.playerData.cards[i].type == "ability")
				playerController.playerData.cards[i].type = "Ability";
			playerController.playerData.cards[i].name = cardsArray [i]["name"].Value;

			//card data
			playerController.playerData.cards[i].max_hp = cardsArray [i]["max_hp"].AsFloat;
			// The next_* fields hold the stats at the card's next level; missing values read as 0.
			playerController.playerData.cards[i].next_max_hp = cardsArray [i]["next_level"]["max_hp"].AsFloat;
			playerController.playerData.cards[i].hp_regen = cardsArray [i]["hp_regen"].AsFloat;
			playerController.playerData.cards[i].next_hp_regen = cardsArray [i]["next_level"]["hp_regen"].AsFloat;
			playerController.playerData.cards[i].max_energy = cardsArray [i]["max_energy"].AsFloat;
			playerController.playerData.cards[i].next_max_energy = cardsArray [i]["next_level"]["max_energy"].AsFloat;
			playerController.playerData.cards[i].energy_regen = cardsArray [i]["energy_regen"].AsFloat;
			playerController.playerData.cards[i].next_energy_regen = cardsArray [i]["next_level"]["energy_regen"].AsFloat;
			playerController.playerData.cards[i].max_speed = cardsArray [i]["max_speed"].AsFloat;
			playerController.playerData.cards[i].next_max_speed = cardsArray [i]["next_level"]["max_speed"].AsFloat;
			playerController.playerData.cards[i].acceleration_speed = cardsArray [i]["acceleration_speed"].AsFloat;

			playerController.playerData.cards[i].damage = cardsArray [i]["damage"].AsFloat;
			playerController.playerData.cards[i].next_damage = cardsArray [i]["next_level"]["damage"].AsFloat;
			playerController.playerData.cards[i].max_distance = cardsArray [i]["max_distance"].AsFloat;
			playerController.playerData.cards[i].next_max_distance = cardsArray [i]["next_level"]["max_distance"].AsFloat;
			playerController.playerData.cards[i].speed = cardsArray [i]["speed"].AsFloat;
			playerController.playerData.cards[i].next_speed = cardsArray [i]["next_level"]["speed"].AsFloat;

			playerController.playerData.cards[i].cards_to_level_up = cardsArray [i]["next_level"]["cards_to_level_up"].AsInt;
			playerController.playerData.cards[i].can_level_up = cardsArray [i]["next_level"]["can_level_up"].AsBool;
			playerController.playerData.cards[i].credits_to_upgrade = cardsArray [i]["credits_to_upgrade"].AsInt;


		}

		//save crates
		JSONArray cratesArray = N ["msgs"] ["data"] ["crates"].AsArray;
		// Crates are rebuilt the same way. The status stays a string and ETA is read from the
		// upper-case "ETA" key; open_time uses DateTime.Parse and throws on an unparsable value.
		playerController.playerData.crates = new CrateData[cratesArray.Count];
		for (int i=0; i<cratesArray.Count; i++) {
			playerController.playerData.crates[i]=new CrateData();
			playerController.playerData.crates[i].id = cratesArray[i]["id"].AsInt;
			playerController.playerData.crates[i].crate_type = cratesArray[i]["crate_type"].AsInt;
			playerController.playerData.crates[i].status = cratesArray[i]["status"].Value;
			playerController.playerData.crates[i].eta = cratesArray[i]["ETA"].AsFloat;
			playerController.playerData.crates[i].open_time = DateTime.Parse(cratesArray[i]["open_time"].Value);
			
		}


		//save game_cards
		JSONArray gameCardsArray = N ["msgs"] ["data"] ["game_settings"] ["game_cards"].AsArray;
		GameCardsController cardsController = GameCardsController.instance;
		// The server's card catalogue, later looked up by GameCardsController (for example by
		// BuyCardsCR through GetServerCardData).
		cardsController.serverCards = new GameCardData[gameCardsArray.Count];
		for (int i=0; i<gameCardsArray.Count; i++) {
			cardsController.serverCards[i]=new GameCardData();
			cardsController.serverCards[i].id=gameCardsArray[i]["id"].AsInt;
			cardsController.serverCards[i].spaceship_id=gameCardsArray[i]["spaceship_id"].AsInt;
			
			string typeString=gameCardsArray[i]["type"].Value;
			GameCardData.Type type=GameCardData.Type.Spaceship;
			// Matching is case-insensitive, so "Ability" and "ability" both give Ability. An
			// unknown string keeps the default Spaceship, so "bonus" ends up as Spaceship.
			switch(typeString.ToLower()){
				case "spaceship":
					type=GameCardData.Type.Spaceship;
				break;
				case "ability":
					type=GameCardData.Type.Ability;
				break;
				case "passive":
					type=GameCardData.Type.Passive;
				break;
				case "currency":
					type=GameCardData.Type.Currency;
				break;
			}
			cardsController.serverCards[i].type=type;
			
			cardsController.serverCards[i].name=gameCardsArray[i]["name"].Value;
			cardsController.serverCards[i].description=gameCardsArray[i]["description"].Value;
			cardsController.serverCards[i].base_credits_cost=gameCardsArray[i]["base_credits_cost"].AsInt;
		}


		//save rotating_cards
		JSONArray rotatingCardsArray = N ["msgs"] ["data"] ["game_settings"] ["rotating_cards"].AsArray;
		GameShopController shopController = GameShopController.instance;
		// Fixed at three slots, so the server list must have no more than three entries; with
		// fewer, the remaining slots stay 0.
		shopController.rotatingCards = new int[3];
		for (int i=0; i<rotatingCardsArray.Count; i++) {
			shopController.rotatingCards[i]=rotatingCardsArray[i]["card_id"].AsInt;
		}


		//save crates
		JSONArray stroeCratesArray = N ["msgs"] ["data"] ["game_settings"] ["crates"].AsArray;
		// The JSON key "crystals_cost" fills the crystal_cost field; the other keys match their
		// field names.
		shopController.shopCrates=new ShopCrateData[stroeCratesArray.Count];
		for (int i=0; i<stroeCratesArray.Count; i++) {
			
			shopController.shopCrates[i]=new ShopCrateData();
			shopController.shopCrates[i].name=stroeCratesArray[i]["name"].Value;
			shopController.shopCrates[i].type=stroeCratesArray[i]["type"].AsInt;
			shopController.shopCrates[i].crystal_cost=stroeCratesArray[i]["crystals_cost"].AsInt;
			shopController.shopCrates[i].cost_unlock_per_hour=stroeCratesArray[i]["cost_unlock_per_hour"].AsInt;

			shopController.shopCrates[i].cards_given_min=stroeCratesArray[i]["cards_given_min"].AsInt;
			shopController.shopCrates[i].cards_given_max=stroeCratesArray[i]["cards_given_max"].AsInt;
			shopController.shopCrates[i].crystals_given_max=stroeCratesArray[i]["crystals_given_max"].AsInt;
			shopController.shopCrates[i].crystals_given_min=stroeCratesArray[i]["crystals_given_min"].AsInt;
			shopController.shopCrates[i].credits_given_max=stroeCratesArray[i]["credits_given_max"].AsInt;
			shopController.shopCrates[i].credits_given_min=stroeCratesArray[i]["credits_given_min"].AsInt;

		}



		//save buy credits bottoms
		JSONArray buy_credits_for_crystals = N ["msgs"] ["data"] ["game_settings"] ["buy_credits_for_crystals"].AsArray;
		print (buy_credits_for_crystals.Count);
		// Also fixed at three slots with the same limit. JSON "crystals" becomes the price and
		// "credits" the amount, so an entry {crystals: 5, credits: 500} is an offer of 500 credits
		// for 5 crystals.
		shopController.buy_credits_for_crystals=new CreditsForCrystals[3];
		for (int i=0; i<buy_credits_for_crystals.Count; i++) {
			shopController.buy_credits_for_crystals[i]=new CreditsForCrystals();
			shopController.buy_credits_for_crystals[i].price=buy_credits_for_crystals[i]["crystals"].AsInt;
			shopController.buy_credits_for_crystals[i].amount=buy_credits_for_crystals[i]["credits"].AsInt;
		}





		//query for ships
		url = baseUrl + getFleetEdge;

		// url is rebuilt from baseUrl here, so none of the previous query carries over.
		url += google_token == string.Empty ? "?username=" + WWW.EscapeURL(playerData.userName) + "&password=" + WWW.EscapeURL(playerData.password) + secret : "?goog_token="+google_token + secret;

		www = new WWW (url);
		yield return www;
		print (www.url.Split('?')[0]);
		
		//in case internet connection is down..
		if (www.text == string.Empty) {
			GUIController.instance.commentText.text+="\nLogin Failed.";
			print ("returned string is empty");
			GameController.instance.Back();
			yield break;
		}
		// Receives the raw reply text; parsing the fleet is left entirely to LocalShipDataBase.
		MonoSingleton<LocalShipDataBase>.instance.UpdateFromJSON (www.text);

		//query for projectiles
		url = baseUrl + getProjectilesEdge;
		
		url += google_token == string.Empty ? "?username=" + WWW.EscapeURL(playerData.userName) + "&password=" + WWW.EscapeURL(playerData.password) + secret : "?goog_token="+google_token + secret;
		
		www = new WWW (url);
		yield return www;
		print (www.url.Split('?')[0]);
		
		//in case internet connection is down..
		if (www.text == string.Empty) {
			GUIController.instance.commentText.text+="\nLogin Failed.";
			print ("returned string is empty");
			GUIController.instance.ShowLoading(false);
			yield break;
		}

		// Must be read before the next line reassigns N to the projectile reply; after that the
		// settings node is no longer reachable.
		int CreditsToCrystals = N["msgs"]["data"]["game_settings"]["settings"]["CreditsToCrystals"].AsInt;
		N = JSON.Parse (www.text);

		//copy ips from local ship database
		var localProjectiles = MonoSingleton<LocalShipDataBase>.instance.availableProjectiles;

		//query available ips from server
		int count = N["msgs"].Count;
		var serverProjectiles = new List<ProjectileData>();
		for(int i=0; i<count; i++)
		{
			ProjectileData newProjectile =new ProjectileData();
			newProjectile.id = N["msgs"][i]["projectile_index"].AsInt;
			newProjectile.aoe = N["msgs"][i]["aoe"].AsFloat;
			newProjectile.damage = N["msgs"][i]["damage"].AsFloat;
			newProjectile.max_distance = N["msgs"][i]["max_distance"].AsFloat;
			newProjectile.speed = N["msgs"][i]["speed"].AsFloat;
			newProjectile.energy_cost = N["msgs"][i]["energy_cost"].AsFloat;
			newProjectile.life_time = N["msgs"][i]["life_time"].AsFloat;
			newProjectile.cooldown = N["msgs"][i]["cooldown"].AsFloat;
			newProjectile.use_press = N["msgs"][i]["use_press"].AsBool;
			serverProjectiles.Add(newProjectile);
		}

		//replace with the server values
		foreach(ProjectileData localProjectile in localProjectiles)
		{
			// Local projectiles without a server match keep their values, and server projectiles
			// without a local match are dropped. Only aoe, damage, max_distance, speed,
			// energy_cost, life_time and cooldown are copied over.
			ProjectileData serverProjectile = FindProjectileDataByIndex(serverProjectiles,localProjectile.id);
			if(serverProjectile==null)
				continue;
			localProjectile.aoe = serverProjectile.aoe;
			localProjectile.damage = serverProjectile.damage;
			localProjectile.max_distance = serverProjectile.max_distance;
			localProjectile.speed = serverProjectile.speed;
			localProjectile.energy_cost = serverProjectile.energy_cost;
			localProjectile.life_time = serverProjectile.life_time;
			localProjectile.cooldown = serverProjectile.cooldown;
		}

		// Stored as a preference so other code can read the conversion rate without a reference to
		// this reply.
		PlayerPrefs.SetInt("CreditsToCrystals",CreditsToCrystals);


		// Callers that report through their own callback, such as OpenCrateCR and BuyCreditsCR,
		// pass false and skip this UI update.
		if (updateUI)
			MainMenuController.instance.UpdatePlayerData (playerController.playerData);

		GUIController.instance.ShowLoading(false);
	}

	//------ Register Random Player -----------

	public void RegisterRandom()
	{
		// Guest path: the server picks a username and the client makes up the password and email.
		StartCoroutine (RegisterRandomCR());
	}
	
	IEnumerator RegisterRandomCR()
	{
		string url = baseUrl + getRandomUsernameEdge;
		// Uses its own fixed query with no user credentials, since no account exists yet on this
		// path.
		url += "?big_random_secret=RANDOM_SECRET_PLACEHOLDER&app_secret=APP_SECRET_PLACEHOLDER";
		
		WWW www = new WWW (url);
		yield return www;
		print (www.url.Split('?')[0]);
		print (www.text);
		
		JSONNode N = JSON.Parse (www.text);
		bool status = N ["status"].AsBool;
		
		if (status == true) {
			string name = N["msgs"]["username"].Value;
			// Guid "N" format is 32 hex digits with no hyphens, so the guest password is a string
			// like "3f2a…" of length 32. The email is the generated name plus a fixed domain.
			Register(name,Guid.NewGuid().ToString("N"),name+"@players.example");
			// Register only starts a coroutine, so this is written before the registration request
			// has even been sent.
			PlayerPrefs.SetInt("IsRegistered",0);// this will prevent showing login window. maybe its not needed
		} else {
			print ("couldnt get randome username");
			yield break;
		}

	}


	//--- Register -------------------------------
	public void Register(string username, string password, string email, string google_token="" ,GameObject callback=null)
	{
		// Fire-and-forget; callback gets OnRegisterNewUser on some failures, otherwise the flow
		// goes on into Login.
		StartCoroutine (RegisterCR (username, password, email, google_token,callback));
	}
	
	/// <summary>
	/// Sends the registration and logs in on success. For a token registration it first waits for
	/// the server auth code and sends it as the password. On failure it reads the validation
	/// messages to decide whether to report back or try a login with the same data.
	/// </summary>
	IEnumerator RegisterCR(string username, string password, string email, string google_token="" ,GameObject callback=null)
	{ 

		//save login data
		PlayerData playerData = new PlayerData ();
		playerData.userName = username;
		playerData.password = password;
		playerData.email = email;
		// The login route chosen after registration depends on this preference, not on whether
		// google_token was supplied.
		playerData.useGoogle =PlayerPrefs.GetInt ("UseGoogleServices")==1;


		string url = baseUrl + registerEdge;

		if (google_token == string.Empty) {
			url += "?username=" + WWW.EscapeURL(playerData.userName) + "&password=" + WWW.EscapeURL(playerData.password) + "&email=" + WWW.EscapeURL(playerData.email) + secret;
		} else {


			//load external tokens, server has been setup to contact google servers for identity
			bool credentialsAnswered = false;
			try
			{
				print("trying LoadExternalAuthenticationCredentials");
				NPBinding.GameServices.LoadExternalAuthenticationCredentials((ExternalAuthenticationCredentials _credentials, string _error) => {
					
					// When no credentials come back, the password stays as passed in, which is
					// empty on the sign-up path.
					if (_credentials != null){
						playerData.password=_credentials.AndroidCredentials.ServerAuthCode;
						print("_credentials.AndroidCredentials.ServerAuthCode received");
					}
					else
						print (_error);
					credentialsAnswered = true;
					
				});
				
			}
			catch(Exception e)
			{
				Debug.LogError("Error in LoadExternalAuthenticationCredentials: " + e.ToString());
				credentialsAnswered = true;
			}
			while (!credentialsAnswered)
				yield return null;




			// The sent and stored username is always the signed-in player's name in this branch.
			playerData.userName = NPBinding.GameServices.LocalUser.Name;
			url += "?username=" + WWW.EscapeURL(playerData.userName) + "&goog_token=" + google_token + "&password=" + WWW.EscapeURL(playerData.password) + "&email=" + WWW.EscapeURL(playerData.email) + secret;
		}


		WWW www = new WWW (url);
		yield return www;
		print (www.url.Split('?')[0]);
		print (www.text);
		
		JSONNode N = JSON.Parse (www.text);
		bool status = N ["status"].AsBool;
		
		if (status == true) {
			print ("registerd succesfully");
		
			// Replaces the player data object as a whole, so references to the previous object no
			// longer see updates.
			MonoSingleton<GamePlayerController>.instance.playerData = playerData;
		
			PlayerPrefs.SetString ("Username", playerData.userName);
			PlayerPrefs.SetString ("Password", playerData.password);
			PlayerPrefs.SetString ("Email", playerData.email);
			PlayerPrefs.Save ();

			// Waits one frame after saving before starting the login.
			yield return null;
			if (playerData.useGoogle) {
				string token = NPBinding.GameServices.LocalUser.Identifier;
				Login (string.Empty, string.Empty, string.Empty, null, token);
				yield break;
			} else {
				Login (playerData.userName, playerData.password, playerData.email, null, string.Empty);
				yield break;
			}

		}
		
		bool userExists=false;
		
		// Validation errors arrive as msgs.<field>.<rule> strings; a non-empty _isUnique on either
		// username or email counts as an existing account.
		JSONNode msg = N ["msgs"] ["username"] ["_isUnique"];
		if (msg.Value != string.Empty) {
			print ("username already exists "+msg.Value);
			userExists=true;
		}
		
		msg = N ["msgs"] ["username"] ["_empty"];
		if (msg.Value != string.Empty) {
			print ("username cant be empty "+msg.Value);
			
		}
		
		msg = N ["msgs"] ["email"] ["_isUnique"];
		if (msg.Value != string.Empty) {
			print ("email already exists "+msg.Value);
			userExists=true;
		}
		
		msg = N ["msgs"] ["email"] ["_empty"];
		if (msg.Value != string.Empty) {
			print ("email cant be empty "+msg.Value);
			
		}

		//! this var is also checked by OnRegisterNewUser() inner itself in LoginWindow
		if (userExists == false && callback) {
			callback.SendMessage ("OnRegisterNewUser", status);
			yield break;
		}
		
		//save username and pass in case we have to display some kind of erro
		PlayerPrefs.SetString ("Username", playerData.userName);
		PlayerPrefs.SetString ("Password", playerData.password);
		PlayerPrefs.SetString ("Email", playerData.email);
		PlayerPrefs.Save ();
		
		if (playerData.useGoogle) {
			string token = NPBinding.GameServices.LocalUser.Identifier;
			Login (string.Empty, string.Empty, string.Empty, callback, token);

		} else {
			Login (playerData.userName, playerData.password, playerData.email, callback, string.Empty);
		}
		
	}
	

	
	
	//-------Report Start ----------
	public void ReportStart(string opponent,string gameID,GameObject callbackObject=null)
	{
		// Notifies callbackObject with OnStartReported once the server has answered with any
		// non-empty body.
		StartCoroutine (ReportStartCR (opponent, gameID, callbackObject));
	}
	
	/// <summary>
	/// Adds opponent, type=game_start and game_id to the authenticated query. gameID is appended
	/// unescaped, so it must not contain '&amp;' or '='.
	/// </summary>
	IEnumerator ReportStartCR(string opponent, string gameID,GameObject callbackObject=null)
	{
		PlayerData playerData = new PlayerData ();
		playerData.userName = PlayerPrefs.GetString ("Username");
		playerData.password = PlayerPrefs.GetString ("Password");
		playerData.useGoogle = PlayerPrefs.GetInt ("UseGoogleServices")==1;

		print ("reporting start game");
		string url = baseUrl + reportStartEdge;
		
		string google_token = playerData.useGoogle ? NPBinding.GameServices.LocalUser.Identifier : string.Empty;
		url += google_token == string.Empty ? "?username=" + WWW.EscapeURL(playerData.userName) + "&password=" + WWW.EscapeURL(playerData.password) + secret : "?goog_token="+google_token + secret;
	

		url += "&opponent=" + WWW.EscapeURL(opponent) + "&type=game_start&game_id=" + gameID;
		
		WWW www = new WWW (url);
		yield return www;
		print (www.url.Split('?')[0]);
		print (www.text);

		//in case internet connection is down..
		if (www.text == string.Empty) {
			print ("returned string is empty");
			yield break;
		}

		JSONNode N = JSON.Parse (www.text);
		bool status = N ["status"].AsBool;
		
		if (status == true) {

		
			print ("reported match start succesfully");
		}
		// Sent whether status was true or false; only an empty reply skips it. Without
		// DontRequireReceiver the object must implement OnStartReported.
		if (callbackObject)
			callbackObject.SendMessage ("OnStartReported");
	}

	//-------Report End ----------
	public void ReportEnd(string opponent,string gameID,string result,  GamePlayerController callbackObject=null,bool isAI=false)
	{
		// Takes a GamePlayerController, not a GameObject, so the result is passed by a direct
		// method call.
		StartCoroutine (ReportEndtCR (opponent, gameID, result, callbackObject,isAI));
	}

	/// <summary>
	/// Reports the result and reads the player's old and new rank from the reply, passing both to
	/// OnEndReported.
	/// </summary>
	IEnumerator ReportEndtCR(string opponent, string gameID, string result,  GamePlayerController callbackObject=null,bool isAI=false)
	{
		PlayerData playerData = new PlayerData ();
		playerData.userName = PlayerPrefs.GetString ("Username");
		playerData.password = PlayerPrefs.GetString ("Password");
		playerData.useGoogle = PlayerPrefs.GetInt ("UseGoogleServices")==1;

		print ("reporting end game");
		string url = baseUrl + reportEndEdge;

		string google_token = playerData.useGoogle ? NPBinding.GameServices.LocalUser.Identifier : string.Empty;
		url += google_token == string.Empty ? "?username=" + WWW.EscapeURL(playerData.userName) + "&password=" + WWW.EscapeURL(playerData.password) + secret : "?goog_token="+google_token + secret;



		// isAI is turned into text by bool.ToString, so a match against the AI sends
		// "&special=True" and any other match "&special=False".
		url += "&opponent=" + WWW.EscapeURL(opponent) + "&result=" + result +"&type=match_end&game_id="+gameID + "&special="+isAI;

		WWW www = new WWW (url);
		yield return www;
		print (www.url.Split('?')[0]);
		print (www.text);

		//in case internet connection is down..
		if (www.text == string.Empty) {
			print ("returned string is empty");
			yield break;
		}

		JSONNode N = JSON.Parse (www.text);
		bool status = N ["status"].AsBool;
		
		if (status == true) {


			print ("reported match end succesfully");
		}

		//get my new rank after the this match
		int myOldRank = N["msgs"]["old_rank_player1"].AsInt;
		int myNewRank = N["msgs"]["new_rank_player1"].AsInt;

		//make sure this is your old rank!
		print ("myOldRank="+myOldRank);
		print ("myNewRank="+myNewRank);

		
		if (callbackObject) {
			callbackObject.OnEndReported (myOldRank, myNewRank);
		}else{
			print ("NO CALLBACK OBJECT DUDE");
		}
	}


	//--- EditUserDetails -------------------------------
	public void EditUserDetails(string name, string password, string email, string google_token="" ,GameObject callbackObject=null)
	{
		// The new values are sent as new_* parameters; which window hears the result depends on
		// callbackObject.
		StartCoroutine (EditUserDetailsCR (name, password, email, google_token,callbackObject));
	}
	
	/// <summary>
	/// Always authenticates with the stored username and password, never with a token, then asks
	/// the server to apply the new username, password, email and token.
	/// </summary>
	IEnumerator EditUserDetailsCR(string username, string password, string email, string google_token="" ,GameObject callbackObject=null)
	{ 
		
		//save login data
		PlayerData playerData = new PlayerData ();
		playerData.userName = PlayerPrefs.GetString ("Username");
		playerData.password = PlayerPrefs.GetString ("Password");
		playerData.email = PlayerPrefs.GetString ("Email");
		playerData.useGoogle = PlayerPrefs.GetInt ("UseGoogleServices")==1;

		string url = baseUrl + editUserDetailsEdge;
		url += "?username=" + WWW.EscapeURL(playerData.userName) + "&password=" + WWW.EscapeURL(playerData.password) + secret;

		url += "&new_username=" + WWW.EscapeURL(username) + "&new_password=" + WWW.EscapeURL(password) + "&new_email=" + WWW.EscapeURL(email) + "&new_goog_token=" + google_token;

		GUIController.instance.ShowLoading (true);
		WWW www = new WWW (url);
		yield return www;
		GUIController.instance.ShowLoading (false);
		print (www.url.Split('?')[0]);
		print (www.text);
		
		JSONNode N = JSON.Parse (www.text);
		bool status = N ["status"].AsBool;
		
		if (status == true) {
			
			
			print ("EditUserDetailsCR succesfully");
			
			// Only the local preferences are updated, and PlayerPrefs.Save is not called here, so
			// they reach disk at the next save.
			PlayerPrefs.SetString ("Username", username);
			PlayerPrefs.SetString ("Password", password);
			PlayerPrefs.SetString ("Email", email);
			//don't save google account details yet
			GUIController.instance.commentText.text=string.Empty;

		}
		print(N["msgs"][0].Value);
		// Overwrites the commentText cleared above with the first "msgs" entry, so the server's
		// message is shown on both success and failure.
		GUIController.instance.commentText.text =N["msgs"][0].Value;
		// A LoginWindow on callbackObject gets the status; otherwise the settings window gets the
		// status plus the raw reply text.
		LoginWindow loginWindow = callbackObject == null ? null : callbackObject.GetComponent<LoginWindow> ();
		if (loginWindow != null)
			loginWindow.OnEditUserDetailsEnded(status);
		else
			GUIController.instance.settingsWindow.OnEditUserDetailsEnded(status, www.text);
	}
	
	//--- GetHighScores -------------------------------
	public void GetHighScores(GameObject callbackObject)
	{
		// The raw score JSON is passed to callbackObject unparsed.
		StartCoroutine (GetHighScoresCR (callbackObject));
	}
	
	IEnumerator GetHighScoresCR(GameObject callbackObject)
	{ 
		
		//save login data
		PlayerData playerData = new PlayerData ();
		playerData.userName = PlayerPrefs.GetString ("Username");
		playerData.password = PlayerPrefs.GetString ("Password");
		playerData.email = PlayerPrefs.GetString ("Email");
		playerData.useGoogle = PlayerPrefs.GetInt ("UseGoogleServices")==1;

		string url = baseUrl + getScoresEdge;

		string google_token = playerData.useGoogle ? NPBinding.GameServices.LocalUser.Identifier : string.Empty;
		url += google_token == string.Empty ? "?username=" + WWW.EscapeURL(playerData.userName) + "&password=" + WWW.EscapeURL(playerData.password) + secret : "?goog_token="+google_token + secret;


		GUIController.instance.ShowLoading (true);
		WWW www = new WWW (url);
		yield return www;
		GUIController.instance.ShowLoading (false);
		print (www.url.Split('?')[0]);
		print (www.text);
		
		JSONNode N = JSON.Parse (www.text);
		bool status = N ["status"].AsBool;
		
		if (status == true) {
			
			print ("GetHighScores succesfull");
			// Only a successful reply is forwarded, as the full response text, to
			// OnGetHighScoresEnded.
			if (callbackObject) {
				callbackObject.SendMessage ("OnGetHighScoresEnded",www.text);
			}else{
				print ("NO CALLBACK OBJECT DUDE");
			}
		} else {
			
			print ("problemo");
		}
		
	
	}




	//--- JoinQueue -------------------------------
	public void JoinQueue(GameObject callbackObject)
	{
		StartCoroutine (JoinQueueCR (callbackObject));
	}
	
	/// <summary>
	/// Does not check status and always forwards the raw reply, which is an empty string when the
	/// request failed. callbackObject must be non-null, since it is used without a check.
	/// </summary>
	IEnumerator JoinQueueCR(GameObject callbackObject)
	{ 
		//save login data
		PlayerData playerData = new PlayerData ();
		playerData.userName = PlayerPrefs.GetString ("Username");
		playerData.password = PlayerPrefs.GetString ("Password");
		playerData.email = PlayerPrefs.GetString ("Email");
		playerData.useGoogle = PlayerPrefs.GetInt ("UseGoogleServices")==1;

		string url = baseUrl + joinQueueEdge;

		string google_token = playerData.useGoogle ? NPBinding.GameServices.LocalUser.Identifier : string.Empty;
		url += google_token == string.Empty ? "?username=" + WWW.EscapeURL(playerData.userName) + "&password=" + WWW.EscapeURL(playerData.password) + secret : "?goog_token="+google_token + secret;


		GUIController.instance.ShowLoading (true);
		WWW www = new WWW (url);
		yield return www;
		GUIController.instance.ShowLoading (false);
		print (www.url.Split('?')[0]);
		print (www.text);

		callbackObject.SendMessage("OnJoinQueueEnded",www.text);
	}






	//--- ReportNoRoom -------------------------------
	public void ReportNoRoom(string room)
	{
		// Sends the room name and does nothing with the reply except print it.
		StartCoroutine (ReportNoRoomCR (room));
	}
	
	IEnumerator ReportNoRoomCR(string room)
	{ 
		PlayerData playerData = new PlayerData ();
		playerData.userName = PlayerPrefs.GetString ("Username");
		playerData.password = PlayerPrefs.GetString ("Password");
		playerData.email = PlayerPrefs.GetString ("Email");
		playerData.useGoogle = PlayerPrefs.GetInt ("UseGoogleServices")==1;

		string url = baseUrl + reportNoRoomEdge;

		string google_token = playerData.useGoogle ? NPBinding.GameServices.LocalUser.Identifier : string.Empty;
		url += google_token == string.Empty ? "?username=" + WWW.EscapeURL(playerData.userName) + "&password=" + WWW.EscapeURL(playerData.password) + secret : "?goog_token="+google_token + secret;

		url += "&room_name="+WWW.EscapeURL(room);
		WWW www = new WWW (url);
		yield return www;
		print (www.url.Split('?')[0]);
		print (www.text);
	}

	//------ Open crate -----------

	public void OpenCrate(string crate_id, int crate_type, MainMenuController callback)
	{
		// crate_id goes into the URL path; crate_type is only passed on to the callback.
		StartCoroutine (OpenCrateCR (crate_id, crate_type, callback));
	}
	
	/// <summary>
	/// Opens one crate, turns the returned card list into CardInCrate entries, waits for a
	/// user-data refresh without UI update, then calls OnOpenCrate on the menu controller.
	/// </summary>
	IEnumerator OpenCrateCR(string crate_id, int crate_type, MainMenuController callback)
	{
		//query
		//if success, get user data!
		
		
		//save player data
		PlayerData playerData = new PlayerData ();
		playerData.userName = PlayerPrefs.GetString ("Username");
		playerData.password = PlayerPrefs.GetString ("Password");
		playerData.email = PlayerPrefs.GetString ("Email");
		playerData.useGoogle = PlayerPrefs.GetInt ("UseGoogleServices")==1;

		string url = baseUrl + crateOpenEdge;
		url +=  "/" + crate_id;

		string google_token = playerData.useGoogle ? NPBinding.GameServices.LocalUser.Identifier : string.Empty;
		url += google_token == string.Empty ? "?username=" + WWW.EscapeURL(playerData.userName) + "&password=" + WWW.EscapeURL(playerData.password) + secret : "?goog_token="+google_token + secret;

		
		GUIController.instance.ShowLoading (true);
		WWW www = new WWW (url);
		yield return www;
		GUIController.instance.ShowLoading (false);
		print (www.url.Split('?')[0]);
		print (www.text);
		
		
		JSONNode N = JSON.Parse (www.text);
		bool status = N ["status"].AsBool;
		
		if (!status) {
			
			print ("cant open crate");
			yield break;
		}

        //parse server response:
        JSONArray msgs = N["msgs"].AsArray;
        List<CardInCrate> allCardsInCrate = new List<CardInCrate>();

		
		
        // An entry that is an array holds a bundle of full card records; any other entry is one
        // card object. For msgs = [[A, B], C] this gives three CardInCrate items, and C gets
        // amount_given 1 with amount_used and level left at their defaults.
        for (int i = 0; i < msgs.Count; i++)
        {
        	
        	// Relies on AsArray returning null for a node that is not an array, which is how
        	// single-card entries reach the else branch.
        	JSONArray bundle = msgs[i].AsArray;
        	//power users crates dont have bundles
        	if (bundle != null)
        	{
        		for (int j = 0; j < bundle.Count; j++)
        		{
        			CardInCrate cardInCrate = new CardInCrate();
        			cardInCrate.card_id = msgs[i][j]["card_id"].AsInt;
        			cardInCrate.amount = msgs[i][j]["amount"].AsInt;
        			cardInCrate.amount_used = msgs[i][j]["amount_used"].AsInt;
        			cardInCrate.level = msgs[i][j]["level"].AsInt;
        			cardInCrate.amount_given = msgs[i][j]["amount_given"].AsInt;
        			allCardsInCrate.Add(cardInCrate);
        		}
        	}
        	else
        	{
        		CardInCrate cardInCrate = new CardInCrate();
        		cardInCrate.card_id = msgs[i]["card_id"].AsInt;
        		cardInCrate.amount = msgs[i]["amount"].AsInt;
        		cardInCrate.amount_given = 1;
        		allCardsInCrate.Add(cardInCrate);

        	}
        }


        CardInCrate[] cardsInCrate = allCardsInCrate.ToArray();

			//query for user data
			yield return StartCoroutine(GetUserDataCR(false));


			callback.OnOpenCrate (crate_id,crate_type,cardsInCrate);
		
	}


	//------ unlock crate -----------
	
	public void UnlockCrate(string crate_id, int crate_type, MainMenuController callback)
	{
		StartCoroutine (UnlockCrateCR (crate_id, crate_type, callback));
	}
	
	/// <summary>
	/// Same parsing and refresh as OpenCrateCR, but hits the unlock route and calls OnUnlockCrate.
	/// </summary>
	IEnumerator UnlockCrateCR(string crate_id, int crate_type, MainMenuController callback)
	{
		//query
		//if success, get user data!
		
		
		//save player data
		PlayerData playerData = new PlayerData ();
		playerData.userName = PlayerPrefs.GetString ("Username");
		playerData.password = PlayerPrefs.GetString ("Password");
		playerData.email = PlayerPrefs.GetString ("Email");
		playerData.useGoogle = PlayerPrefs.GetInt ("UseGoogleServices")==1;
		
		string url = baseUrl + crateUnlockEdge;
		url +=  "/" + crate_id;
		
		string google_token = playerData.useGoogle ? NPBinding.GameServices.LocalUser.Identifier : string.Empty;
		url += google_token == string.Empty ? "?username=" + WWW.EscapeURL(playerData.userName) + "&password=" + WWW.EscapeURL(playerData.password) + secret : "?goog_token="+google_token + secret;
		
		
		GUIController.instance.ShowLoading (true);
		WWW www = new WWW (url);
		yield return www;
		GUIController.instance.ShowLoading (false);
		print (www.url.Split('?')[0]);
		
		
		//error check
		JSONNode N = JSON.Parse (www.text);
		bool status = N ["status"].AsBool;
		
		// A false status ends the coroutine quietly; the callback is not told about the failure.
		if (!status) {
			
			print ("cant open crate");
			yield break;
		}
		
		
		//parse server response:
		JSONArray msgs = N["msgs"].AsArray;
		List<CardInCrate> allCardsInCrate = new List<CardInCrate>();
		
		
		
		for (int i = 0; i < msgs.Count; i++)
		{
			if (msgs[i].AsArray!=null)
			{
				// AsArray is evaluated again each pass of the loop, with the same
				// null-for-non-array rule used in OpenCrateCR.
				for (int j = 0; j < msgs[i].AsArray.Count; j++)
				{
					CardInCrate cardInCrate = new CardInCrate();
					cardInCrate.card_id = msgs[i][j]["card_id"].AsInt;
					cardInCrate.amount = msgs[i][j]["amount"].AsInt;
					cardInCrate.amount_used = msgs[i][j]["amount_used"].AsInt;
					cardInCrate.level = msgs[i][j]["level"].AsInt;
					cardInCrate.amount_given = msgs[i][j]["amount_given"].AsInt;
					allCardsInCrate.Add(cardInCrate);
				}
			}
			else
			{
				CardInCrate cardInCrate = new CardInCrate();
				cardInCrate.card_id = msgs[i]["card_id"].AsInt;
				cardInCrate.amount = msgs[i]["amount"].AsInt;
				cardInCrate.amount_given = 1;
				allCardsInCrate.Add(cardInCrate);
			}
		}
		
		
		CardInCrate[] cardsInCrate = allCardsInCrate.ToArray();
		
		//query for user data
		yield return StartCoroutine(GetUserDataCR(false));
		
		
		callback.OnUnlockCrate (crate_id,crate_type,cardsInCrate);
		
	}



	//------ GiftCrate -----------

	internal void GiftCrate(GameObject callback)
	{
		// Internal so only code in the same assembly can request the gift; the crate refresh shows
		// up through the updated user data.
		StartCoroutine (GiftCrateCR (callback));
	}
	
	/// <summary>
	/// Asks for a free crate with no id; on success it refreshes with UI update and then sends
	/// OnCrateGifted, which callback must implement.
	/// </summary>
	IEnumerator GiftCrateCR(GameObject callback)
	{
		//save player data
		PlayerData playerData = new PlayerData ();
		playerData.userName = PlayerPrefs.GetString ("Username");
		playerData.password = PlayerPrefs.GetString ("Password");
		playerData.useGoogle = PlayerPrefs.GetInt ("UseGoogleServices")==1;

		
		string url = baseUrl + crateGiftEdge;



		string google_token = playerData.useGoogle ? NPBinding.GameServices.LocalUser.Identifier : string.Empty;
		url += google_token == string.Empty ? "?username=" + WWW.EscapeURL(playerData.userName) + "&password=" + WWW.EscapeURL(playerData.password)+secret : "?goog_token="+google_token + secret;


		GUIController.instance.ShowLoading (true);
		WWW www = new WWW (url);
		yield return www;
		GUIController.instance.ShowLoading (false);
		print (www.url.Split('?')[0]);
		print (www.text);

		JSONNode N = JSON.Parse (www.text);
		bool status = N ["status"].AsBool;
		
		if (!status) {
			print ("couldnt gift crate");
			yield break;
		} 
		

		//refresh user data and call callback
		yield return StartCoroutine(GetUserDataCR(true));

		callback.SendMessage ("OnCrateGifted");
	
	}

	/// <summary>
	/// id is the value passed to the upgrade route as its path segment.
	/// </summary>
	public void UpgradeCard(Card callbackCard, int id)
	{
		StartCoroutine (UpgradeCardCR (callbackCard, id));
	}
	
	/// <summary>
	/// After a successful upgrade it waits for a refresh with UI update, so OnCardUpgraded runs
	/// after the card's new level and stats are in place.
	/// </summary>
	IEnumerator UpgradeCardCR(Card callbackCard, int id)
	{
		//save player data
		PlayerData playerData = new PlayerData ();
		playerData.userName = PlayerPrefs.GetString ("Username");
		playerData.password = PlayerPrefs.GetString ("Password");
		playerData.useGoogle = PlayerPrefs.GetInt ("UseGoogleServices")==1;
		
		
		
		string url = baseUrl + upgradeCardEdge;

		url +=  "/" + id;

		string google_token = playerData.useGoogle ? NPBinding.GameServices.LocalUser.Identifier : string.Empty;
		url += google_token == string.Empty ? "?username=" + WWW.EscapeURL(playerData.userName) + "&password=" + WWW.EscapeURL(playerData.password)+secret : "?goog_token="+google_token + secret;



		GUIController.instance.ShowLoading (true);
		WWW www = new WWW (url);
		yield return www;
		GUIController.instance.ShowLoading (false);
		print (www.url.Split('?')[0]);
		print (www.text);
		
		JSONNode N = JSON.Parse (www.text);
		bool status = N ["status"].AsBool;
		
		if (!status) {
			print ("couldnt upgrade card");
			yield break;
		} 
	

		//refresh user data and call callback
		yield return StartCoroutine(GetUserDataCR(true));
		
		callbackCard.OnCardUpgraded();
		
	}


	/// <summary>
	/// type goes into the path, so crate type 2 is bought at /store/buy_crate/2.
	/// </summary>
	public void BuyCrate(CardBuyCrate callback, int type)
	{
		StartCoroutine (BuyCrateCR (callback, type));
	}
	
	/// <summary>
	/// Buys a crate of the given type, refreshes with UI update, and returns the new crate's id to
	/// the CardBuyCrate.
	/// </summary>
	IEnumerator BuyCrateCR(CardBuyCrate callback ,int type)
	{
		//save player data
		PlayerData playerData = new PlayerData ();
		playerData.userName = PlayerPrefs.GetString ("Username");
		playerData.password = PlayerPrefs.GetString ("Password");
		playerData.useGoogle = PlayerPrefs.GetInt ("UseGoogleServices")==1;



		string url = baseUrl + buyCrateEdge;

		url +=  "/" + type;




		string google_token = playerData.useGoogle ? NPBinding.GameServices.LocalUser.Identifier : string.Empty;
		url += google_token == string.Empty ? "?username=" + WWW.EscapeURL(playerData.userName) + "&password=" + WWW.EscapeURL(playerData.password)+secret : "?goog_token="+google_token + secret;


		GUIController.instance.ShowLoading (true);
		WWW www = new WWW (url);
		yield return www;
		GUIController.instance.ShowLoading (false);
		print (www.url.Split('?')[0]);
		print (www.text);
		
		JSONNode N = JSON.Parse (www.text);
		bool status = N ["status"].AsBool;
		
		if (!status) {
			print ("couldnt buy crate");
			yield break;
		} 
	

		//refresh user data and call callback
		yield return StartCoroutine(GetUserDataCR(true));

		// N is still this purchase reply, because GetUserDataCR parses into its own local
		// variable.
		int crate_id = N["msgs"]["crate_id"].AsInt;
		
		callback.OnBuyCrate(crate_id);
		
	}

	public void BuyCredits(GameObject callback, int amount)
	{
		StartCoroutine (BuyCreditsCR (callback, amount));
	}
	
	/// <summary>
	/// Buys credits with crystals; amount is the path segment and the number in the HUD text.
	/// </summary>
	IEnumerator BuyCreditsCR(GameObject callback ,int amount)
	{
		//save player data
		PlayerData playerData = new PlayerData ();
		playerData.userName = PlayerPrefs.GetString ("Username");
		playerData.password = PlayerPrefs.GetString ("Password");
		playerData.useGoogle = PlayerPrefs.GetInt ("UseGoogleServices")==1;


		
		string url = baseUrl + buyCreditsEdge;

		url +=  "/" + amount;


		string google_token = playerData.useGoogle ? NPBinding.GameServices.LocalUser.Identifier : string.Empty;
		url += google_token == string.Empty ? "?username=" + WWW.EscapeURL(playerData.userName) + "&password=" + WWW.EscapeURL(playerData.password)+secret : "?goog_token="+google_token + secret;



		GUIController.instance.ShowLoading (true);
		WWW www = new WWW (url);
		yield return www;
		GUIController.instance.ShowLoading (false);
		print (www.url.Split('?')[0]);
		print (www.text);
		
		JSONNode N = JSON.Parse (www.text);
		bool status = N ["status"].AsBool;
		
		if (!status) {
			print ("couldnt buy credits");
			yield break;
		} 
	

		//refresh user data and call callback
		yield return StartCoroutine(GetUserDataCR(false));


		// For amount 500 the main-menu HUD shows "Bought 500 Credits".
		string label = "Bought "+amount+" Credits";
		MonoSingleton<MainMenuController>.instance.hudTextMainMenu.Add (label, Color.white, 1f);

		// Sent only after the refresh, so the receiver sees the new balances; OnBuyCredits must
		// exist on callback.
		callback.SendMessage("OnBuyCredits");
		
	}


	public void BuyCards(GameObject callback, int card_id, int amount)
	{
		StartCoroutine (BuyCardsCR (callback, card_id, amount));
	}
	
	/// <summary>
	/// Buys a given number of one card. The path gets two segments, so card 7 times 3 is sent as
	/// /store/buy_cards/7/3.
	/// </summary>
	IEnumerator BuyCardsCR(GameObject callback ,int card_id,int amount)
	{
		//save player data
		PlayerData playerData = new PlayerData ();
		playerData.userName = PlayerPrefs.GetString ("Username");
		playerData.password = PlayerPrefs.GetString ("Password");
		playerData.useGoogle = PlayerPrefs.GetInt ("UseGoogleServices")==1;
		
		string url = baseUrl + buyCardsEdge;

		url +=  "/" + card_id+"/"+amount;

		string google_token = playerData.useGoogle ? NPBinding.GameServices.LocalUser.Identifier : string.Empty;
		url += google_token == string.Empty ? "?username=" + WWW.EscapeURL(playerData.userName) + "&password=" + WWW.EscapeURL(playerData.password)+secret : "?goog_token="+google_token + secret;


		GUIController.instance.ShowLoading (true);
		WWW www = new WWW (url);
		yield return www;
		GUIController.instance.ShowLoading (false);
		print (www.url.Split('?')[0]);
		print (www.text);
		
		JSONNode N = JSON.Parse (www.text);
		bool status = N ["status"].AsBool;
		
		if (!status) {
			print ("couldnt buy cards");
			yield break;
		} 
		
		
		//refresh user data and call callback
		yield return StartCoroutine(GetUserDataCR(true));


		// The name comes from the server card catalogue that the refresh just rebuilt, so the
		// label reads "Bought 3 " followed by that card's name.
		GameCardData gameCardData = GameCardsController.instance.GetServerCardData (card_id);
		string label = "Bought " + amount +" "+ gameCardData.name;
		MonoSingleton<MainMenuController>.instance.hudTextMainMenu.Add (label, Color.white, 1f);

		callback.SendMessage("OnBuyCards");

	}


	public void BuyCrystals(GameShopController gameShopController, BillingTransaction _transaction)
	{
		StartCoroutine (BuyCrystalsCR (gameShopController, _transaction));
	}

	/// <summary>
	/// Confirms a billing transaction with the server by product identifier, refreshes without UI
	/// update, then applies the returned crystal total and records the purchase for analytics.
	/// </summary>
	IEnumerator BuyCrystalsCR(GameShopController gameShopController, BillingTransaction _transaction)
	{
		//save player data
		PlayerData playerData = new PlayerData ();
		playerData.userName = PlayerPrefs.GetString ("Username");
		playerData.password = PlayerPrefs.GetString ("Password");
		playerData.useGoogle = PlayerPrefs.GetInt ("UseGoogleServices")==1;
		
		string url = baseUrl + buyCrystalsEdge;
		
		url +=  "/" + _transaction.ProductIdentifier;

		string google_token = playerData.useGoogle ? NPBinding.GameServices.LocalUser.Identifier : string.Empty;
		url += google_token == string.Empty ? "?username=" + WWW.EscapeURL(playerData.userName) + "&password=" + WWW.EscapeURL(playerData.password)+secret : "?goog_token="+google_token + secret;


		GUIController.instance.ShowLoading (true);
		WWW www = new WWW (url);
		yield return www;
		GUIController.instance.ShowLoading (false);
		print (www.url.Split('?')[0]);
		print (www.text);
		
		JSONNode N = JSON.Parse (www.text);
		bool status = N ["status"].AsBool;
		
		if (!status) {
			print ("couldnt buy crystals");
			yield break;
		} 
		
		
		//refresh user data and call callback
		yield return StartCoroutine(GetUserDataCR(false));

		print (_transaction.RawPurchaseData);
		string productName = gameShopController.billingController.GetProduct (_transaction.ProductIdentifier).Name;
		string label = "Bought "+ productName;
		MonoSingleton<MainMenuController>.instance.hudTextMainMenu.Add (label, Color.white, 1f);

		int newPlayerCrystals = N ["msgs"] ["new_crystals_amount"].AsInt;
		// Set after the refresh, so the crystal total from this reply overwrites the one
		// GetUserDataCR just loaded.
		GamePlayerController.instance.playerData.crystals = newPlayerCrystals;
		gameShopController.OnBuyCrystalsFromServer ();

		//analytic
		Dictionary<string,object> iapParameters = new Dictionary<string,object> ();
		// The product is looked up again by the same identifier; price and currency code go to
		// analytics, with the product id under one extra parameter.
		BillingProduct product = gameShopController.billingController.GetProduct (_transaction.ProductIdentifier);
		iapParameters ["starleague_packagename"] = product.ProductIdentifier;
		AnalyticsController.instance.Purchase (product.Price, product.CurrencyCode, iapParameters);
				
	}


	public void IncreaseWins()
	{
		StartCoroutine (IncreaseWinsCR ());
	}
	
	/// <summary>
	/// Asks the server to increase the win count, refreshes with UI update, then calls
	/// UpdateDifference on the main menu.
	/// </summary>
	IEnumerator IncreaseWinsCR()
	{
		//save player data
		PlayerData playerData = new PlayerData ();
		playerData.userName = PlayerPrefs.GetString ("Username");
		playerData.password = PlayerPrefs.GetString ("Password");
		playerData.useGoogle = PlayerPrefs.GetInt ("UseGoogleServices")==1;
		
		string url = baseUrl + increaseWinsEdge;


		string google_token = playerData.useGoogle ? NPBinding.GameServices.LocalUser.Identifier : string.Empty;
		url += google_token == string.Empty ? "?username=" + WWW.EscapeURL(playerData.userName) + "&password=" + WWW.EscapeURL(playerData.password)+secret : "?goog_token="+google_token + secret;


		GUIController.instance.ShowLoading (true);
		WWW www = new WWW (url);
		yield return www;
		GUIController.instance.ShowLoading (false);
		print (www.url.Split('?')[0]);
		print (www.text);
		
		JSONNode N = JSON.Parse (www.text);
		bool status = N ["status"].AsBool;
		
		if (!status) {
			print ("couldnt increase wins");
			yield break;
		} 
		
		
		//refresh user data 
		yield return StartCoroutine(GetUserDataCR(true));
		
	
		MonoSingleton<MainMenuController>.instance.UpdateDifference();
	}

	public void GiveCrystals()
	{
		StartCoroutine (GiveCrystalsCR ());
	}
	
	/// <summary>
	/// Requests a fixed reward of 2 crystals; the "/2" path segment and the 2 in the label must be
	/// changed together.
	/// </summary>
	IEnumerator GiveCrystalsCR()
	{
		//save player data
		PlayerData playerData = new PlayerData ();
		playerData.userName = PlayerPrefs.GetString ("Username");
		playerData.password = PlayerPrefs.GetString ("Password");
		playerData.useGoogle = PlayerPrefs.GetInt ("UseGoogleServices")==1;
		
		string url = baseUrl + giveCrystalsEdge;
		
		url +=  "/2";

		string google_token = playerData.useGoogle ? NPBinding.GameServices.LocalUser.Identifier : string.Empty;
		url += google_token == string.Empty ? "?username=" + WWW.EscapeURL(playerData.userName) + "&password=" + WWW.EscapeURL(playerData.password)+secret : "?goog_token="+google_token + secret;


		GUIController.instance.ShowLoading (true);
		WWW www = new WWW (url);
		yield return www;
		GUIController.instance.ShowLoading (false);
		print (www.url.Split('?')[0]);
		print (www.text);
		
		JSONNode N = JSON.Parse (www.text);
		bool status = N ["status"].AsBool;
		
		if (!status) {
			print ("couldnt give crystals");
			yield break;
		} 
		
		
		//refresh user data and call callback
		yield return StartCoroutine(GetUserDataCR(false));
		
		string label = "Received "+2+" Crystals";
		MonoSingleton<MainMenuController>.instance.hudTextMainMenu.Add (label, Color.white, 1f);
		
		
		// Sound and resource effect play only after a successful reply and refresh, so they never
		// appear for a reward the server refused.
		MasterAudio.PlaySound("Glitched Coin to Bank 1");
		MonoSingleton<MainMenuController>.instance.SpawnResourceEffect (1, Vector2.zero, 2);
		
		
	}

	/// <summary>
	/// Public IEnumerator that the caller must start itself; no request is sent until it is run as
	/// a coroutine.
	/// </summary>
	public IEnumerator GetRandomUsername()
	{
		string url = baseUrl + getRandomUsernameEdge;
		url += "?big_random_secret=RANDOM_SECRET_PLACEHOLDER&app_secret=APP_SECRET_PLACEHOLDER";
		
		WWW www = new WWW (url);
		yield return www;
		JSONNode N = JSON.Parse (www.text);
		bool status = N ["status"].AsBool;
		
		// Only a successful reply changes rankedBotName; on failure the previous name stays.
		if (status == true) {
			string username = N["msgs"]["username"].Value;
			GameController.instance.photonConnectionController.rankedBotName=username;
		} 
	}

}
