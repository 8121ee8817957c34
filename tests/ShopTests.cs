/*
 * Checks the cash shop, social rewards, rewarded video, the ad test tool and the rate popup.
 * Billing is not paid unless a test approves the next purchase first.
 */
using UnityEngine;
using Xunit;

public class ShopTests
{
	[Fact]
	public void J15_CashShopPricesSocialRewardsOnceAndStorePacks ()
	{
		Game.Boot ();
		Game.ToGarage ();
		Game.Click ("ShopBt");
		Assert.True (Game.Find ("BuyCashBox").activeSelf);
		Assert.Equal ("$0.99", Game.Text ("LocalizedPrice0"));
		Assert.Equal ("$24.99", Game.Text ("LocalizedPrice3"));
		Game.Click ("Facebook");
		// Clicking twice on each social button still gives 2000 in all, so each pays 1000 only
		// once.
		Game.Click ("Facebook");
		Game.Click ("Twitter");
		Game.Click ("Twitter");
		Assert.Equal ("2000", Game.Text ("CashText"));
		Assert.True (Game.Logged ("OpenURL: https://www.facebook.com/ExampleRacingGame"));
		Assert.True (Game.Logged ("OpenURL: https://twitter.com/ExampleStudio"));
		Game.Click ("Cash10000");
		Assert.True (Game.Logged ("Billing: purchase " + Scenes.coinSkus [0] + " not paid"));
		Assert.Equal ("2000", Game.Text ("CashText"));
		Assert.True (AndroidAdsManager.instance.banner != null);
		AppStoreBilling.ApproveNextPurchaseForTest ();
		// 2000 + 60000 = 62000. Any paid pack also removes ads and the banner.
		Game.Click ("Cash60000");
		Assert.Equal ("62000", Game.Text ("CashText"));
		Assert.Equal (62000, PlayerPrefs.GetInt ("Cash"));
		Assert.True (Database.adRemoved);
		Assert.Null (AndroidAdsManager.instance.banner);
		Assert.True (Game.Logged ("Banner ads: banner destroyed"));
	}

	[Fact]
	public void J16_RewardedVideoInGarageAndRaceButNotOnSplashOrTutorial ()
	{
		Game.Boot ();
		Game.ToGarage ();
		Assert.Equal (Vector3.one, Game.Find ("WatchBt").transform.localScale);
		Game.Click ("WatchBt");
		Assert.Equal ("You got 500 coins!", Game.Text ("DialogMessage"));
		// A fresh boot starts at 0, so the garage video adds 500.
		Assert.Equal ("500", Game.Text ("CashText"));
		Game.Click ("DialogConfirm");
		Assert.False (Game.Find ("DialogBox").activeSelf);

		Engine.LoadScene ("World1");
		Engine.Frame ();
		GameManager.instance.DisableContinue (true);
		// Fetching in a race shows the watch button. Showing the ad brings coins to 1000 and makes
		// the continue button active again.
		HZIncentivizedAd.fetch ("default");
		Assert.True (Game.Find ("RaceWatchBt").activeSelf);
		HZIncentivizedAd.show ("default");
		Assert.Equal (1000, PlayerData.coins);
		Assert.Equal (UIButton.CONTROL_STATE.NORMAL, Game.Find ("ContinueBt").GetComponent<UIButton> ().controlState);

		// On Splash and Tutorial each fetch logs "Not Ad Place" one more time.
		foreach (string scene in new[] { "Splash", "Tutorial" }) {
			Engine.LoadScene (scene);
			Engine.Frame ();
			int before = Game.Count ("Not Ad Place");
			HZIncentivizedAd.fetch ("default");
			Assert.Equal (before + 1, Game.Count ("Not Ad Place"));
		}
		Assert.False (Game.Find ("RaceWatchBt").activeSelf);
	}

	[Fact]
	public void J17_HeyzapTestStartsHeyzapAndOpensTestSuite ()
	{
		Game.Boot ();
		Engine.LoadScene ("World1");
		new GameObject ("HeyzapTest").AddComponent<HeyzapTest> ();
		Engine.Frame ();
		Assert.True (Game.Logged ("Heyzap: start YOUR_HEYZAP_PUBLISHER_ID"));
		Assert.True (Game.Logged ("Heyzap: mediation test suite opened"));
	}

	[Fact]
	public void J18_RatePopupAtTwentyAndRemindResetsCount ()
	{
		Game.Boot ();
		PlayerPrefs.SetInt ("RateCount", 20);
		Game.ToGarage ();
		Assert.Contains (Engine.log, l => l.StartsWith ("Android rate popup: Show your love"));
		Host.Command (new[] { "choose", "REMIND" });
		Assert.Equal (0, Database.rateCount);
		// The default of 20 would pass only if the key were missing, so a 0 shows that REMIND
		// wrote the reset.
		Assert.Equal (0, PlayerPrefs.GetInt ("RateCount", 20));
	}
}
