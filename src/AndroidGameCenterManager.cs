/*
 * Connects the game to Google Play Games services on Android and routes leaderboard, achievement
 * and saved-game traffic through one persistent object. The instance property creates that object
 * on first use, Awake keeps it across scene loads, and Init subscribes to the connection result
 * and starts connecting. Start attaches handlers to the connection, manager and saved-game events,
 * and OnDestroy detaches them. Connection results set failedLogin, which gates SendScore. A save
 * request captures a screenshot and uploads androidData, which PrepareData must have filled first;
 * a loaded save is parsed back into PlayerData, and a conflict keeps the newer snapshot.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class AndroidGameCenterManager : MonoBehaviour {
	public static GPConnectionState state;
	private static AndroidGameCenterManager _instance = null;
	/// <summary>
	/// The position in this array is the leaderboard index that SendScore takes, so index 0 through
	/// 5 select these six entries in order.
	/// </summary>
	readonly string[] LEADERBOARD_NAME = new string[]{"leaderboard_bumpy_backyard","leaderboard_funny_footpath","leaderboard_stinky_sewer","leaderboard_frozen_hill","leaderboard_rivers_edge","leaderboard_nitrous_neighbour"};
	public static AndroidGameCenterManager instance
	{
		get
		{
			// The getter builds the object on first access, so callers never see null; a component
			// added elsewhere is not picked up here.
			if (_instance == null) {
        GameObject managerObject = new GameObject ("AndroidGameCenterManager");
				_instance = managerObject.AddComponent<AndroidGameCenterManager> ();
      }
			return _instance;
		}
	}
  
 	public bool isInitialized = false;
	public string connectionStatus;

	void Awake() {
		// Keeps the manager and its event subscriptions alive when scenes change, including the
		// Garage load after a restore.
		DontDestroyOnLoad(gameObject);
	}

  	public void Init() {
		Debug.Log ("Init");
		// The flag makes repeated calls harmless, so the connection handler is attached and
		// connect is requested only once.
		if(!isInitialized){
			isInitialized = true;
			GooglePlayConnection.ActionConnectionResultReceived += ActionConnectionResultReceived;
			GooglePlayConnection.instance.connect();
			Debug.Log("Connecting To GooglePlay");	
		}
  	}

	void Start() {
		GooglePlayConnection.instance.addEventListener(GooglePlayConnection.PLAYER_CONNECTED, OnPlayerConnected);
		GooglePlayConnection.instance.addEventListener(GooglePlayConnection.PLAYER_DISCONNECTED, OnPlayerDisconnected);
		GooglePlayConnection.instance.addEventListener(GooglePlayConnection.CONNECTION_RESULT_RECEIVED, OnConnectionResult);



		GooglePlayManager.instance.addEventListener (GooglePlayManager.ACHIEVEMENT_UPDATED, OnAchievementUpdated);


		GooglePlayManager.instance.addEventListener (GooglePlayManager.SCORE_SUBMITED, OnScoreSubmited);
		GooglePlayManager.instance.addEventListener (GooglePlayManager.SCORE_REQUEST_RECEIVED, OnScoreUpdated);

		GooglePlayManager.ActionOAuthTokenLoaded += ActionOAuthTokenLoaded;
		GooglePlayManager.ActionAvailableDeviceAccountsLoaded += ActionAvailableDeviceAccountsLoaded;
		
		//Achievements
		GooglePlayManager.instance.addEventListener (GooglePlayManager.ACHIEVEMENTS_LOADED, OnAchievmnetsLoadedInfoListner);



		GooglePlaySavedGamesManager.ActionNewGameSaveRequest += ActionNewGameSaveRequest;
		GooglePlaySavedGamesManager.ActionGameSaveLoaded += ActionGameSaveLoaded;
		
		GooglePlaySavedGamesManager.ActionConflict += ActionConflict;

		// A connection made before Start ran would have raised PLAYER_CONNECTED with no listener
		// attached yet, so that case is handled directly here.
		if(GooglePlayConnection.state == GPConnectionState.STATE_CONNECTED) {
			OnPlayerConnected();
		}
	}
	
	void OnDestroy() {

		// Each group is detached only while its manager still exists, so this object's teardown
		// does not reach for services that are already gone.
		if(!GooglePlayConnection.IsDestroyed) {
			GooglePlayConnection.instance.removeEventListener(GooglePlayConnection.PLAYER_CONNECTED, OnPlayerConnected);
			GooglePlayConnection.instance.removeEventListener(GooglePlayConnection.PLAYER_DISCONNECTED, OnPlayerDisconnected);
			GooglePlayConnection.instance.removeEventListener(GooglePlayConnection.CONNECTION_RESULT_RECEIVED, OnConnectionResult);
			GooglePlayConnection.ActionConnectionResultReceived -= ActionConnectionResultReceived;
		}
		
		if(!GooglePlayManager.IsDestroyed) {

			GooglePlayManager.instance.removeEventListener (GooglePlayManager.ACHIEVEMENT_UPDATED, OnAchievementUpdated);
			GooglePlayManager.instance.removeEventListener (GooglePlayManager.SCORE_SUBMITED, OnScoreSubmited);
			GooglePlayManager.instance.removeEventListener (GooglePlayManager.SCORE_REQUEST_RECEIVED, OnScoreUpdated);
			
			GooglePlayManager.ActionAvailableDeviceAccountsLoaded -= ActionAvailableDeviceAccountsLoaded;
			GooglePlayManager.ActionOAuthTokenLoaded -= ActionOAuthTokenLoaded;


				GooglePlayManager.instance.removeEventListener (GooglePlayManager.ACHIEVEMENTS_LOADED, OnAchievmnetsLoadedInfoListner);

		}
	
		if(GooglePlaySavedGamesManager.HasInstance) {
			GooglePlaySavedGamesManager.ActionNewGameSaveRequest -= ActionNewGameSaveRequest;
			GooglePlaySavedGamesManager.ActionGameSaveLoaded -= ActionGameSaveLoaded;
			GooglePlaySavedGamesManager.ActionConflict -= ActionConflict;
		}

	}
	/// <summary>
	/// Stays false until a failed connection result arrives, so scores are still submitted before
	/// any result is known.
	/// </summary>
	public bool failedLogin = false;
	/// <summary>
	/// An index outside 0 to 5 throws IndexOutOfRangeException from the array lookup. Nothing is
	/// sent while the singleton's failedLogin flag is set.
	/// </summary>
	public void SendScore(int index,int score)
	{
		if(!instance.failedLogin)
		{
		Debug.Log ("Sending Score : "+score.ToString ());
		GooglePlayManager.instance.SubmitScore(LEADERBOARD_NAME[index],score);
		}
	}




	/// <summary>
	/// Any later connection result overwrites failedLogin, so a success after a failure lets
	/// SendScore submit again.
	/// </summary>
	void ActionConnectionResultReceived(GooglePlayConnectionResult result) {
		if(result.IsSuccess) {
			Debug.Log("Connected!");
			instance.failedLogin = false;
		} else {
			Debug.Log("Cnnection failed with code: " + result.code.ToString ());
			instance.failedLogin = true;
		}
	}

	void OnAchievmnetsLoadedInfoListner() {
		Debug.Log("OnAchievmnetsLoadedInfoListner");
	}


	void OnPlayerDisconnected() {
		Debug.Log("Player Disconnected!");
	}
	
	void OnPlayerConnected() {
		Debug.Log("Player Connected! : " + GooglePlayManager.instance.player.name + "(" + GooglePlayManager.instance.currentAccount + ")");
	}

	void OnAchievementUpdated(CEvent e) {
		GP_GamesResult result =  e.data as GP_GamesResult;
		Debug.Log("Achievment Updated: " + "Id: " +  result.achievementId + "\n" + " status: " + result.message);
	}


	void OnScoreSubmited(CEvent e) {
		GooglePlayResult result =  e.data as GooglePlayResult;
		Debug.Log("Score Submited:  " +  result.message);
	}

	
	void OnScoreUpdated() {
		Debug.Log("Score Updated");
	}


	void ActionAvailableDeviceAccountsLoaded (List<string> accounts) {
		
		string accaunts_list = "Device contains following google accounts:\n";
		// The text is built from the manager's deviceGoogleAccountList, not from the accounts
		// argument.
		foreach(string acc in GooglePlayManager.instance.deviceGoogleAccountList) {
			accaunts_list = accaunts_list + acc + "\n";
		}
		
		AndroidDialog.Create("Accounts Loaded", accaunts_list, "Sign with the first one", "Do Nothing"); 
	}
	
	
	void ActionOAuthTokenLoaded (string token) {
		AN_PoupsProxy.showMessage("Token Loaded", GooglePlayManager.instance.loadedAuthToken);
	}


	void ActionNewGameSaveRequest() {		

		Debug.Log("New  Game Save Requested, Creating new save..");
		// The coroutine runs over later frames, so this message can appear before the snapshot is
		// sent.
		StartCoroutine (MakeScreenshotAndSaveGameData ());
		AndroidMessage.Create ("Saving Data", "Please Wait...");
	}

	/// <summary>
	/// Must run before a save request, because the save coroutine reads androidData.Length and
	/// uploads this array as the snapshot body.
	/// </summary>
	public void PrepareData () {
		Debug.Log("GOOGLE SAVEDGAMES : "+GooglePlaySavedGamesManager.HasInstance);

		androidData = PlayerData.GetAndroidData();

	}

	public byte[] androidData;
	IEnumerator MakeScreenshotAndSaveGameData() {
		// ReadPixels copies from the current frame buffer, so waiting for end of frame makes the
		// screenshot hold the fully rendered frame.
		yield return new WaitForEndOfFrame();				
		int width = Screen.width;
		int height = Screen.height;
		
		// RGB24 with mipmaps off gives a plain full-screen image the size of the display; Apply
		// then uploads the read pixels into the texture.
		Texture2D Screenshot = new Texture2D(width, height, TextureFormat.RGB24, false); 
		Screenshot.ReadPixels(new Rect(0f, 0f, width, height), 0, 0); 
		Screenshot.Apply();			
		long TotalPlayedTime = 20000L;
		
		string currentSaveName = "MiniRacingData";
		
		string description;
		description = "Modified data at: " + DateTime.Now.ToString("MM/dd/yyyy H:mm:ss");
		
		Debug.Log("Data Length : "+androidData.Length);
		byte[] test = new byte[]{0,1,0,1,1};
		Debug.Log ("Data : "+test);
		
		// The result handler detaches itself on its first call, so each save attaches it just
		// before the snapshot is created and gets one result message.
		GooglePlaySavedGamesManager.ActionGameSaveResult += ActionGameSaveResult;
		GooglePlaySavedGamesManager.instance.CreateNewSnapshot(currentSaveName, description, Screenshot, androidData, TotalPlayedTime);
		Debug.Log("Sending Data");
		UnityEngine.Object.Destroy(Screenshot);
	}


	
	
	void ActionGameSaveLoaded (GP_SpanshotLoadResult result) {	
		Debug.Log ("ActionGameSaveLoaded: " + result.message);	
		// On failure only the message is logged; PlayerData stays as it was and no scene is
		// loaded.
		if(result.isSuccess) {
			Debug.Log ("Snapshot.Title: " + result.Snapshot.meta.Title);
			Debug.Log ("Snapshot.Description: " + result.Snapshot.meta.Description);
			Debug.Log ("Snapshot.CoverImageUrl): " + result.Snapshot.meta.CoverImageUrl);
			Debug.Log ("Snapshot.LastModifiedTimestamp: " + result.Snapshot.meta.LastModifiedTimestamp);
			Debug.Log ("Snapshot.stringData: " + result.Snapshot.stringData);
			Debug.Log ("Snapshot.bytes.Length: " + result.Snapshot.bytes.Length);

			// The downloaded bytes replace the player's progress, and loading Garage afterwards
			// makes the scene start from the restored data.
			PlayerData.ParseAndroidData (result.Snapshot.bytes);
			AndroidMessage.Create ("Congratulation", "Your Data Successfully Restored!");
			Application.LoadLevel ("Garage");
		}
	}
	
	void ActionConflict(GP_SnapshotConflict result) {
		Debug.Log("Conflict Detected: ");
		
		GP_Snapshot clientSnapshots = result.Snapshot;
		GP_Snapshot serverSnapshots = result.ConflictingSnapshot;
		
		GP_Snapshot winingSnapshot = clientSnapshots;
		// The newer timestamp wins. With client 100 and server 200 the server copy is kept; on
		// equal timestamps the strict comparison keeps the client copy.
		if(clientSnapshots.meta.LastModifiedTimestamp < serverSnapshots.meta.LastModifiedTimestamp) {
			winingSnapshot = serverSnapshots;
		}
		
		result.Resolve(winingSnapshot);	
	}
	
	
	void ActionGameSaveResult (GP_SpanshotLoadResult result) {	
		GooglePlaySavedGamesManager.ActionGameSaveResult -= ActionGameSaveResult;
		Debug.Log ("ActionGameSaveResult: " + result.message);
		
		string resultMsg;
		if(result.isSuccess) {
			resultMsg = "Data Saved";	
		} else {
			resultMsg = "Saving Data Failed";
		}
		
		AndroidMessage.Create ("Save Result", resultMsg);
	}

	void OnConnectionResult(CEvent e) {
		GooglePlayConnectionResult result = e.data as GooglePlayConnectionResult;
		
		connectionStatus = "ConnectionResul:  " +  result.code.ToString();
		Debug.Log (result.code.ToString ());
	}


	void OnAchievementsLoaded(CEvent e) {
		// The handler removes itself first, so each ShowAchievement call triggers one
		// reconciliation pass.
		GooglePlayManager.instance.removeEventListener(GooglePlayManager.ACHIEVEMENTS_LOADED,  OnAchievementsLoaded);
		
		GooglePlayResult result = e.data as GooglePlayResult;
		if(result.isSuccess) {
			foreach(string aid in GooglePlayManager.instance.achievements.Keys) {
				GPAchievement ach = GooglePlayManager.instance.GetAchievement (aid);
				Debug.Log (ach.id);
				Debug.Log (ach.name);
				Debug.Log (ach.description);
				Debug.Log (ach.type);
				Debug.Log (ach.state);
				Debug.Log (ach.currentSteps);
				Debug.Log (ach.totalSteps);

				// Achievements are matched by display name. An incremental one is only raised
				// toward the local count and is skipped once complete.
				if(ach.name == "The Collector"){
					if(ach.currentSteps != ach.totalSteps){
						int unlocked = 0;
						// Fourteen vehicle slots are counted, with slot 0 always counted. With
						// slots 3 and 5 also unlocked, unlocked is 3; if the service reports 1
						// step, the achievement is incremented by 2.
						for (int i = 0; i < 14; i++) {
							if(PlayerData.unlockedVehicle[i] || i == 0){
								unlocked ++;
							}
						}

						int tobeunlocked = unlocked - ach.currentSteps;
						// A local count at or below the server's steps sends nothing, so progress
						// is never lowered.
						if(tobeunlocked > 0){
							Debug.Log ("Deviation Collector : "+tobeunlocked);
							GooglePlayManager.instance.IncrementAchievement("achievement_the_collector",tobeunlocked);
						}
					}
				}

				if(ach.name == "The Explorer"){
					if(ach.currentSteps != ach.totalSteps){
						int unlocked = 0;
						// Same pattern over six levels, with level 0 always counted.
						for (int i = 0; i < 6; i++) {
							if(PlayerData.unlockedLevel[i] || i == 0){
								unlocked ++;
							}
						}
						
						int tobeunlocked = unlocked - ach.currentSteps;
						if(tobeunlocked > 0){
							Debug.Log ("Deviation Explorer : "+tobeunlocked);
							GooglePlayManager.instance.IncrementAchievement("achievement_the_explorer",tobeunlocked);
						}
					}
				}

				if(ach.name == "The Tuner"){
					if(ach.state != GPAchievementState.STATE_UNLOCKED){
						for (int i = 0; i < 14; i++) {
							// A vehicle whose upgrade row is null cannot qualify and is skipped.
							if(PlayerData.upgradeLevel[i] == null) continue;
							bool shouldunlock = true;
							for (int j = 0; j < 5; j++) {
								// The vehicle qualifies only if all five upgrade values equal 15;
								// one vehicle is enough, and the loop stops after the first
								// unlock.
								if(PlayerData.upgradeLevel[i][j] != 15){
									shouldunlock = false;
								}
							}

							if(shouldunlock){
								Debug.Log ("Unlock The Tuner");
								GooglePlayManager.instance.UnlockAchievement("achievement_the_tuner");
								break;
							}
						}
					}
				}
			}
		} else {
			Debug.Log ("Error Loading Achievements");
		}
	}

	public void ShowAchievement () {
		// The listener is attached before loading starts so the loaded event reaches it, and
		// reconciliation runs while the achievements screen is requested.
		GooglePlayManager.instance.addEventListener(GooglePlayManager.ACHIEVEMENTS_LOADED, OnAchievementsLoaded);
		GooglePlayManager.instance.LoadAchievements();
		GooglePlayManager.instance.ShowAchievementsUI();
	}
}
