/*
 * Runs the garage screens through host clicks and checks the prices, cash, locks, prefs, camera,
 * audio and ads they change. Garage boots a fresh folder with a set cash amount before the scene
 * starts. Locked reads a lock marker: for a car it is the first grandchild, and for a level it is
 * the LevelLock child.
 */
using UnityEngine;
using Xunit;

public class GarageTests
{
	static void Garage (int cash)
	{
		Game.Boot ();
		PlayerPrefs.SetInt ("Cash", cash);
	}

	static bool Locked (string item)
	{
		Transform t = Game.Find (item).transform;
		// For "Car…" names the marker is the first child of the first child. For any other name it
		// is the child named LevelLock.
		return (item.StartsWith ("Car") ? t.GetChild (0).GetChild (0) : t.FindChild ("LevelLock")).gameObject.activeSelf;
	}

	[Fact]
	public void J9_GarageVehiclesSelectRotateBuyWithCashInsufficientFundsAndStore ()
	{
		Garage (3000);
		Game.ToGarage ();
		// The camera pivot has already turned by the time the garage is reached.
		Assert.True (Game.Find ("CameraPivot").transform.localEulerAngles.y > 0);
		Game.Click ("Car1");
		Assert.Equal (1, GarageManager.instance.vehicle.carIdx);
		Game.Click ("UnlockBt");
		Assert.Equal ("Buy this vehicle?", Game.Text ("DialogMessage"));
		Game.Click ("DialogConfirm");
		// Starting from 3000 cash, 1000 left means Car1 cost 2000.
		Assert.Equal ("1000", Game.Text ("CashText"));
		Assert.False (Locked ("Car1"));
		Assert.True (PlayerData.unlockedVehicle [1]);
		Game.Click ("Car2");
		Game.Click ("UnlockBt");
		// With 1000 left, buying Car2 opens the insufficient-funds panel instead of a confirm
		// dialog.
		Assert.True (Game.Find ("InsufficientFund").activeSelf);
		Game.Click ("FundClose");
		Game.Click ("Car13");
		Game.Click ("UnlockBt");
		// Car13 is sold through billing, not for cash. The first purchase is not paid and the car
		// stays locked.
		Assert.True (Game.Logged ("Billing: purchase " + Scenes.vehicleSku + " not paid"));
		Assert.True (Locked ("Car13"));
		AppStoreBilling.ApproveNextPurchaseForTest ();
		Game.Click ("UnlockBt");
		Assert.False (Locked ("Car13"));
		// The approved store purchase unlocks Car13 without taking any cash.
		Assert.Equal ("1000", Game.Text ("CashText"));
	}

	[Fact]
	public void J10_GarageUpgradesPricedConfirmedPaidSavedWithBarsAndMax ()
	{
		Garage (100000);
		// Engine at 14 is one step below the maximum that the bar shows as 1.
		PlayerPrefs.SetInt ("Engine0", 14);
		Game.ToGarage ();
		Game.Click ("NextBt");
		AudioSource engine = GarageManager.instance.vehicle.body.audio;
		float pitch = engine.pitch;
		Game.Click ("Upgrade1");
		Assert.Equal ("Upgrade the suspension?", Game.Text ("DialogMessage"));
		Game.Click ("DialogConfirm");
		// 100000 − 99900 = 100 for suspension level 1. The next level's price is shown as 140.
		Assert.Equal ("99900", Game.Text ("CashText"));
		Assert.Equal (1, PlayerPrefs.GetInt ("Suspension0"));
		Assert.Equal (1, PlayerData.upgradeLevel [0] [1]);
		Assert.Equal (1f / 15, Game.Find ("UpgradeBar1").GetComponent<UIProgressBar> ().Value, 4);
		Assert.Equal ("140", Game.Text ("UpgradePrice1"));
		Assert.True (engine.pitch > pitch);
		Game.Click ("Upgrade0");
		Game.Click ("DialogConfirm");
		// 99900 − 88800 = 11100 for the engine's last step, 14 to 15. That step reaches MAX!,
		// shows the Max0 marker and fills the bar to 1.
		Assert.Equal ("88800", Game.Text ("CashText"));
		Assert.Equal ("MAX!", Game.Text ("UpgradePrice0"));
		Assert.True (Game.Find ("Max0").activeSelf);
		Assert.False (Game.Find ("Max1").activeSelf);
		Assert.Equal (1f, Game.Find ("UpgradeBar0").GetComponent<UIProgressBar> ().Value);
		// After a second the engine pitch has returned to where it was before the upgrades.
		Engine.Run (1);
		Assert.Equal (pitch, engine.pitch);
	}

