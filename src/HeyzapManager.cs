/*
 * Wraps the Heyzap incentivized-video SDK in a singleton that is created on first use and kept
 * across scene loads. Init starts the SDK and registers one display listener. The listener logs
 * each ad state and uses the loaded scene's name to decide what happens: when a video becomes
 * available it turns on the ad button, and when a video completes it grants the reward. Both go
 * through GarageManager in the Garage scene and through GameManager elsewhere.
 */
using UnityEngine;


public class HeyzapManager : MonoBehaviour
{
	private static HeyzapManager _instance = null;

	public static HeyzapManager instance
	{
		get
		{
			if(_instance == null)
			{
				GameObject managerObject = new GameObject("HeyzapManager");
				_instance = managerObject.AddComponent<HeyzapManager>();
			}
			return _instance;
		}
	}

	private void Awake()
	{
		DontDestroyOnLoad(gameObject);
	}

	public void Init ()
	{
		Debug.Log ("INIT HEYZAP");
		HeyzapAds.start("YOUR_HEYZAP_PUBLISHER_ID", HeyzapAds.FLAG_NO_OPTIONS);
		
		HZIncentivizedAd.AdDisplayListener listener = delegate(string adState, string adTag) {
			Debug.Log ("HEYZAP LISTENER : " + adState);
			if (adState.Equals ("show")) {
				Debug.Log ("HEYZAP SHOW");
			}
			if (adState.Equals ("hide")) {
				Debug.Log ("HEYZAP HIDE");
			}
			if (adState.Equals ("click")) {
				Debug.Log ("HEYZAP CLICK");
			}
			if (adState.Equals ("failed")) {
				Debug.Log ("HEYZAP FAILED SHOW");
			}
			if (adState.Equals ("available")) {
				Debug.Log ("HEYZAP AVAILABLE");
				// Splash and Tutorial get no ad button, and every scene other than these and
				// Garage is handled as a GameManager scene.
				if(Application.loadedLevelName == "Splash" || Application.loadedLevelName == "Tutorial")
				{
					Debug.Log ("Not Ad Place");
				}
				else if(Application.loadedLevelName == "Garage")
				{
					GarageManager.instance.ActivateShowAds();
				}
				else
				{
					GameManager.instance.ActivateWatchAds();
				}
			}
			if (adState.Equals ("fetch_failed")) {
				Debug.Log ("FAILED LOAD");
			}
			if (adState.Equals ("incentivized_result_complete")) {

				if(Application.loadedLevelName == "Garage")
				{
					GarageManager.instance.SuccessfulAds();
				}
				else
				{
					GameManager.instance.SuccessfulAds();
					// In gameplay scenes the reward is also followed by DisableContinue(false).
					GameManager.instance.DisableContinue(false);
				}
				Debug.Log ("SUCCESS SHOW VIDEO");
			}
			if (adState.Equals ("incentivized_result_incomplete")) {
				Debug.Log ("HEYZAP INCOMPLETE");
			}
		};
		HZIncentivizedAd.setDisplayListener(listener);
	}
}
