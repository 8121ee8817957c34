/*
 * Handles Game Center sign-in and score loading through GameCenterManager, using a singleton that
 * is created on first use and kept across scene loads. Awake subscribes the auth and player-score
 * handlers and initializes GameCenterManager. After a successful sign-in, the current player's
 * scores on both leaderboards are requested, and each score that loads is shown in a native pop-up
 * with its rank and logged.
 */
using UnityEngine;
using System;

public class IOSGameCenterManager : MonoBehaviour {

	private string leaderBoardId = "Level_00";
	private string leaderBoardId2 = "Level_01";
	/// <summary>
	/// Static, so GameCenterManager.init runs once per run even if a second instance wakes; that
	/// instance still subscribes its own handlers.
	/// </summary>
	private static bool IsInitialized = false;


	private static IOSGameCenterManager _instance = null;
	
	public static IOSGameCenterManager instance
	{
		get
		{
			if(_instance == null)
			{
				GameObject managerObject = new GameObject("IOSGameCenterManager");
				_instance = managerObject.AddComponent<IOSGameCenterManager>();
			}
			return _instance;
		}
	}

	private void Awake()
	{
		DontDestroyOnLoad(gameObject);
		GameCenterManager.OnAuthFinished += OnAuthFinished;
		GameCenterManager.OnPlayerScoreLoaded += OnPlayerScoreLoaded;
		if(!IsInitialized) {
			IsInitialized = true;
			GameCenterManager.init();
		}
	}
	
	void OnLeaderboardScoreLoaded (UnionAssets.FLE.CEvent e) {
		ISN_PlayerScoreLoadedResult result = e.data as ISN_PlayerScoreLoadedResult;
		if(result.IsSucceeded) {
		}
	}
	
	void OnPlayerScoreLoaded(ISN_PlayerScoreLoadedResult result) {
		if(result.IsSucceeded) {
			GCScore score = result.loadedScore;
			IOSNativePopUpManager.showMessage("Leaderboard " + score.leaderboardId, "Score: " + score.score + "\nRank:" + score.rank);
			Debug.Log("double score representation: " + score.GetDoubleScore());
			Debug.Log("long score representation: " + score.GetLongScore());
			if(score.leaderboardId.Equals(leaderBoardId2)) {
				Debug.Log("Updating leaderboard 2 score");
			}
		}
	}


	void OnAuthFinished (ISN_Result res) {
		if(res.IsSucceeded) {
			// One request per leaderboard; each result arrives separately in OnPlayerScoreLoaded.
			GameCenterManager.LoadCurrentPlayerScore(leaderBoardId);
			GameCenterManager.LoadCurrentPlayerScore(leaderBoardId2);
		} else {
		}
	}
}
