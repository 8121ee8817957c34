using UnityEngine;

/// <summary>
/// Revs an engine sound: raises its pitch, then eases it back over a short time.
/// </summary>
public class ThrottlePitch : MonoBehaviour {
	public float rise = 1f;
	public float duration = 0.6f;

	private AudioSource source;
	private float pitch;
	private float timeLeft;

	public void Pitching (AudioSource source, float pitch)
	{
		Debug.Log ("Pitching : " + pitch);
		this.source = source;
		this.pitch = pitch;
		timeLeft = duration;
		source.pitch = pitch + rise;
	}

	void Update ()
	{
		if (source == null || timeLeft <= 0) {
			return;
		}
		timeLeft -= Time.deltaTime;
		source.pitch = Mathf.Lerp (pitch, pitch + rise, timeLeft / duration);
	}
}
