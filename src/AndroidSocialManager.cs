/*
 * Keeps one manager, created on first use of instance and kept across scene loads, through which
 * Facebook and Twitter sign-in are started; each Init method logs and calls that service's own
 * Init.
 */
using UnityEngine;

public class AndroidSocialManager : MonoBehaviour {
	private static AndroidSocialManager _instance = null;

	public static AndroidSocialManager instance
	{
		get
		{
			if (_instance == null) {
				GameObject managerObject = new GameObject ("AndroidSocialManager");
				_instance = managerObject.AddComponent<AndroidSocialManager> ();
			}
			return _instance;
		}
	}

	void Awake ()
	{
		DontDestroyOnLoad (gameObject);
	}

	public void InitFacebook ()
	{
		Debug.Log ("Init Facebook");
		FacebookSignIn.Init ();
	}

	public void InitTwitter ()
	{
		Debug.Log ("Init Twitter");
		TwitterSignIn.Init ();
	}
}
