/*
 * Checks the Game Center sign-in and iCloud upload, and how the banner follows the garage. The
 * scores are set before the manager is first touched, because touching the instance signs in and
 * shows both boards.
 */
using UnityEngine;
using Xunit;

public class ServiceTests
{
	[Fact]
	public void J24_GameCenterSignInShowsBothBoardsAndProgressGoesToICloud ()
	{
		Game.Boot ();
		GameCenterManager.SetPlayerScore ("Level_00", 1200, 3);
		GameCenterManager.SetPlayerScore ("Level_01", 900, 7);
		_ = IOSGameCenterManager.instance;
		Assert.Equal (1, Game.Count ("Game Center: local player signed in"));
		Assert.True (Game.Logged ("iOS popup: Leaderboard Level_00: Score: 1200\nRank:3"));
		Assert.True (Game.Logged ("iOS popup: Leaderboard Level_01: Score: 900\nRank:7"));
		PlayerData.LoadLocalData ();
		PlayerData.SetCoins (4321);
		PlayerData.UploadLocalData ();
		iCloudManager cloud = ISN_Singleton<iCloudManager>.instance;
		Assert.Equal (4321f, cloud.getFloat ("coins"));
		// The upload stores arrays with the same byte conversion that PlayerData uses, and stores
		// coins as a float.
		Assert.Equal (PlayerData.IntArrayToByteArray (PlayerData.upgradeLevel [0]), cloud.getData ("upgradeLevel0"));
		Assert.Equal (PlayerData.BoolArrayToByteArray (PlayerData.unlockedLevel), cloud.getData ("unlockedLevel"));
	}

	[Fact]
	public void J25_BannerFollowsGaragePhasesAndDialogsAndIsDestroyedAfterAPurchase ()
	{
		Game.Boot ();
		Game.ToGarage ();
		BannerAd banner = AndroidAdsManager.instance.banner;
		Assert.True (Game.Logged ("Banner ads: banner created"));
		Assert.False (banner.visible);
		// The banner stays hidden in the car list and upgrade phases. It shows from the level list
		// on, and hides while Options is open.
		Game.Click ("NextBt");
		Assert.False (banner.visible);
		Game.Click ("NextBt");
		Assert.True (banner.visible);
		Game.Click ("OptionBt");
		Assert.False (banner.visible);
		Game.Click ("CloseOption");
		Assert.True (banner.visible);
		Game.Click ("ShopBt");
		AppStoreBilling.ApproveNextPurchaseForTest ();
		// An approved cash purchase destroys the banner and clears the manager's reference.
		Game.Click ("Cash10000");
		Assert.True (banner.destroyed);
		Assert.Null (AndroidAdsManager.instance.banner);
	}
}
