/*
 * Runs a timed splash scene: a black overlay fades out, holds, fades back in, and then the next
 * scene loads. The first splash also starts sound and analytics, and it starts ads unless they
 * have been removed. The second splash sets up the ad listener, Photon resend settings and saved
 * counters, then sends the player to Tutorial on the first run and to Garage afterwards.
 */
using UnityEngine;

public class SplashScreen : MonoBehaviour {
	public GameObject blackScreen;
	public float inTime, onTime, outTime;
	
	public bool isSylanor;
	public AudioSource sylanorFx;

	void Awake ()
	{
		// The isSylanor flag selects between the first splash, which loads saved data and
		// initialises services before loading "Splash", and the second splash, which routes on to
		// the game.
		if(isSylanor){
			PlayerData.LoadLocalData ();
			AndroidSocialManager.instance.InitFacebook ();
			AndroidSocialManager.instance.InitTwitter ();
			AndroidPaymentManager.instance.Init();
			AndroidGameCenterManager.instance.Init();
		}
	}
	
	void Start ()
	{
		if(isSylanor){
			audio.PlayDelayed(1.4f);
			sylanorFx.PlayDelayed(1.4f);
			GoogleAnalyticsV3.instance.StartSession();
			GoogleAnalyticsV3.instance.LogScreen("SplashScreen");
			// Reads PlayerData values loaded in Awake, which runs before Start.
			Database.adRemoved = PlayerData.adRemoved;
		}else{
			Database.rateCount = PlayerPrefs.GetInt("RateCount",0);
			Database.roomTemp = PlayerPrefs.GetString("RoomTemp",string.Empty);

			HeyzapManager.instance.Init();

			
			PhotonNetwork.networkingPeer.QuickResendAttempts = 2;
			PhotonNetwork.networkingPeer.SentCountAllowance = 6;

		}
		
		// With inTime 1, onTime 2 and outTime 1, the overlay clears by 1 s, starts darkening at 3
		// s, and LoadLevel runs at 4 s.
		iTween.FadeTo (blackScreen, iTween.Hash ("alpha", 0f, "time", inTime, "easetype", "easeOutSine"));
		iTween.FadeTo (blackScreen, iTween.Hash ("alpha", 1f, "time", outTime, "delay", inTime + onTime, "easetype", "easeOutSine"));
		Invoke ("LoadLevel", inTime + onTime + outTime);
	}
	
	void LoadLevel ()
	{
		if(isSylanor){
			Application.LoadLevel ("Splash");
			if(!Database.adRemoved){
				LoadAd ();
			}
		}else {
			PlayerPrefs.SetInt("isReturned", 0);
			// ShowTut is set on the first run, so Tutorial loads once and every later run goes to
			// Garage.
			if(PlayerPrefs.GetInt("ShowTut", 0) == 0){
				PlayerPrefs.SetInt("ShowTut",1);
				Application.LoadLevel ("Tutorial");
			}else {
				Application.LoadLevel ("Garage");
			}
		

		}
		
		
		
	}
	
	void LoadAd ()
	{
		Database.InitAdmob ();
	}

	void Update ()
	{
		// A tap skips the wait and loads the next scene at once.
		if (Input.GetMouseButtonDown (0)){
			LoadLevel();
		}
	}
}
