/*
 * Checks the two splash scenes and where they lead. Tests time the scene changes with Engine.Run
 * to within a fraction of a second.
 */
using UnityEngine;
using Xunit;

public class SplashTests
{
	[Fact]
	public void J1_FirstSplashLoadsDataStartsServicesThenSplashWithBanner ()
	{
		Game.Boot ();
		Engine.LoadScene ("SylanorSplash");
		Assert.True (Database.dataLoaded);
		Assert.True (AndroidPaymentManager.instance.isInited);
		// The logo sound is silent at 1.3 s and playing by 1.5 s. The Splash scene is loaded by
		// 2.1 s.
		Engine.Run (1.3f);
		Assert.False (Engine.Named ("SylanorFx").GetComponent<AudioSource> ().isPlaying);
		Engine.Run (0.2f);
		Assert.True (Engine.Named ("SylanorFx").GetComponent<AudioSource> ().isPlaying);
		Assert.True (Engine.Named ("SplashScreen").GetComponent<AudioSource> ().isPlaying);
		Assert.True (Game.Logged ("Analytics: screen SplashScreen"));
		Engine.Run (0.6f);
		Assert.Equal ("Splash", Application.loadedLevelName);
		Assert.True (AndroidGameCenterManager.instance.isInitialized);
		Assert.True (AndroidAdsManager.instance.banner.visible);
	}

	[Fact]
	public void J2_SecondSplashReadsPrefsStartsServicesThenATapGoesOn ()
	{
		Game.Boot ();
		PlayerData.LoadLocalData ();
		PlayerPrefs.SetInt ("RateCount", 7);
		PlayerPrefs.SetString ("RoomTemp", "friends");
		// ShowTut 1 marks a returning player, so a tap goes to the garage instead of the tutorial.
		PlayerPrefs.SetInt ("ShowTut", 1);
		Engine.LoadScene ("Splash");
		Engine.Frame ();
		Assert.Equal (7, Database.rateCount);
		Assert.Equal ("friends", Database.roomTemp);
		Assert.True (Game.Logged ("Heyzap: start YOUR_HEYZAP_PUBLISHER_ID"));
		Assert.Equal (2, PhotonNetwork.networkingPeer.QuickResendAttempts);
		Assert.Equal (6, PhotonNetwork.networkingPeer.SentCountAllowance);
		Assert.True (Game.Logged ("iTween: FadeTo BlackScreen over 0.5 s after 1.5 s"));
		Host.Command (new[] { "tap", "10", "10" });
		Assert.Equal ("Garage", Application.loadedLevelName);
	}

	[Fact]
	public void FirstLaunchShowsTheTutorialOnceThenTheGarage ()
	{
		string folder = Game.Boot ();
		PlayerData.LoadLocalData ();
		Engine.LoadScene ("Splash");
		// Without ShowTut the splash is still shown at 1.9 s and the tutorial is loaded by 2.1 s.
		// After a restart on the same folder it goes to the garage.
		Engine.Run (1.9f);
		Assert.Equal ("Splash", Application.loadedLevelName);
		Engine.Run (0.2f);
		Assert.Equal ("Tutorial", Application.loadedLevelName);
		Game.Boot (folder);
		Engine.LoadScene ("Splash");
		Engine.Run (2.1f);
		Assert.Equal ("Garage", Application.loadedLevelName);
	}
}
