/*
 * Keeps one AndroidAdsManager, created on first use of instance and kept across scene loads, whose
 * banner field Database creates, shows and destroys.
 */
using UnityEngine;

public class AndroidAdsManager : MonoBehaviour {
	private static AndroidAdsManager _instance = null;

	public static AndroidAdsManager instance
	{
		get
		{
			if (_instance == null) {
				GameObject managerObject = new GameObject ("AndroidAdsManager");
				_instance = managerObject.AddComponent<AndroidAdsManager> ();
			}
			return _instance;
		}
	}

	public BannerAd banner;

	void Awake ()
	{
		DontDestroyOnLoad (gameObject);
	}
}
