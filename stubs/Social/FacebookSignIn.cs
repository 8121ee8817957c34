// Stand-in for the Facebook SDK's sign-in initialisation.
using UnityEngine;

public static class FacebookSignIn {
	public static void Init() {
		Debug.Log("Facebook: initialized");
	}
}
