// Stand-in for the Android native plug-in's Google Play games services: sign-in, leaderboards, achievements and
// saved games (snapshots are files in the data folder). PlayConsole is the host's side: the Play Console's
// tables and the player's answers on the service's own screens.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;

public class CEvent {
	public object data;
}

public class EventDispatcher : MonoBehaviour {
	List<(string, Delegate)> listeners = new List<(string, Delegate)>();

	public void addEventListener(string ev, Action handler) { listeners.Add((ev, handler)); }
	public void addEventListener(string ev, Action<CEvent> handler) { listeners.Add((ev, handler)); }
	public void removeEventListener(string ev, Action handler) { listeners.Remove((ev, handler)); }
	public void removeEventListener(string ev, Action<CEvent> handler) { listeners.Remove((ev, handler)); }

	public void dispatch(string ev, object data = null) {
		foreach (var (e, h) in listeners.ToArray())
			if (e == ev) {
				if (h is Action)
					((Action)h)();
				else
					((Action<CEvent>)h)(new CEvent { data = data });
			}
	}
}

public abstract class SA_Singleton<T> : EventDispatcher where T : MonoBehaviour {
	static T current;
	static bool made;

	static SA_Singleton() { Engine.booted += () => made = false; }

	public static T instance {
		get {
			if (current == null) {
				current = (T)new GameObject(typeof(T).Name).AddComponent(typeof(T));
				DontDestroyOnLoad(current.gameObject);
				made = true;
			}
			return current;
		}
	}

	public static bool HasInstance { get { return current != null; } }
	public static bool IsDestroyed { get { return made && current == null; } }
}

public enum GPConnectionState { STATE_UNCONFIGURED, STATE_DISCONNECTED, STATE_CONNECTING, STATE_CONNECTED }
public enum GP_ConnectionResultCode { SUCCESS, SIGN_IN_FAILED }
public enum GPAchievementType { TYPE_STANDARD, TYPE_INCREMENTAL }
public enum GPAchievementState { STATE_UNLOCKED, STATE_REVEALED }

public class GooglePlayConnectionResult {
	public GP_ConnectionResultCode code;
	public bool IsSuccess { get { return code == GP_ConnectionResultCode.SUCCESS; } }
}

public class GooglePlayResult {
	public bool isSuccess;
	public string message;

	public GooglePlayResult(bool ok, string message) {
		isSuccess = ok;
		this.message = message;
	}
}

public class GP_GamesResult : GooglePlayResult {
	public string achievementId;

	public GP_GamesResult(bool ok, string message) : base(ok, message) { }
}

public class GP_SpanshotLoadResult : GooglePlayResult {
	public GP_Snapshot Snapshot;

	public GP_SpanshotLoadResult(bool ok, string message) : base(ok, message) { }
}

public class GooglePlayerTemplate {
	public string name;
}

public class GPAchievement {
	public string id, name, description;
	public GPAchievementType type;
	public GPAchievementState state = GPAchievementState.STATE_REVEALED;
	public int currentSteps, totalSteps;
}

public class GP_SnapshotMeta {
	public string Title, Description, CoverImageUrl = "";
	public long LastModifiedTimestamp;
}

public class GP_Snapshot {
	public GP_SnapshotMeta meta = new GP_SnapshotMeta();
	public byte[] bytes;

	public string stringData { get { return Encoding.UTF8.GetString(bytes); } }
}

public class GP_SnapshotConflict {
	public GP_Snapshot Snapshot, ConflictingSnapshot;

	/// <summary>
	/// Resolving writes the chosen copy to the local file and opens it at once, with no round trip
	/// to a server as the real saved games service makes.
	/// </summary>
	public void Resolve(GP_Snapshot chosen) {
		Debug.Log("Google Play: conflict on " + chosen.meta.Title + " resolved with the copy of " + chosen.meta.LastModifiedTimestamp);
		GooglePlaySavedGamesManager.Store(chosen);
		GooglePlaySavedGamesManager.Opened(chosen);
	}
}

public class GooglePlayConnection : SA_Singleton<GooglePlayConnection> {
	public const string PLAYER_CONNECTED = "PLAYER_CONNECTED", PLAYER_DISCONNECTED = "PLAYER_DISCONNECTED", CONNECTION_RESULT_RECEIVED = "CONNECTION_RESULT_RECEIVED";
	public static GPConnectionState state;
	public static Action<GooglePlayConnectionResult> ActionConnectionResultReceived = delegate { };

