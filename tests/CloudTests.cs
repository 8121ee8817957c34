/*
 * Drives the cloud save and Google Play paths through the running game and checks the result in
 * the engine log, in PlayerPrefs and on disk. Ghost, SavedGames and Progress build the inputs: a
 * serialized ghost, a trip through the saved-games dialog with a scripted choice, and a progress
 * blob captured at a given coin count. Each test boots a fresh data folder first, so no state
 * carries over between tests.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using Xunit;

public class CloudTests
{
	/// <summary>
	/// Serializes an empty GhostingData with BinaryFormatter, so the bytes are the same on every
	/// call. PlayerDataTests also uses it to put a ghost file into a save.
	/// </summary>
	public static byte[] Ghost ()
	{
		MemoryStream ms = new MemoryStream ();
		new BinaryFormatter ().Serialize (ms, new Ghost.GhostingData ());
		return ms.ToArray ();
	}

	/// <summary>
	/// Opens the saved-games dialog, confirms it, then answers the platform's chooser: "new" writes
	/// a new snapshot and a snapshot name restores that one. The 0.1 s run lets the answer's
	/// callbacks finish before the test asserts.
	/// </summary>
	static void SavedGames (string answer)
	{
		Game.Click ("SavedGamesBt");
		Game.Click ("DialogConfirm");
		Host.Command (new[] { "choose", answer });
		Engine.Run (0.1f);
	}

	/// <summary>
	/// Captures the save blob at the given coin count, then sets coins back to 0. After a call the
	/// live coin count is 0, so any nonzero count seen later must come from a restored snapshot.
	/// </summary>
	static byte[] Progress (int coins)
	{
		PlayerData.SetCoins (coins);
		byte[] bytes = PlayerData.GetAndroidData ();
		PlayerData.SetCoins (0);
		return bytes;
	}

	[Fact]
	public void J4_NewSaveStoresProgressWithGhostsAsASnapshot ()
	{
		string folder = Game.Boot ();
		Game.ToGarage ();
		// Only ghost slot 1 is set, so the saved data must carry slot 1 and leave slot 0 null.
		PlayerData.SetCurrentGhost (1, 4);
		PlayerData.SavePlayerGhost (1, Ghost ());
		SavedGames ("new");
		Assert.True (Game.Logged ("Loading to be uploaded Ghost Data : 1"));
		// Reads back the blob that the manager handed to the platform and checks which ghost slots
		// it holds.
		PlayerData.AndroidData data = (PlayerData.AndroidData)new BinaryFormatter ().Deserialize (new MemoryStream (AndroidGameCenterManager.instance.androidData));
		Assert.True (data.ghostData [1] != null && data.ghostData [0] == null);
		Assert.Contains (Engine.log, l => l.StartsWith ("Google Play: save snapshot MiniRacingData") && l.Contains ("cover 1280x720"));
		Assert.True (File.Exists (folder + "/SavedGames/MiniRacingData"));
		Assert.True (Game.Logged ("Android message: Save Result: Data Saved"));
	}

	[Fact]
	public void J5_ChosenSnapshotRestoresProgressAndReloadsTheGarage ()
	{
		string folder = Game.Boot ();
		Game.ToGarage ();
		PlayerData.SetCurrentGhost (2, 6);
		PlayerData.SavePlayerGhost (2, Ghost ());
		// These values are saved and then overwritten before the restore, so each assertion below
		// can only pass if the snapshot brings the saved value back.
		PlayerData.SetCoins (5000);
		PlayerData.SetCoinMultiplier (10);
		SavedGames ("new");
		PlayerData.SetCoins (10);
		PlayerData.SetCoinMultiplier (0);
		PlayerData.SetCurrentGhost (2, -1);
		// Deleting the ghost file shows that the restore writes the ghost back to disk, not only
		// the prefs.
		File.Delete (folder + "/ghost2.txt");
		SavedGames ("MiniRacingData");
		Assert.True (Game.Logged ("Android message: Congratulation: Your Data Successfully Restored!"));
		// One Garage load comes from ToGarage and the second from the reload after the restore.
		Assert.Equal (2, Game.Count ("Scene loaded: Garage"));
		Assert.Equal ("5000", Game.Text ("CashText"));
		Assert.Equal (5000, PlayerPrefs.GetInt ("Cash"));
		Assert.Equal (10, PlayerPrefs.GetInt ("CoinMultiplier"));
		Assert.Equal (6, PlayerPrefs.GetInt ("VehicleGhost2"));
		Assert.True (File.Exists (folder + "/ghost2.txt"));
	}

	[Fact]
	public void J6_SignsInOnceAndSendsScoresUnlessLoginFailed ()
	{
		Game.Boot ();
		Game.ToGarage ();
		// Init is called again after the splash has already started the service, and the count of
		// one shows it connects only once.
		AndroidGameCenterManager.instance.Init ();
		Engine.Run (1);
		Assert.Equal (1, Game.Count ("Google Play: connecting"));
		PlayerData.SetHighscoreDistance (2, 750);
		Game.Click ("LeaderboardBt");
		Assert.True (Game.Logged ("Google Play: leaderboards: leaderboard_stinky_sewer 750"));
		// A second boot with failing logins: the manager records the failure, and a new high score
		// must not be submitted.
		Game.Boot ();
		PlayConsole.loginFails = true;
		Game.ToGarage ();
		PlayerData.SetHighscoreDistance (5, 300);
		Assert.True (AndroidGameCenterManager.instance.failedLogin);
		Assert.DoesNotContain (Engine.log, l => l.Contains ("submit score 300"));
	}

	[Fact]
	public void J7_ProgressSendsAchievementsAndTheLoadCatchesUp ()
	{
		Game.Boot ();
		// 2,000,000 cash is enough for the millionaire achievement. Four parts at 15 and Gas at 14
		// mean that one more Gas upgrade (Upgrade4) leaves vehicle 0 fully upgraded, which the
		// tuner unlock needs.
		PlayerPrefs.SetInt ("Cash", 2000000);
		foreach (string part in new[] { "Engine0", "Suspension0", "Wheel0", "WheelDrive0" })
			PlayerPrefs.SetInt (part, 15);
		PlayerPrefs.SetInt ("Gas0", 14);
		Game.ToGarage ();
		Game.Click ("Car1");
		Game.Click ("UnlockBt");
		Game.Click ("DialogConfirm");
		Game.Click ("Car0");
		Game.Click ("NextBt");
		Game.Click ("Upgrade4");
		Game.Click ("DialogConfirm");
		Game.Click ("NextBt");
		Game.Click ("Level1");
		// The first click on Level1 selects it, and the second asks to unlock it, which the
		// confirm accepts.
		Game.Click ("Level1");
		Game.Click ("DialogConfirm");
		Assert.True (Game.Logged ("Google Play: unlock achievement_the_millionaire"));
		Assert.True (Game.Logged ("Google Play: increment achievement_the_collector by 1"));
		Assert.True (Game.Logged ("Google Play: unlock achievement_the_tuner"));
		Assert.True (Game.Logged ("Google Play: increment achievement_the_explorer by 1"));
		Host.Command (new[] { "key", "Escape" });
		Game.Click ("AchievementBt");
		string shown = Engine.log.Last (l => l.StartsWith ("Google Play: achievements:"));
		// The load counts from what the player holds: vehicles 0 and 1 out of 14 (Car0 to Car13),
		// and levels 0 and 1 out of 6.
		Assert.Contains ("The Collector 2/14", shown);
		Assert.Contains ("The Explorer 2/6", shown);
	}

	[Fact]
	public void AchievementLoadAddsOnlyTheGapAndSkipsVehiclesWithoutUpgrades ()
	{
		Game.Boot ();
		Game.ToGarage ();
		// Vehicles 1 to 5 plus vehicle 0 make 6 unlocked. The platform already reports 4, so the
		// load adds only 2.
		for (int i = 1; i < 6; i++)
			PlayerData.SetUnlockedVehicle (i);
		PlayerData.UpdateUpgradeLevel (12, new[] { 15, 15, 15, 15, 15 });
		PlayerData.SetUnlockedLevel (1);
		GooglePlayManager.instance.IncrementAchievement ("achievement_the_collector", 4);
		GooglePlayManager.instance.IncrementAchievement ("achievement_the_explorer", 3);
		// Opening the board twice checks that the second load finds no gap and sends nothing more.
		Game.Click ("AchievementBt");
		Game.Click ("AchievementBt");
		Assert.Equal (1, Game.Count ("Google Play: increment achievement_the_collector by 2"));
		// Levels 0 and 1 make 2 unlocked, which is below the reported 3, so the only explorer line
		// is the direct increment above.
		Assert.Equal (1, Engine.log.Count (l => l.Contains ("increment achievement_the_explorer")));
		Assert.Equal (1, Game.Count ("Google Play: unlock achievement_the_tuner"));
	}

	[Fact]
	public void SnapshotConflictKeepsTheNewerCopyAndTheClientsOnATie ()
	{
		Game.Boot ();
		Game.ToGarage ();
		PlayerData.SetCoins (100);
		SavedGames ("new");
		// One minute ahead of now, so this conflicting copy is newer than the snapshot that was
		// just written.
		long later = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds () + 60000;
		PlayConsole.AddConflict ("MiniRacingData", Progress (200), later);
		SavedGames ("MiniRacingData");
		Assert.Equal (200, PlayerData.coins);
		// Same timestamp as before, so on this tie the coins stay at 200 even though the
		// conflicting copy holds 300.
		PlayConsole.AddConflict ("MiniRacingData", Progress (300), later);
		SavedGames ("MiniRacingData");
		Assert.Equal (200, PlayerData.coins);
		// A timestamp of 1 ms is older than the client's copy, so 400 is rejected.
		PlayConsole.AddConflict ("MiniRacingData", Progress (400), 1);
		SavedGames ("MiniRacingData");
		Assert.Equal (200, PlayerData.coins);
	}
}
