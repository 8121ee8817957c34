// Stand-in for the Heyzap ads SDK: fetch makes a rewarded video available for a tag; show plays it through
// and it must be fetched again.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class HeyzapAds {
	public const int FLAG_NO_OPTIONS = 0;

	public static void start(string publisherId, int flags) { Debug.Log("Heyzap: start " + publisherId); }
	public static void showMediationTestSuite() { Debug.Log("Heyzap: mediation test suite opened"); }
}

public static class HZIncentivizedAd {
	public delegate void AdDisplayListener(string state, string tag);

	static AdDisplayListener listener;
	static HashSet<string> ready = new HashSet<string>();

	static HZIncentivizedAd() {
		Engine.booted += () => {
			listener = null;
			ready.Clear();
		};
	}

	public static void setDisplayListener(AdDisplayListener l) { listener = l; }
	public static bool isAvailable(string tag) { return ready.Contains(tag); }

	public static void fetch(string tag) {
		Debug.Log("Heyzap: fetch " + tag);
		ready.Add(tag);
		Tell("available", tag);
	}

	public static void show(string tag) {
		Debug.Log("Heyzap: show " + tag + (ready.Contains(tag) ? "" : ": nothing fetched"));
		if (!ready.Remove(tag)) {
			Tell("failed", tag);
			return;
		}
		Tell("show", tag);
		Tell("incentivized_result_complete", tag);
		Tell("hide", tag);
	}

	static void Tell(string state, string tag) {
		if (listener != null)
			listener(state, tag);
	}
}