	static GooglePlayConnection() {
		Engine.booted += () => {
			state = GPConnectionState.STATE_UNCONFIGURED;
			ActionConnectionResultReceived = delegate { };
		};
	}

	public void connect() {
		if (state == GPConnectionState.STATE_CONNECTING || state == GPConnectionState.STATE_CONNECTED)
			return;
		Debug.Log("Google Play: connecting");
		state = GPConnectionState.STATE_CONNECTING;
		// Sign-in finishes after a fixed half second with an outcome set by PlayConsole.loginFails
		// and no account chooser, whereas the real service runs Google's sign-in flow and answers
		// when the player and its servers do.
		Invoke("SignedIn", 0.5f);
	}

	void SignedIn() {
		bool ok = !PlayConsole.loginFails;
		state = ok ? GPConnectionState.STATE_CONNECTED : GPConnectionState.STATE_DISCONNECTED;
		if (ok) {
			GooglePlayManager.instance.player = new GooglePlayerTemplate { name = PlayConsole.playerName };
			GooglePlayManager.instance.currentAccount = PlayConsole.account;
			GooglePlayManager.instance.deviceGoogleAccountList.Add(PlayConsole.account);
		}
		GooglePlayConnectionResult result = new GooglePlayConnectionResult { code = ok ? GP_ConnectionResultCode.SUCCESS : GP_ConnectionResultCode.SIGN_IN_FAILED };
		Debug.Log("Google Play: sign-in " + result.code + (ok ? " as " + PlayConsole.playerName : ""));
		ActionConnectionResultReceived(result);
		dispatch(CONNECTION_RESULT_RECEIVED, result);
		if (ok)
			dispatch(PLAYER_CONNECTED);
	}
}

public class GooglePlayManager : SA_Singleton<GooglePlayManager> {
	public const string ACHIEVEMENT_UPDATED = "ACHIEVEMENT_UPDATED", SCORE_SUBMITED = "SCORE_SUBMITED", SCORE_REQUEST_RECEIVED = "SCORE_REQUEST_RECEIVED", ACHIEVEMENTS_LOADED = "ACHIEVEMENTS_LOADED";
	public static Action<string> ActionOAuthTokenLoaded = delegate { };
	public static Action<List<string>> ActionAvailableDeviceAccountsLoaded = delegate { };

	public GooglePlayerTemplate player;
	public string currentAccount, loadedAuthToken;
	public List<string> deviceGoogleAccountList = new List<string>();
	public Dictionary<string, GPAchievement> achievements = new Dictionary<string, GPAchievement>();

	static GooglePlayManager() {
		Engine.booted += () => {
			ActionOAuthTokenLoaded = delegate { };
			ActionAvailableDeviceAccountsLoaded = delegate { };
		};
	}

	internal static bool Online(string what) {
		bool ok = GooglePlayConnection.state == GPConnectionState.STATE_CONNECTED;
		Debug.Log("Google Play: " + what + (ok ? "" : ": refused, not signed in"));
		return ok;
	}

	public GPAchievement GetAchievement(string id) {
		GPAchievement a;
		achievements.TryGetValue(id, out a);
		return a;
	}

	public void SubmitScore(string board, long score) {
		if (!Online("submit score " + score + " to " + board))
			return;
		long best;
		// Scores live only in PlayConsole.scores as one best value per board, with no daily,
		// weekly or all-time spans and no rankings, unlike real leaderboards.
		PlayConsole.scores[board] = PlayConsole.scores.TryGetValue(board, out best) ? Math.Max(best, score) : score;
		dispatch(SCORE_SUBMITED, new GooglePlayResult(true, board + " best " + PlayConsole.scores[board]));
	}

	public void UnlockAchievement(string id) {
		Change(id, "unlock " + id, a => {
			a.currentSteps = a.totalSteps;
			a.state = GPAchievementState.STATE_UNLOCKED;
		});
	}

