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
}
