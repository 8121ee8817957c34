using UnityEngine;

/// <summary>
/// Opens the Heyzap mediation test suite as soon as the scene starts.
/// </summary>
public class HeyzapTest : MonoBehaviour {

	void Start () {
	HeyzapAds.start("YOUR_HEYZAP_PUBLISHER_ID", HeyzapAds.FLAG_NO_OPTIONS);
		HeyzapAds.showMediationTestSuite();
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
