// Stand-in for the Google Analytics v3 plug-in: sessions and screens are logged.
using UnityEngine;

public class GoogleAnalyticsV3 {
	public static readonly GoogleAnalyticsV3 instance = new GoogleAnalyticsV3();

	public void StartSession() { Debug.Log("Analytics: session started"); }
	public void LogScreen(string screen) { Debug.Log("Analytics: screen " + screen); }
}
