/*
 * Checks that PlayerData keeps every value across a restart on the same folder, converts ints and
 * bools to bytes and back, and moves all progress to another folder through the save blob.
 * Restarts are Game.Boot on an existing folder followed by LoadLocalData.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class PlayerDataTests
{
	[Fact]
	public void J3_EveryValueSetComesBackAfterARestart ()
	{
		string folder = Game.Boot ();
		PlayerData.LoadLocalData ();
		PlayerData.SetCoins (4321);
		PlayerData.SetFacebookLike ();
		PlayerData.SetTwitterFollow ();
		PlayerData.SetAdRemoved ();
		PlayerData.SetCoinMultiplier (3);
		PlayerData.SetHighscoreDistance (2, 880);
		PlayerData.SetUnlockedVehicle (5);
		PlayerData.UpdateUpgradeLevel (5, new[] { 1, 2, 3, 4, 5 });
		PlayerData.SetUnlockedLevel (4);
		PlayerData.SetCurrentEnemy (4, 7);
		PlayerData.SetCurrentGhost (4, 5);
		PlayerData.UpdateUnlockedCharacter (new[] { true, false, true });
		// Booting the same folder again stands in for a restart, so each value must come back from
		// disk.
		Game.Boot (folder);
		PlayerData.LoadLocalData ();
		Assert.Equal (4321, PlayerData.coins);
		Assert.True (PlayerData.facebookLike && PlayerData.twitterFollow && PlayerData.adRemoved);
		Assert.Equal (3, PlayerData.coinMultiplier);
		Assert.Equal (880, PlayerData.highscoreLevel [2]);
		Assert.True (PlayerData.unlockedVehicle [5] && PlayerData.unlockedLevel [4]);
		Assert.Equal (new[] { 1, 2, 3, 4, 5 }, PlayerData.upgradeLevel [5]);
		Assert.Equal (7, PlayerData.currentEnemy [4]);
		Assert.Equal (5, PlayerData.currentGhost [4]);
		Assert.Equal (new[] { true, false, true }, PlayerData.unlockedCharacter);
	}

	[Fact]
	public void ByteConversionsKeepEveryIntAndBool ()
	{
		Game.Boot ();
		PlayerData.LoadLocalData ();
		// The list includes the int extremes, to check that the round trip keeps the sign and all
		// 32 bits.
		int[] ints = { 0, -1, 880, int.MaxValue, int.MinValue };
		// Each int takes 4 little-endian bytes: 1 → 1,0,0,0 and −1 → 255,255,255,255.
		Assert.Equal (new byte[] { 1, 0, 0, 0, 255, 255, 255, 255 }, PlayerData.IntArrayToByteArray (new[] { 1, -1 }));
		Assert.Equal (ints, PlayerData.ByteArrayToIntArray (PlayerData.IntArrayToByteArray (ints)));
		bool[] bools = { true, false, false, true };
		Assert.Equal (bools, PlayerData.ByteArrayToBoolArray (PlayerData.BoolArrayToByteArray (bools)));
		// The Update methods take byte arrays and store them, so LoadLocalData must read back the
		// decoded arrays.
		PlayerData.UpdateCurrentGhost (PlayerData.IntArrayToByteArray (new[] { -1, 3, -1, -1, -1, 0 }));
		PlayerData.UpdateUnlockedLevel (PlayerData.BoolArrayToByteArray (new[] { true, true, false, false, false, true }));
		PlayerData.UpdateUpgradeLevel (0, PlayerData.IntArrayToByteArray (new[] { 5, 4, 3, 2, 1 }));
		PlayerData.LoadLocalData ();
		Assert.Equal (new[] { -1, 3, -1, -1, -1, 0 }, PlayerData.currentGhost);
		Assert.Equal (new[] { true, true, false, false, false, true }, PlayerData.unlockedLevel);
		Assert.Equal (new[] { 5, 4, 3, 2, 1 }, PlayerData.upgradeLevel [0]);
	}

	[Fact]
	public void SaveThenRestoreOnAnotherDeviceKeepsAllProgress ()
	{
		string first = Game.Boot ();
		PlayerData.LoadLocalData ();
		PlayerData.SetCoins (777);
		PlayerData.SetFacebookLike ();
		PlayerData.SetAdRemoved ();
		PlayerData.SetHighscoreDistance (1, 420);
		PlayerData.SetUnlockedVehicle (3);
		PlayerData.UpdateUpgradeLevel (3, new[] { 15, 0, 7, 1, 2 });
		PlayerData.SetUnlockedLevel (1);
		PlayerData.SetCurrentEnemy (1, 9);
		PlayerData.SetCurrentGhost (1, 3);
		PlayerData.SavePlayerGhost (1, CloudTests.Ghost ());
		PlayerData.UpdateUnlockedCharacter (new[] { true, true, false });
		// The blob is taken on the first folder and parsed on a fresh second folder, then that
		// folder is restarted, so the checks read what was stored, not what is in memory.
		byte[] saved = PlayerData.GetAndroidData ();
		string second = Game.Boot ();
		PlayerData.LoadLocalData ();
		PlayerData.ParseAndroidData (saved);
		Game.Boot (second);
		PlayerData.LoadLocalData ();
		Assert.Equal (777, PlayerData.coins);
		Assert.True (PlayerData.facebookLike && !PlayerData.twitterFollow && PlayerData.adRemoved);
		// Six level slots. Values that were never set come back at their defaults: 0 for scores
		// and enemies, −1 for ghosts, and vehicle 0 and level 0 unlocked.
		Assert.Equal (new[] { 0, 420, 0, 0, 0, 0 }, PlayerData.highscoreLevel);
		Assert.Equal (new[] { true, false, false, true }, PlayerData.unlockedVehicle [0..4]);
		Assert.Equal (new[] { 15, 0, 7, 1, 2 }, PlayerData.upgradeLevel [3]);
		Assert.Equal (new[] { true, true, false }, PlayerData.unlockedLevel [0..3]);
		Assert.Equal (new[] { 0, 9, 0, 0, 0, 0 }, PlayerData.currentEnemy);
		Assert.Equal (new[] { -1, 3, -1, -1, -1, -1 }, PlayerData.currentGhost);
		Assert.Equal (new[] { true, true, false }, PlayerData.unlockedCharacter);
		// The ghost file from slot 1 must be copied byte for byte into the second folder.
		Assert.Equal (File.ReadAllBytes (first + "/ghost1.txt"), File.ReadAllBytes (second + "/ghost1.txt"));
	}
}
