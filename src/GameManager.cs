/*
 * Flags that the network scripts set through its public methods (network ready, enemy type,
 * winning) sit beside the race's watch and continue buttons. Each frame Update checks a pending
 * challenge against the player car's z position, and the first frame past it calls Beating, which
 * ends the challenge and marks the race won.
 */
using UnityEngine;

/// <summary>
/// The race scene's manager: the opponent's state, the watch-video button and the challenge.
/// </summary>
public class GameManager : MonoBehaviour {
	public static GameManager instance;

	public bool isDead;
	public Transform playerCar;
	public GameObject watchBt;
	public UIButton continueBt;

	public bool networkReady;
	public int enemyType;
	public bool isWinning;
	private bool hasChallenge;
	private float challengeDistance;

	void Awake ()
	{
		// The last GameManager to wake is the one instance refers to; the watch button stays
		// hidden until ActivateWatchAds.
		instance = this;
		watchBt.SetActive (false);
	}

	public void NetworkReady ()
	{
		Debug.Log ("NetworkReady");
		networkReady = true;
	}

	public void SetEnemyType (int type)
	{
		Debug.Log ("Enemy Type : " + type);
		enemyType = type;
	}

	public void ActivateWatchAds ()
	{
		Debug.Log ("Activate Watch Ads");
		watchBt.SetActive (true);
	}

	public void SuccessfulAds ()
	{
		Debug.Log ("Ads Reward : " + Database.adsReward);
		// Adds Database.adsReward, 500 by default, to PlayerData.coins.
		PlayerData.SetCoins (PlayerData.coins + Database.adsReward);
	}

	public void DisableContinue (bool val)
	{
		Debug.Log ("Disable Continue : " + val);
		continueBt.SetControlState (val ? UIButton.CONTROL_STATE.DISABLED : UIButton.CONTROL_STATE.NORMAL);
	}

	// The opponent died at this distance; passing it wins the race.
	public void BeatChallenge (float distance)
	{
		Debug.Log ("Beat Challenge : " + distance);
		challengeDistance = distance;
		hasChallenge = true;
	}

	public void Beating ()
	{
		Debug.Log ("Beating");
		hasChallenge = false;
		isWinning = true;
	}

	void Update ()
	{
		// With a challenge at 120, a living player reaching z 120.5 triggers Beating; being dead,
		// already winning or exactly at 120 does not.
		if (hasChallenge && !isWinning && !isDead && playerCar.position.z > challengeDistance) {
			Beating ();
		}
	}
}
