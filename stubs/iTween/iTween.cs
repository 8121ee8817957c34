// Stand-in for iTween: FadeTo, MoveTo and ScaleTo run as an iTween component on the target, linearly over
// "time" after "delay" (ease types are not modelled); keys missing from the hash keep the current value.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour {
	string kind;
	Hashtable args;
	float time, delay, clock;
	bool running;
	Vector3 from;

	public static Hashtable Hash(params object[] pairs) {
		Hashtable h = new Hashtable();
		for (int i = 0; i + 1 < pairs.Length; i += 2)
			h[pairs[i]] = pairs[i + 1];
		return h;
	}

	public static void FadeTo(GameObject target, Hashtable args) { Launch(target, "FadeTo", args); }
	public static void MoveTo(GameObject target, Hashtable args) { Launch(target, "MoveTo", args); }
	public static void ScaleTo(GameObject target, Hashtable args) { Launch(target, "ScaleTo", args); }

	public static void Stop(GameObject target) {
		foreach (iTween tween in target.GetComponents<iTween>()) {
			tween.enabled = false;
			Destroy(tween);
		}
	}

	static void Launch(GameObject target, string kind, Hashtable args) {
		iTween tween = target.AddComponent<iTween>();
		tween.kind = kind;
		tween.args = args;
		tween.time = tween.Get("time", 1f);
		tween.delay = tween.Get("delay", 0f);
		Debug.Log("iTween: " + kind + " " + target.name + " over " + tween.time + " s after " + tween.delay + " s");
	}

	float Get(string key, float current) { return args[key] == null ? current : Convert.ToSingle(args[key]); }

	Vector3 Value {
		get {
			if (kind == "MoveTo")
				return transform.position;
			if (kind == "ScaleTo")
				return transform.localScale;
			return new Vector3(renderer != null ? renderer.material.color.a : 0f, 0f, 0f);
		}
		set {
			if (kind == "MoveTo")
				transform.position = value;
			else if (kind == "ScaleTo")
				transform.localScale = value;
			else if (renderer != null) {
				Color c = renderer.material.color;
				c.a = value.x;
				renderer.material.color = c;
			}
		}
	}

	Vector3 Target() {
		if (kind == "FadeTo")
			return new Vector3(Get("alpha", from.x), 0f, 0f);
		// Only the separate x, y, z and alpha keys are read in this stub. A Vector3 given under
		// the "position" or "scale" key, which iTween accepts, is ignored and leaves that value
		// unchanged.
		return new Vector3(Get("x", from.x), Get("y", from.y), Get("z", from.z));
	}

	void Update() {
		clock += Time.deltaTime;
		if (clock < delay)
			return;
		if (!running) {
			running = true;
			from = Value;
		}
		float k = time > 0f ? Mathf.Clamp01((clock - delay) / time) : 1f;
		Value = Vector3.Lerp(from, Target(), k);
		if (k < 1f)
			return;
		enabled = false;
		Destroy(this);
		string done = args["oncomplete"] as string;
		if (done != null)
			(args["oncompletetarget"] as GameObject ?? gameObject).SendMessage(done);
	}
}