	[Fact]
	public void J11_GarageLevelsSelectUnlockWithCashAndBestDistance ()
	{
		Garage (6000);
		// The best distance for level 2 is seeded so it appears on that level's LabelDistance.
		PlayerPrefs.SetInt ("Distance2", 1234);
		PlayerPrefs.SetInt ("Unlocked13", 1);
		PlayerPrefs.SetInt ("Car", 13);
		Game.ToGarage ();
		Game.Click ("NextBt");
		Game.Click ("NextBt");
		Assert.Equal ("1234", Game.Find ("Level2").transform.FindChild ("LabelDistance").GetComponent<SpriteText> ().Text);
		Game.Click ("Level1");
		Assert.True (Game.Find ("UnlockBt").activeSelf);
		Game.Click ("UnlockBt");
		Assert.Equal ("Unlock this level?", Game.Text ("DialogMessage"));
		Game.Click ("DialogConfirm");
		// 6000 − 1000 shows that unlocking level 1 cost 5000.
		Assert.Equal ("1000", Game.Text ("CashText"));
		Assert.False (Locked ("Level1"));
		Assert.True (PlayerData.unlockedLevel [1]);
		Assert.False (Game.Logged ("PURCHASE MINI FJ"));
	}

	[Fact]
	public void J12_GarageModesSetFlagsShowInfoAndLoadWorldOrTutorial ()
	{
		Garage (0);
		// Selected level 5 loads as World6, so scene names run one above the level index.
		PlayerPrefs.SetInt ("LevelUnlocked5", 1);
		PlayerPrefs.SetInt ("Level", 5);
		Database.isBattle = Database.againstGhost = false;
		Game.ToGarage ();
		for (int i = 0; i < 3; i++)
			Game.Click ("NextBt");
		Game.Click ("InfoGhost");
		Assert.StartsWith ("Ghost:", Game.Text ("DialogMessage"));
		Game.Click ("DialogConfirm");
		Assert.False (Game.Find ("DialogBox").activeSelf);
		Game.Click ("ModeGhost");
		Engine.Run (0.1f);
		Assert.Equal ("World6", Application.loadedLevelName);
		Assert.Equal (RaceMode.Ghost, Database.racemode);
		Assert.True (Database.isBattle && Database.againstGhost);
		// Goes back to the garage to check that the tutorial button switches the mode to Single.
		Engine.LoadScene ("Garage");
		Engine.Frame ();
		Game.Click ("TutorialBt");
		Engine.Run (0.1f);
		Assert.Equal ("Tutorial", Application.loadedLevelName);
		Assert.Equal (RaceMode.Single, Database.racemode);
	}

