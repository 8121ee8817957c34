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
		if (source != this.source || timeLeft <= 0) {
			this.pitch = pitch;
		}
		Debug.Log ("Pitching : " + this.pitch);
		this.source = source;
		timeLeft = duration;
		source.pitch = this.pitch + rise;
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