	public void IncrementAchievement(string id, int steps) {
		Change(id, "increment " + id + " by " + steps, a => {
			if (a.type != GPAchievementType.TYPE_INCREMENTAL)
				return;
			a.currentSteps = Math.Min(a.totalSteps, a.currentSteps + steps);
			if (a.currentSteps == a.totalSteps)
				a.state = GPAchievementState.STATE_UNLOCKED;
		});
	}

	void Change(string id, string what, Action<GPAchievement> change) {
		if (!Online(what))
			return;
		GPAchievement a;
		bool ok = PlayConsole.achievements.TryGetValue(id, out a);
		if (ok)
			change(a);
		dispatch(ACHIEVEMENT_UPDATED, new GP_GamesResult(ok, ok ? Row(a) : "unknown achievement") { achievementId = id });
	}

	static string Row(GPAchievement a) { return a.name + " " + a.currentSteps + "/" + a.totalSteps + " " + a.state; }

	public void LoadAchievements() {
		bool ok = Online("load achievements");
		if (ok)
			achievements = new Dictionary<string, GPAchievement>(PlayConsole.achievements);
		dispatch(ACHIEVEMENTS_LOADED, new GooglePlayResult(ok, ok ? achievements.Count + " achievements" : "not signed in"));
	}

	public void ShowLeaderBoardsUI() {
		if (Online("leaderboards UI"))
			Debug.Log("Google Play: leaderboards: " + string.Join("; ", PlayConsole.scores.Select(p => p.Key + " " + p.Value)));
	}

	public void ShowAchievementsUI() {
		if (Online("achievements UI"))
			Debug.Log("Google Play: achievements: " + string.Join("; ", PlayConsole.achievements.Values.Select(Row)));
	}
}

public class GooglePlaySavedGamesManager : SA_Singleton<GooglePlaySavedGamesManager> {
	public static Action ActionNewGameSaveRequest;
	public static Action<GP_SpanshotLoadResult> ActionGameSaveLoaded, ActionGameSaveResult;
	public static Action<GP_SnapshotConflict> ActionConflict;

	static GooglePlaySavedGamesManager() {
		Engine.booted += Reset;
		Reset();
	}

	static void Reset() {
		ActionNewGameSaveRequest = delegate { };
		ActionGameSaveLoaded = ActionGameSaveResult = delegate { };
		ActionConflict = delegate { };
	}

	static string Folder { get { return Directory.CreateDirectory(Path.Combine(Application.persistentDataPath, "SavedGames")).FullName; } }

	public void ShowSavedGamesUI(string title, int maxSlots) {
		string[] names = Directory.GetFiles(Folder).Select(Path.GetFileName).OrderBy(n => n).ToArray();
		if (GooglePlayManager.Online("saved games picker \"" + title + "\" (" + maxSlots + " slots): new, " + string.Join(", ", names)))
			PlayConsole.open.Push(Pick);
	}

	static void Pick(string answer) {
		if (answer == "new") {
			ActionNewGameSaveRequest();
			return;
		}
		GP_Snapshot mine = Load(answer), server;
		if (mine == null)
			Debug.Log("Google Play: no snapshot named " + answer + ", picker closed");
		else if (PlayConsole.conflicts.TryGetValue(answer, out server)) {
			PlayConsole.conflicts.Remove(answer);
			Debug.Log("Google Play: snapshot " + answer + " is in conflict with the server's copy");
			ActionConflict(new GP_SnapshotConflict { Snapshot = mine, ConflictingSnapshot = server });
		} else
			Opened(mine);
	}

	internal static void Opened(GP_Snapshot s) {
		Debug.Log("Google Play: snapshot " + s.meta.Title + " opened, " + s.bytes.Length + " bytes");
		ActionGameSaveLoaded(new GP_SpanshotLoadResult(true, "snapshot loaded") { Snapshot = s });
	}

	/// <summary>
	/// The cover image and played time are only logged and not kept with the snapshot, unlike real
	/// saved games, whose metadata stores both.
	/// </summary>
	public void CreateNewSnapshot(string name, string description, Texture2D cover, byte[] data, long playedTime) {
		GP_Snapshot s = Snapshot(name, description, DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(), data);
		bool ok = GooglePlayManager.Online("save snapshot " + name + ", " + data.Length + " bytes, cover " + cover.width + "x" + cover.height + ", played " + playedTime + " ms");
		if (ok)
			Store(s);
		ActionGameSaveResult(new GP_SpanshotLoadResult(ok, ok ? "snapshot saved" : "not signed in") { Snapshot = s });
	}

