// Stand-in for the iOS native plug-in: the iCloud key-value store (a file in the data folder), native popups
// and Game Center (sign-in and the player's scores, which the caller sets as Game Center's server holds them).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

namespace UnionAssets.FLE {
	public class CEvent {
		public object data;
	}
}

public abstract class ISN_Singleton<T> : MonoBehaviour where T : MonoBehaviour {
	static T current;

	public static T instance {
		get {
			if (current == null) {
				current = (T)new GameObject(typeof(T).Name).AddComponent(typeof(T));
				DontDestroyOnLoad(current.gameObject);
			}
			return current;
		}
	}
}

public class iCloudManager : ISN_Singleton<iCloudManager> {
	static string File { get { return Path.Combine(Application.persistentDataPath, "icloud.txt"); } }

	static Dictionary<string, string> Read() {
		return System.IO.File.Exists(File) ? System.IO.File.ReadAllLines(File).Select(l => l.Split(' ')).ToDictionary(p => p[0], p => p[1]) : new Dictionary<string, string>();
	}

	static void Write(string key, byte[] value) {
		Dictionary<string, string> all = Read();
		all[key] = Convert.ToBase64String(value);
		System.IO.File.WriteAllLines(File, all.Select(p => p.Key + " " + p.Value));
	}

	public void setFloat(string key, float value) {
		Debug.Log("iCloud: " + key + " = " + value);
		Write(key, BitConverter.GetBytes(value));
	}

	public void setData(string key, byte[] value) {
		Debug.Log("iCloud: " + key + " = " + value.Length + " bytes");
		Write(key, value);
	}

	public byte[] getData(string key) {
		string v;
		return Read().TryGetValue(key, out v) ? Convert.FromBase64String(v) : null;
	}

	public float getFloat(string key) {
		byte[] v = getData(key);
		return v == null ? 0f : BitConverter.ToSingle(v, 0);
	}
}

public class ISN_Result {
	public bool IsSucceeded;

	public ISN_Result(bool ok) { IsSucceeded = ok; }
}

public class GCScore {
	public string leaderboardId;
	public long score;
	public int rank;

	public double GetDoubleScore() { return score; }
	public long GetLongScore() { return score; }
}

public class ISN_PlayerScoreLoadedResult : ISN_Result {
	public GCScore loadedScore;

	public ISN_PlayerScoreLoadedResult(GCScore score) : base(score != null) { loadedScore = score; }
}

public static class IOSNativePopUpManager {
	public static void showMessage(string title, string message) { Debug.Log("iOS popup: " + title + ": " + message); }
}

public static class GameCenterManager {
	public static event Action<ISN_Result> OnAuthFinished;
	public static event Action<ISN_PlayerScoreLoadedResult> OnPlayerScoreLoaded;
	static Dictionary<string, GCScore> scores = new Dictionary<string, GCScore>();
	static bool signedIn;

	static GameCenterManager() {
		Engine.booted += () => {
			OnAuthFinished = null;
			OnPlayerScoreLoaded = null;
			scores.Clear();
			signedIn = false;
		};
	}

	/// <summary>
	/// Sign-in succeeds at once in this stub, and OnAuthFinished runs before init returns; real
	/// Game Center authenticates asynchronously and can fail.
	/// </summary>
	public static void init() {
		signedIn = true;
		Debug.Log("Game Center: local player signed in");
		if (OnAuthFinished != null)
			OnAuthFinished(new ISN_Result(true));
	}

	public static void LoadCurrentPlayerScore(string leaderboardId) {
		GCScore s = null;
		if (signedIn)
			scores.TryGetValue(leaderboardId, out s);
		Debug.Log("Game Center: load player score on " + leaderboardId + ": " + (s == null ? "none" : s.score + ", rank " + s.rank));
		if (OnPlayerScoreLoaded != null)
			OnPlayerScoreLoaded(new ISN_PlayerScoreLoadedResult(s));
	}

	// Game Center's server data, set by its caller.
	public static void SetPlayerScore(string leaderboardId, long score, int rank) {
		scores[leaderboardId] = new GCScore { leaderboardId = leaderboardId, score = score, rank = rank };
	}
}