	[Fact]
	public void J13_GarageNavigationPhasesEscapeQuitAndDragTurnsCamera ()
	{
		Garage (0);
		Game.ToGarage ();
		// Each NextBt moves one phase forward: upgrades, levels, then modes.
		foreach (string ui in new[] { "UpgradeUI", "ListLevels", "ModeUI" }) {
			Game.Click ("NextBt");
			Assert.True (Game.Find (ui).activeSelf);
		}
		Game.Click ("BackBt");
		Assert.True (Game.Find ("ListLevels").activeSelf);
		// Escape steps back one phase at a time. From the car list it quits the program.
		Host.Command (new[] { "key", "Escape" });
		Assert.True (Game.Find ("UpgradeUI").activeSelf);
		Host.Command (new[] { "key", "Escape" });
		Assert.True (Game.Find ("ListCar").activeSelf);
		Transform pivot = Game.Find ("CameraPivot").transform;
		float y = pivot.localEulerAngles.y;
		// A drag 100 px right and 100 px up tilts the pivot to −20 on x and turns it more than 20
		// degrees on y.
		Host.Command (new[] { "drag", "600", "400", "700", "300" });
		Assert.Equal (-20f, pivot.localEulerAngles.x, 3);
		Assert.True (pivot.localEulerAngles.y > y + 20);
		Assert.False (Engine.quit);
		Host.Command (new[] { "key", "Escape" });
		Assert.True (Engine.quit);
	}

	[Fact]
	public void J14_OptionsAndCreditsSaveTogglesHideAdsAndResetClears ()
	{
		Garage (0);
		PlayerPrefs.SetInt ("Engine0", 6);
		Game.ToGarage ();
		Game.Click ("NextBt");
		// The banner is taken while the upgrade phase is shown, and it must be hidden while
		// Options is open and visible again after Options closes.
		BannerAd banner = AndroidAdsManager.instance.banner;
		Game.Click ("OptionBt");
		Assert.False (banner.visible);
		Game.Click ("ToggleBGM");
		Game.Click ("ToggleSFX");
		Game.Click ("ToggleControl");
		// The defaults passed to GetFloat and GetInt are 1, so a pref that was never written would
		// fail these checks.
		Assert.Equal (0f, PlayerPrefs.GetFloat ("SoundVolume", 1));
		Assert.Equal (0f, GarageManager.instance.audio.volume);
		Assert.Equal (0, PlayerPrefs.GetInt ("SFXVolume", 1));
		Assert.False (Database.isSFXon);
		Assert.Equal (CONTROL.TILT, Database.control);
		Game.Click ("CreditsBt");
		Assert.True (Game.Find ("Credits").activeSelf);
		Game.Click ("CloseCredits");
		Assert.False (Game.Find ("Credits").activeSelf);
		// Engine level 6 out of 15 fills the bar to 0.4. Reset clears the bar and deletes the
		// pref.
		Assert.Equal (0.4f, Game.Find ("UpgradeBar0").GetComponent<UIProgressBar> ().Value, 4);
		Game.Click ("ResetBt");
		Assert.Equal (0f, Game.Find ("UpgradeBar0").GetComponent<UIProgressBar> ().Value);
		Assert.False (PlayerPrefs.HasKey ("Engine0"));
		Game.Click ("CloseOption");
		Assert.False (Game.Find ("OptionScreen").activeSelf);
		Assert.True (banner.visible);
	}

	[Fact]
	public void GetPrice_BasePriceByVehicleGasAtSixTenthsGrowthAndRoundingDownTo20 ()
	{
		Garage (0);
		// Vehicle 7 is seeded with a different level for each of the five parts, so each price
		// label is checked against its own expected string.
		int[] levels = { 1, 0, 2, 10, 3 };
		string[] names = { "Engine", "Suspension", "Wheel", "WheelDrive", "Gas" };
		PlayerPrefs.SetInt ("Unlocked7", 1);
		PlayerPrefs.SetInt ("Car", 7);
		for (int i = 0; i < 5; i++)
			PlayerPrefs.SetInt (names [i] + 7, levels [i]);
		Game.ToGarage ();
		Game.Click ("NextBt");
		string[] prices = { "320", "240", "460", "6940", "380" };
		for (int i = 0; i < 5; i++)
			Assert.Equal (prices [i], Game.Text ("UpgradePrice" + i));
	}
}
