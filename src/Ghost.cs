using UnityEngine;
using System;

/// <summary>
/// The opponent's ghost bike: follows the observed transform each frame until killed.
/// </summary>
public class Ghost : MonoBehaviour {
	public static Ghost instance;

	private Transform observer;

	void Awake ()
	{
		instance = this;
	}

	public void SetObserver (Transform target)
	{
		Debug.Log ("Ghost Observer : " + target.name);
		observer = target;
	}

	public void KillGhost ()
	{
		Debug.Log ("Kill Ghost");
		observer = null;
		gameObject.SetActive (false);
	}

	void Update ()
	{
		if (observer != null) {
			transform.position = observer.position;
			transform.rotation = observer.rotation;
		}
	}

	/// <summary>
	/// A recorded run, as stored in a ghost file.
	/// </summary>
	[Serializable]
	public class GhostingData {
	}
}
