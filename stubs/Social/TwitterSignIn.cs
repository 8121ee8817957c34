// Stand-in for the Twitter SDK's sign-in initialisation.
using UnityEngine;

public static class TwitterSignIn {
	public static void Init() {
		Debug.Log("Twitter: initialized");
	}
}