	internal static GP_Snapshot Snapshot(string name, string description, long time, byte[] data) {
		GP_Snapshot s = new GP_Snapshot { bytes = data };
		s.meta.Title = name;
		s.meta.Description = description;
		s.meta.LastModifiedTimestamp = time;
		return s;
	}

	internal static void Store(GP_Snapshot s) {
		using (BinaryWriter w = new BinaryWriter(File.Create(Path.Combine(Folder, s.meta.Title)))) {
			w.Write(s.meta.Description);
			w.Write(s.meta.LastModifiedTimestamp);
			w.Write(s.bytes.Length);
			w.Write(s.bytes);
		}
	}

	static GP_Snapshot Load(string name) {
		string file = Path.Combine(Folder, name);
		if (!File.Exists(file))
			return null;
		using (BinaryReader r = new BinaryReader(File.OpenRead(file)))
			return Snapshot(name, r.ReadString(), r.ReadInt64(), r.ReadBytes(r.ReadInt32()));
	}
}

public class AndroidDialog {
	public static AndroidDialog Create(string title, string message, string yes, string no) {
		Debug.Log("Android dialog: " + title + ": " + message + " [" + yes + " / " + no + "]");
		return new AndroidDialog();
	}
}

public class AndroidMessage {
	public static AndroidMessage Create(string title, string message) {
		Debug.Log("Android message: " + title + ": " + message);
		return new AndroidMessage();
	}
}

public static class AN_PoupsProxy {
	public static void showMessage(string title, string message) { Debug.Log("Android popup: " + title + ": " + message); }
}

public enum AndroidDialogResult { RATED, REMIND, DECLINED }

public class AndroidRateUsPopUp {
	public event Action<AndroidDialogResult> OnComplete = delegate { };
	string url;

	public static AndroidRateUsPopUp Create(string title, string message, string url) {
		Debug.Log("Android rate popup: " + title + ": " + message + " [RATED / REMIND / DECLINED]");
		AndroidRateUsPopUp popup = new AndroidRateUsPopUp { url = url };
		PlayConsole.open.Push(popup.Answer);
		return popup;
	}

	void Answer(string answer) {
		AndroidDialogResult result;
		if (!Enum.TryParse(answer, out result)) {
			Debug.Log("Android rate popup: no button " + answer);
			PlayConsole.open.Push(Answer);
			return;
		}
		if (result == AndroidDialogResult.RATED)
			Application.OpenURL(url);
		OnComplete(result);
	}
}

public static class AndroidNativeUtility {
	public static void OpenAppRatingPage(string url) { Application.OpenURL(url); }
}

// The host's side: the Play Console's tables and the answers to the open picker or popup.
public static class PlayConsole {
	public static bool loginFails;
	public static string playerName, account;
	internal static Dictionary<string, GPAchievement> achievements;
	internal static Dictionary<string, long> scores;
	internal static Dictionary<string, GP_Snapshot> conflicts;
	internal static Stack<Action<string>> open;

	static PlayConsole() {
		Engine.booted += Reset;
		Reset();
	}

	static void Reset() {
		loginFails = false;
		playerName = "Player";
		account = "player@gmail.com";
		achievements = new Dictionary<string, GPAchievement>();
		scores = new Dictionary<string, long>();
		conflicts = new Dictionary<string, GP_Snapshot>();
		open = new Stack<Action<string>>();
	}

	public static void AddAchievement(string id, string name, int totalSteps) {
		achievements[id] = new GPAchievement { id = id, name = name, totalSteps = totalSteps,
			type = totalSteps > 0 ? GPAchievementType.TYPE_INCREMENTAL : GPAchievementType.TYPE_STANDARD };
	}

	public static void AddConflict(string snapshotName, byte[] bytes, long timestamp) {
		conflicts[snapshotName] = GooglePlaySavedGamesManager.Snapshot(snapshotName, "server copy", timestamp, bytes);
	}

	public static void Choose(string answer) {
		if (open.Count == 0) {
			Debug.Log("Play console: no open screen for " + answer);
			return;
		}
		Debug.Log("Play console: the player chose " + answer);
		open.Pop()(answer);
	}
}
