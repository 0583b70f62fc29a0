/*
 * Drives Photon matchmaking and match start for one client. After Connect, OnConnectedToMaster
 * either joins a named custom room or asks the server queue, and the queue's reply decides whether
 * this client creates or joins a room. When two players share a room, GameReadyRPC runs on both
 * clients to spawn ships, wire HUD and camera and start the match; offline mode runs StartPractice
 * against an AI ship instead. Timeouts and failures retry or call OnConnectedToMaster again, and
 * disconnect handlers settle a match that has no result yet. The shared MatchSettings holds the
 * match type, names and the round clock shown by Update.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;

public class ConnectionController : Photon.MonoBehaviour
{
	/// <summary>
	/// Shared match state; its type selects the custom or ranked path and its round timestamp
	/// drives the timer.
	/// </summary>
	public MatchSettings matchSettings;
	public byte Version = 1;
	private string room;
	/// <summary>
	/// Counts retries of joining the server-assigned room; reset each time the ranked queue is
	/// joined.
	/// </summary>
	private int failedJoinRoomCounter;	
	public PlayerData testPlayer;

	/// <summary>
	/// Half-width of the rank window used by the SQL lobby filter; it grows by 50 after each failed
	/// random join and goes back to 50 at Start or after passing 3000.
	/// </summary>
	private int rankSearchModifier = 50;
	
	/// <summary>
	/// Set by F3 to end the room-wait loop in CreateQueueRoomCR on its next frame.
	/// </summary>
	private bool breakSearchHack;

	/// <summary>
	/// When not empty, offline practice matches are reported to the server under this opponent
	/// name.
	/// </summary>
	public string rankedBotName = string.Empty;


	IEnumerator Start () 
	{
		rankSearchModifier = 50; //reset rank matchmaking search range between game starts as photon doesnt send message us when we lose connection in queue (i think)

		 //photon related optional vptomizations
		PhotonNetwork.sendRate = 25;
		PhotonNetwork.sendRateOnSerialize = 15;
		PhotonNetwork.QuickResends = 3;
		PhotonNetwork.networkingPeer.SentCountAllowance = 7;
		PhotonNetwork.MaxResendsBeforeDisconnect = 10;

		// Restores the last online room name saved by OnJoinedRoomCR.
		if(PlayerPrefs.HasKey("Room"))
		{
			room = PlayerPrefs.GetString("Room");
		}
		// Runs for the component's lifetime: every 0.25 s while connected, queued outgoing
		// commands are flushed on top of PUN's own sending.
		while(true)
		{
			yield return new WaitForSeconds(0.25f);
			if(PhotonNetwork.connected)
			{
				PhotonNetwork.SendOutgoingCommands();
			}
		}
	}
	
	void Update()
	{
		if(Input.GetKeyDown(KeyCode.F3))
		{
			breakSearchHack = true;
		}
		
		UpdateTimer();
	}
	
	void UpdateTimer()
	{
		// A zero timestamp means no round has started, so the label and border stay untouched.
		if(matchSettings == null || matchSettings.roundStartTimeStamp == 0)
		{
			return;
		}
		
		float timerFloat = Time.time - (float)matchSettings.roundStartTimeStamp;
		
		matchSettings.timer = timerFloat;
		
		// Example: 125.4 s elapsed gives minutes 2 and seconds 5, shown as "02:05".
		int minutes = Mathf.FloorToInt(timerFloat / 60F);
		int seconds = Mathf.FloorToInt(timerFloat - minutes * 60);
		string timerString = string.Format("{00:00}:{01:00}", minutes, seconds);
		GUIController.instance.timerLabel.text = timerString;
		
		
		BorderController.instance.SetScale(timerFloat);
	}


	void OnApplicationQuit()
	{
		if(PhotonNetwork.connected)
		{
			PhotonNetwork.Disconnect();
		}
	}

	
	public void Connect()
	{
		// Calling while connected does nothing, so a fresh search needs a disconnect first, as
		// CreateQueueRoomCR does.
		if(PhotonNetwork.connected)
		{
			return;
		}
		
		// The game version is Version plus the loaded scene index, so Version 1 in scene 2 gives
		// "1.2"; Photon only groups clients that use the same version string.
		PhotonNetwork.ConnectUsingSettings(Version + "." + Application.loadedLevel);
	}
	
	
	/// <summary>
	/// Also called directly by the retry paths to restart matchmaking from the beginning.
	/// </summary>
	public virtual void OnConnectedToMaster()
	{
		int ping = PhotonNetwork.GetPing();
		print("ping="+ping);
		// Online connections with a round-trip ping above 250 ms are refused and disconnected
		// before any room work.
		if(!PhotonNetwork.offlineMode && ping > 250)
		{
			MainMenuController.instance.hudTextMainMenu.Add("Sorry, your connection is too slow.", Color.red, 2);
			PhotonNetwork.Disconnect();
			return;
		}
		GUIController.instance.OnConnect();
		
		PhotonNetwork.playerName = PlayerPrefs.GetString("Username");


		if(PhotonNetwork.networkingPeer.AvailableRegions != null)
		{
			Debug.LogWarning( "List of available regions counts " + PhotonNetwork.networkingPeer.AvailableRegions.Count + ". First: " + PhotonNetwork.networkingPeer.AvailableRegions[0] + " \t Current Region: " + PhotonNetwork.networkingPeer.CloudRegion  );
		}

		// Custom matches use the room name saved by CustomRoomController; ranked matches go
		// through the server queue.
		if(matchSettings.type == MatchType.Custom)
		{
			JoinOrCreatCustomRoom(PlayerPrefs.GetString("CustomRoomName"));
		}
		else if(matchSettings.type == MatchType.Ranked)
		{
			StartCoroutine(OnConnectedToMasterRankedCR());
		}
	}
	

	IEnumerator OnConnectedToMasterRankedCR()
	{
		// Offline mode skips the server queue and goes straight to creating a local room.
		if(PhotonNetwork.offlineMode)
		{
			OnJoinQueueEnded(string.Empty);
			yield break;
		}

		failedJoinRoomCounter = 0;
		ServerController.instance.JoinQueue(gameObject);

		GUIController.instance.commentText.text = string.Empty;

		yield break;
	}
	
	
	/// <summary>
	/// Handles the queue server's JSON reply, reading status, then msgs.command, msgs.room_name and
	/// msgs.eta. "create_room" makes this client host the named room and starts its wait timeout.
	/// "join_room" joins it, and failures are retried by OnPhotonJoinRoomFailed. Any other command
	/// still shows the searching panel.
	/// </summary>
	public void OnJoinQueueEnded(string response)
	{
		if(PhotonNetwork.offlineMode)
		{
			// A null name lets Photon pick one; joining it leads to OnJoinedRoomCR and the AI
			// practice match.
			PhotonNetwork.CreateRoom(null);
			return;
		}
		
		SimpleJSON.JSONNode result = SimpleJSON.JSON.Parse(response);

		bool success = result["status"].AsBool;

		if(success)
		{
			string command = result["msgs"]["command"].Value;
			string room_name = result["msgs"]["room_name"].Value;
			float etaFloat = result["msgs"]["eta"].AsFloat;
			

			matchSettings.roomName = room_name;
			
			if(command.Equals("create_room"))
			{
				PhotonNetwork.CreateRoom(room_name);
				OnCreateRoom();
			}
			else if(command.Equals("join_room"))
			{
				PhotonNetwork.JoinRoom(matchSettings.roomName);
			}

			GUIController.instance.searchingParent.SetActive(true);
			SearchingOpponentGui searchingGUI = GUIController.instance.searchingParent.GetComponent<SearchingOpponentGui>();
			// The ETA is copied only when the panel asks for a new update. The flag is then
			// cleared, so later replies don't overwrite it until the panel sets it again.
			if(searchingGUI.getNewUpdate)
			{
				searchingGUI.getNewUpdate = false;
				searchingGUI.estTime = etaFloat;
			}
		}
		else
		{			
			GUIController.instance.commentText.text = "Unable to join queue";
		}
	}


	public virtual void OnCreateRoom()
	{
		print("OnCreateRoom called");
				
		if(matchSettings.type == MatchType.Ranked)
		{
			StartCoroutine(CreateQueueRoomCR(room));
		}
	}
	
	/// <summary>
	/// Waits up to about 35 s for an opponent. The clock starts at a random offset between -3 and 3
	/// s, so the limit falls roughly between 32 and 38 s, and it keeps counting while the room is
	/// still being created. A second player ends the coroutine and leaves the room as it is; a
	/// timeout or F3 leaves the room and disconnects.
	/// </summary>
	IEnumerator CreateQueueRoomCR(string room)
	{
		float timer = 0;
		timer +=  NGUITools.RandomRange(-3,3);
		while(timer < 35)
		{
			if(breakSearchHack)
			{
				breakSearchHack = false;
				break;
			}
			
			timer += Time.deltaTime;
			yield return new WaitForEndOfFrame();
			if(PhotonNetwork.room == null)
			{
				continue;
			}
			
			if(PhotonNetwork.room.playerCount > 1)
			{
				yield break;
			}
		}
		
		PhotonNetwork.LeaveRoom();
		PhotonNetwork.Disconnect();
		
		// Power users connect and search again; everyone else gets a random opponent name and a
		// practice match against the AI.
		if(GamePlayerController.instance.playerData.isPowerUser)
		{
			Connect();
		}
		else
		{			
			yield return StartCoroutine(ServerController.instance.GetRandomUsername());
			GameController.instance.StartPracticeVsAI();
		}
		
	}
	

	public virtual void OnPhotonJoinRoomFailed()  
	{
		
		if(matchSettings.type == MatchType.Ranked)
		{
			StartCoroutine(OnPhotonJoinRoomFailedCR());
		}
	}
	
	/// <summary>
	/// Retries the same room name once per second. After more than 10 failures, which is 11
	/// retries, the room is reported missing and matchmaking restarts through OnConnectedToMaster.
	/// </summary>
	IEnumerator OnPhotonJoinRoomFailedCR()
	{
		if(failedJoinRoomCounter > 10)
		{
			ServerController.instance.ReportNoRoom(matchSettings.roomName);			
			OnConnectedToMaster();
			yield break;
		}
	
		failedJoinRoomCounter++;
		yield return new WaitForSeconds(1f);
		PhotonNetwork.JoinRoom(matchSettings.roomName);
	}


	/// <summary>
	/// Asks Photon for a random two-player room in the ranked SQL lobby whose C0 property, the
	/// host's rank, lies strictly inside the current window. Example: rank 1000 with modifier 50
	/// gives "C0 &gt; 950 AND C0 &lt; 1050", and rank 20 clamps the lower bound to 0.
	/// </summary>
	bool JoinRandomRoom()
	{
		TypedLobby defaultLobby = new TypedLobby("RankedLobby", LobbyType.SqlLobby);		
		
		//get rank, add minus modifier, add plus modifier, clamp
		int rank = GamePlayerController.instance.playerData.rank;
		int max = rank + rankSearchModifier;
		int min = rank - rankSearchModifier;
		
		max = Mathf.Clamp(max, 0, 3000);
		min = Mathf.Clamp(min, 0, 3000);
		
		string maxRank = max.ToString();
		string minRank = min.ToString();
		
		string sqlLobbyFilter = "C0 > " + minRank + " AND C0 < " + maxRank;

		bool success = PhotonNetwork.JoinRandomRoom(null, 2, MatchmakingMode.FillRoom, defaultLobby, sqlLobbyFilter, null);
		
		return success;
	}

	
	/// <summary>
	/// Random join failures only continue in ranked mode; custom mode just logs.
	/// </summary>
	public virtual void OnPhotonRandomJoinFailed()
	{
		print("OnPhotonRandomJoinFailed called");
		RoomOptions roomOptions = new RoomOptions(){ maxPlayers = 2};
		
		
		if(matchSettings.type == MatchType.Custom)
		{
			print("matchSettings.type == MatchType.Custom");
		}
		else if(matchSettings.type == MatchType.Ranked)
		{
			StartCoroutine(OnPhotonRandomJoinFailedCR());
		}
	}
	
	/// <summary>
	/// Widens the rank window by 50 per failure, and if no rooms exist at all this client creates
	/// one at once. Once the window passes 3000, after 60 widenings, this client hosts when there
	/// are fewer than 10 rooms; otherwise the window resets to 50 and the search starts over.
	/// </summary>
	IEnumerator OnPhotonRandomJoinFailedCR()
	{		
		yield return new WaitForSeconds(0.1f);

		rankSearchModifier += 50;
		GUIController.instance.commentText.text = "Searching for match in range +-" + rankSearchModifier;
		GUIController.instance.commentText.text += "\nRooms=" + PhotonNetwork.countOfRooms;
		
		if(PhotonNetwork.countOfRooms == 0)
		{
			CreateNewRoom();
			yield break;
		}
		
		
		if(rankSearchModifier > 3000)
		{			
			if(PhotonNetwork.countOfRooms < 10)
			{
				CreateNewRoom();
				yield break;
			}
			
			GUIController.instance.commentText.text += "\nResetting Search";
			rankSearchModifier = 50;
			yield return new WaitForSeconds(.5f);
		}
		
		JoinRandomRoom();
	}
	
	void CreateNewRoom()
	{
		// Publishes the host's rank as lobby property C0 so the SQL filter in JoinRandomRoom can
		// match on it.
		RoomOptions roomOptions = new RoomOptions(){ maxPlayers = 2, customRoomProperties= new ExitGames.Client.Photon.Hashtable{ { "C0", GamePlayerController.instance.playerData.rank } }, customRoomPropertiesForLobby = new string[]{"C0"}};
		
		TypedLobby lobby = new TypedLobby("RankedLobby", LobbyType.SqlLobby);
		
		PhotonNetwork.CreateRoom(null, roomOptions, lobby);
		GUIController.instance.commentText.text += "\nNew room Created \nWaiting for player2...";
		if(!PhotonNetwork.offlineMode)
		{
			StartCoroutine(NewRoomCreatedCR());
		}
	}
	
	
	/// <summary>
	/// Waits for the room to exist, then gives it a random 4 to 10 s to get a second player; if
	/// none arrives it leaves, waits 1 s and restarts matchmaking.
	/// </summary>
	IEnumerator NewRoomCreatedCR()
	{
		int startingRoomCount = PhotonNetwork.countOfRooms;
		while(PhotonNetwork.room == null)
		{
			yield return null;
		}
		
		int waitTime = NGUITools.RandomRange(4,10);
		
		float timer = 0;
		
		while(PhotonNetwork.room.playerCount == 1)
		{
			yield return new WaitForEndOfFrame();
			timer += Time.deltaTime;
			
			if(timer >= waitTime)
			{
				PhotonNetwork.LeaveRoom();
				yield return new WaitForSeconds(1f);
				OnConnectedToMaster();
				yield break;
			}
		}
	}
	
	
	
	public void OnJoinedLobby()
	{
		RoomInfo[] rm = PhotonNetwork.GetRoomList();

		foreach (RoomInfo roomInfo in rm)
		{
			ExitGames.Client.Photon.Hashtable cus = roomInfo.customProperties;
			foreach (DictionaryEntry key in cus)
			{
				print (key.Key + "," + key.Value);
			}
		}
	}
	
	public virtual void OnFailedToConnectToPhoton(DisconnectCause cause) 
	{		
		Debug.LogError("Cause: " + cause);
	}
	
	public void OnJoinedRoom()
	{	
		StartCoroutine(OnJoinedRoomCR());
	}
	
	/// <summary>
	/// Online, the room name is saved to PlayerPrefs and read back by Start. The first player only
	/// waits, and the player whose join brings the count to two sends GameReadyRPC to all, so both
	/// clients start the match together.
	/// </summary>
	IEnumerator OnJoinedRoomCR()
	{
		GUIController.instance.OnJoinedRoom();
		
		AsteroidController.instance.OnStartRoom();
		
		if(PhotonNetwork.offlineMode)
		{
			StartCoroutine(StartPractice());
		}
		else
		{			
			PhotonNetwork.room.maxPlayers = 2;
			room = PhotonNetwork.room.name;
			PlayerPrefs.SetString("Room", room);
			if(PhotonNetwork.room.playerCount == 1)
			{
				print("first player in room");
				if(matchSettings.type == MatchType.Custom)
				{
					CustomRoomController customRoomGUI = FindObjectOfType<CustomRoomController>();
					customRoomGUI.commentLabel.text = "Custom room created, \nWaiting for player 2.";
				}
				else if(matchSettings.type == MatchType.Ranked)
				{
				}
			}
			if(PhotonNetwork.room.playerCount > 1)
			{		
				photonView.RPC("GameReadyRPC", PhotonTargets.All);
				AnalyticsController.instance.FirstTime_PlayedVsHuman();
			}
			
		}

		yield break;
	}
	

	[PunRPC]
	public void GameReadyRPC()
	{
		GUIController.instance.OnGameReady();
		// Closing the room keeps a third client out; the master client spawns at point 1 and the
		// other client at point 2.
		PhotonNetwork.room.open = false;
		Vector3 spawnPos = PhotonNetwork.player.isMasterClient ? GameController.instance.spawnPoint1.position : GameController.instance.spawnPoint2.position;

		Quaternion spawnRot = Quaternion.Euler(0,0,0);

		GameShipController shipController = CreatePlayer(spawnPos, spawnRot);
		shipController.spawnPoint = spawnPos;
		
		GamePlayerController.instance.playerShipController = shipController;

		GUIController.instance.shootButtonBig.shipController = shipController;
		GUIController.instance.shootButtonSmall.shipController  = shipController;
		shipController.hpBar = GUIController.instance.playerHp;
		shipController.energyBar = GUIController.instance.playerEnergy;


		UnityStandardAssets.Utility.FollowTarget cameraFollowScript = CameraController.instance.cameraFollow;
		cameraFollowScript.enabled = true;
		cameraFollowScript.target = shipController.transform;

		GameController.instance.StartMatch();

		if(PhotonNetwork.player.isMasterClient)// only call by one, since this includes an rpc call for each client
		{
			AsteroidController.instance.InitAsteroids();
		}
	

		Debug.Log("GameReadyRPC called");

		if(PhotonNetwork.offlineMode)
		{
			return;
		}
		
		// In a two-player room the only other player is the opponent.
		string opponentName = PhotonNetwork.otherPlayers[0].name;
		print("opponentName="+opponentName);
		matchSettings.opponnentName = opponentName;

		string roomName = PhotonNetwork.room.name;
		matchSettings.roomName = roomName;
		
		ServerController.instance.ReportStart(opponentName, roomName, gameObject);
		
	}
	

	
	public void OnStartReported()
	{
		print("OnStartReported");
	}
	
	
	void RejoinGame()
	{
	}
		
	/// <summary>
	/// Offline match: the player ship spawns at point 1 and the match starts. About 0.1 s later an
	/// AI ship spawns at point 2 and is linked to the player as its target, to the enemy HUD bars
	/// and to the camera's enemy slot.
	/// </summary>
	IEnumerator StartPractice()
	{
		Guid myGUID = Guid.NewGuid();
		print("myGUID="+myGUID.ToString());
		// A fresh GUID gives each reported bot match its own room name of the form ai_bot_
		// followed by the GUID.
		if(rankedBotName != string.Empty)
		{
			ServerController.instance.ReportStart(rankedBotName, "ai_bot_" + myGUID.ToString(), gameObject);
		}

		//init asteriods
		if(PhotonNetwork.player.isMasterClient)// only call by one, since this includes an rpc call for each client
		{
			AsteroidController.instance.InitAsteroids();
		}
		
		GUIController.instance.OnGameReady();
		GUIController.instance.commentText.text = string.Empty;
		yield return new WaitForSeconds(.5f);
		GUIController.instance.commentText.text =string.Empty;
		Vector3 spawnPos = GameController.instance.spawnPoint1.position;
		
		Quaternion spawnRot = Quaternion.Euler(0,0,0);
		
		GameShipController shipController = CreatePlayer(spawnPos, spawnRot);
		
		GamePlayerController.instance.playerShipController = shipController;

		GUIController.instance.shootButtonBig.shipController = shipController;
		GUIController.instance.shootButtonSmall.shipController  = shipController;
		shipController.hpBar = GUIController.instance.playerHp;
		shipController.energyBar = GUIController.instance.playerEnergy;
		shipController.spawnPoint = spawnPos;


		UnityStandardAssets.Utility.FollowTarget cameraFollowScript = CameraController.instance.cameraFollow;
		cameraFollowScript.enabled = true;
		cameraFollowScript.target = shipController.transform;

		GameController.instance.StartMatch();
		yield return new WaitForSeconds(.1f);


		spawnPos = GameController.instance.spawnPoint2.position;
		spawnRot = Quaternion.Euler(0, 0, 0);
		GameObject ai = PhotonNetwork.Instantiate("Offline_AI", spawnPos, spawnRot, 0);
		shipController.offlineAI = ai.transform;
		
		ai.GetComponent<AIMovement>().target = shipController.transform;

		GameShipController aiShipController = ai.GetComponent<GameShipController>();
		aiShipController.hpBar = GUIController.instance.enemyHp;
		aiShipController.energyBar = GUIController.instance.enemyHenergy;
		aiShipController.hpLabel = GUIController.instance.enemyHpLabel;
		aiShipController.spawnPoint = spawnPos;
		
		GamePlayerController.instance.enemyShipController = aiShipController;

		CameraController.instance.myShip = shipController.transform;
		CameraController.instance.enemyShip = ai.transform;
	}


	GameShipController CreatePlayer(Vector3 spawnPos, Quaternion spawnRot)
	{
		GameObject player = PhotonNetwork.Instantiate("PlayerShip1", spawnPos, spawnRot, 0);
		GameShipController shipController = player.GetComponent<GameShipController>();
		
		return shipController;
		
	}

	
	
	public void OnPhotonPlayerConnected(PhotonPlayer player)
	{
		Debug.Log("OnPhotonPlayerConnected: " + player);

		if(PhotonNetwork.player.isMasterClient)
		{
		}
		
		if(PhotonNetwork.room.playerCount > 1)
		{
		}
	}	
	
	/// <summary>
	/// Ignored once the match already has a result; otherwise the opponent gets two seconds before
	/// this player is awarded the win.
	/// </summary>
	void OnPhotonPlayerDisconnected(PhotonPlayer other)
	{
		Debug.Log("OnPhotonPlayerDisconnected() " + other.name); // seen when other disconnects

		if(GamePlayerController.instance.playerData.lastGameResult != GameResult.none)
		{
			return;
		}

		StartCoroutine(OnPhotonPlayerDisconnectedCR());
		GUIController.instance.commentText.text = "Player Disconnected";

		
	}

	/// <summary>
	/// The label counts down 2 then 1; the result is checked again because the match may have ended
	/// during the wait.
	/// </summary>
	IEnumerator OnPhotonPlayerDisconnectedCR()
	{
		int timer = 2;
		while(timer > 0)
		{
			GUIController.instance.commentText.text = "Player Disconnected, Waiting..." + timer;
			yield return new WaitForSeconds(1f);
			timer --;
		}

		if(GamePlayerController.instance.playerData.lastGameResult == GameResult.none)
		{
			GamePlayerController.instance.playerShipController.GameOver(GameResult.win);
		}
	}
	
	void OnConnectionFail()
	{
		print("Connection Fail");
	}
	
	void OnDisconnectedFromPhoton()
	{
		StartCoroutine(OnDisconnectedFromPhotonCR());
	}
	
	/// <summary>
	/// Only a disconnect during a match counts; after 1 s, a live ship whose match has no result
	/// yet records a loss.
	/// </summary>
	IEnumerator OnDisconnectedFromPhotonCR()
	{
		if(GameController.instance.gameState != GameController.GameState.InMatch)
		{
			yield break;
		}
		
		yield return new WaitForSeconds(1f);
			
		if(GamePlayerController.instance.playerShipController)
		{
			if(GamePlayerController.instance.playerData.lastGameResult == GameResult.none)
			{
				GUIController.instance.commentText.text = "Disconnected from Server";
				GamePlayerController.instance.playerShipController.GameOver(GameResult.loss);
			}
		}
	}
	



	/// <summary>
	/// Invisible rooms are not listed in the lobby, so players meet only by typing the same name,
	/// two at most.
	/// </summary>
	public void JoinOrCreatCustomRoom(string roomName)
	{
		RoomOptions roomOptions = new RoomOptions() {isVisible = false , maxPlayers = 2 };
		
		PhotonNetwork.JoinOrCreateRoom( roomName, roomOptions, TypedLobby.Default);
	}
}
