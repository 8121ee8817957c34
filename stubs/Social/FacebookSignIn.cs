// Stand-in for the Facebook SDK's sign-in initialisation.
using UnityEngine;

public static class FacebookSignIn {
	public static bool isInitialized;

	static FacebookSignIn() { Engine.booted += () => isInitialized = false; }

	public static void Init() {
		isInitialized = true;
		Debug.Log("Facebook: initialized");
	}
}
