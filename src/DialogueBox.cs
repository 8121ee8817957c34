/*
 * Every call retargets the same confirm button, so it keeps the last SwitchTo's method until the
 * next call, and GarageManager.instance is read at each call rather than stored ahead.
 * UIButton.Tap then calls that method by name on the button's next tap.
 */
using UnityEngine;

/// <summary>
/// The garage's dialog: each SwitchTo sets the message and points the confirm button at the
/// GarageManager method that completes it.
/// </summary>
public class DialogueBox : MonoBehaviour {
	public SpriteText message;
	public UIButton confirmBt;

	/// <summary>
	/// Indexed by upgrade slot 0 to 4: SwitchToUpgradeConfirmation (2) shows "Upgrade the wheel?",
	/// and any other index throws.
	/// </summary>
	readonly string[] UPGRADE_NAME = new string[] { "engine", "suspension", "wheel", "wheel drive", "gas" };
	/// <summary>
	/// In the order of the garage's mode buttons, Single to Pvp; confirming one of these only
	/// closes the dialog.
	/// </summary>
	readonly string[] INFO_TEXT = new string[] {
		"Single: race alone and go as far as you can.",
		"Ghost: race against the ghost of a recorded run.",
		"Battle: race against a rival bike.",
		"Multiplayer: race a random online player.",
		"Pvp: create or join a named room and race a friend."
	};

	void Switch (string text, string method)
	{
		Debug.Log ("Dialog : " + text + " -> " + method);
		message.Text = text;
		confirmBt.scriptWithMethodToInvoke = GarageManager.instance;
		confirmBt.methodToInvoke = method;
	}

	public void SwitchToCarConfirmation ()
	{
		Switch ("Buy this vehicle?", "BuyCar");
	}

	public void SwitchToLevelConfirmation ()
	{
		Switch ("Unlock this level?", "UnlockLevel");
	}

	public void SwitchToUpgradeConfirmation (int idx)
	{
		Switch ("Upgrade the " + UPGRADE_NAME[idx] + "?", "BuyUpgrade");
	}

	public void SwitchToCloudConfirmation ()
	{
		Switch ("Save your progress to the cloud?", "UploadGhost");
	}

	public void SwitchToAds ()
	{
		// With adsReward at its default of 500 this reads "You got 500 coins!", and confirming
		// calls GetCoin.
		Switch ("You got " + Database.adsReward + " coins!", "GetCoin");
	}

	public void SwitchToInfo (int idx)
	{
		Switch (INFO_TEXT[idx], "CloseDialog");
	}

	public void SwitchToInsufficientFund ()
	{
		Switch ("Not enough coins. Buy more?", "BuyCoins");
	}
}
