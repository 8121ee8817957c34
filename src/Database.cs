/*
 * Holds static state that every scene reads, the coin prices, and the control of one banner ad
 * stored on AndroidAdsManager. InitAdmob makes the banner on its first call and shows it each
 * time; ShowAds reshows it only when ads are neither removed nor barred in the current place;
 * HideAds and HideAllAds hide it, and DestroyAdmob destroys it and clears the field so that the
 * next InitAdmob makes a new one.
 */
using UnityEngine;

public enum RaceMode { Single, Ghost, Battle, Multiplayer }

public enum CONTROL { BUTTON, TILT }

public enum VehicleType { Vehicle0, Vehicle1, Vehicle2, Vehicle3, Vehicle4, Vehicle5, Vehicle6, Vehicle7, Vehicle8, Vehicle9, Vehicle10, Vehicle11, Vehicle12, Vehicle13 }

/// <summary>
/// Static settings shared by the scenes, the prices, and the banner switches.
/// </summary>
public static class Database {
	public static string roomTemp = string.Empty;
	public static int rateCount;
	public static bool adRemoved;
	public static bool dataLoaded;
	public static bool isTestBuild = false;
	public static RaceMode racemode;
	public static bool notAdPlace;
	public static bool useGUIInput;
	public static CONTROL control;
	public static float musicVolume = 0.7f;
	public static bool isSFXon = true;
	public static bool isReturned;
	public static bool isBattle;
	public static bool againstGhost;
	public static int adsReward = 500;
	public static int coinMultiplier;

	// Vehicle 13 is sold through the store, so it costs no coins.
	public static int[] price_car = new int[] { 0, 2000, 4000, 6000, 9000, 12000, 16000, 20000, 25000, 30000, 40000, 50000, 60000, 0 };
	/// <summary>
	/// One price per world, with world 0 free; price_car and price_base likewise hold one entry for
	/// each of the fourteen vehicles.
	/// </summary>
	public static int[] price_world = new int[] { 0, 5000, 10000, 20000, 35000, 50000 };
	public static int[] price_base = new int[] { 100, 120, 140, 160, 180, 200, 220, 240, 260, 280, 300, 320, 340, 360 };

	public static void InitAdmob ()
	{
		Debug.Log ("Init Admob");
		if (AndroidAdsManager.instance.banner == null) {
			AndroidAdsManager.instance.banner = BannerAdNetwork.CreateBanner ();
		}
		AndroidAdsManager.instance.banner.Show ();
	}

	public static void ShowAds ()
	{
		Debug.Log ("Show Ads");
		// Reading AndroidAdsManager.instance creates the manager if it is absent, and with no
		// banner yet nothing is shown.
		if (!adRemoved && !notAdPlace && AndroidAdsManager.instance.banner != null) {
			AndroidAdsManager.instance.banner.Show ();
		}
	}

	public static void HideAds ()
	{
		Debug.Log ("Hide Ads");
		if (AndroidAdsManager.instance.banner != null) {
			AndroidAdsManager.instance.banner.Hide ();
		}
	}

	public static void HideAllAds ()
	{
		Debug.Log ("Hide All Ads");
		HideAds ();
	}

	public static void DestroyAdmob ()
	{
		Debug.Log ("Destroy Admob");
		if (AndroidAdsManager.instance.banner != null) {
			AndroidAdsManager.instance.banner.Destroy ();
			AndroidAdsManager.instance.banner = null;
		}
	}
}
