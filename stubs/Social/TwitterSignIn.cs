// Stand-in for the Twitter SDK's sign-in initialisation.
using UnityEngine;

public static class TwitterSignIn {
	public static bool isInitialized;

	static TwitterSignIn() { Engine.booted += () => isInitialized = false; }

	public static void Init() {
		isInitialized = true;
		Debug.Log("Twitter: initialized");
	}
}
