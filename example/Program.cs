// The host's part: what the engine and the player's device would do. Builds the scenes (Scenes.cs),
// runs frames in simulated time and hands in the typed commands of README.md, one a line.
using System;
using System.Globalization;
using UnityEngine;

public static class Program
{
	public static void Main (string[] args)
	{
		string data = "data";
		// "--data" takes the next argument as the data folder and "--test-build" sets
		// Database.isTestBuild; with no arguments the folder stays "data".
		for (int i = 0; i < args.Length; i++) {
			if (args [i] == "--data")
				data = args [++i];
			if (args [i] == "--test-build")
				Database.isTestBuild = true;
		}
		// Scenes.Boot passes Scenes.Build to Engine.Boot and fills the consoles' tables before the
		// first scene is asked for.
		Scenes.Boot (data);
		Engine.LoadScene ("SylanorSplash");
		string line;
		// Input ends at the end of the stream or once Engine.quit is set; blank lines and lines
		// starting with "#" are skipped without an echo.
		while (!Engine.quit && (line = Console.ReadLine ()) != null) {
			if (line.Trim ().Length == 0 || line.StartsWith ("#"))
				continue;
			Console.WriteLine ("> " + line);
			// A command that throws is printed as an error, and the loop goes on to the next line.
			try {
				Host.Command (line.Trim ().Split (' '));
			} catch (Exception e) {
				Console.WriteLine ("Error: " + e);
			}
		}
	}
}

public static class Host
{
	/// <summary>
	/// The invariant culture makes "0.5" parse as one half whatever the machine's locale.
	/// </summary>
	static float F (string s)
	{
		return float.Parse (s, CultureInfo.InvariantCulture);
	}

	public static void Command (string[] a)
	{
		// Everything after the command word, joined back with single spaces: "type hello world"
		// gives "hello world".
		string rest = string.Join (" ", a, 1, a.Length - 1);
		switch (a [0]) {
		case "wait":
			Engine.Run (F (a [1]));
			return;
		case "tap":
			Engine.PointerDown (new Vector3 (F (a [1]), F (a [2]), 0));
			Engine.Frame ();
			Engine.PointerUp ();
			break;
		case "drag":
			Engine.PointerDown (new Vector3 (F (a [1]), F (a [2]), 0));
			for (int i = 1; i <= 10; i++) {
				Engine.Frame ();
				// Ten even steps from the first point to the second, each one frame after the
				// last: dragging 0 0 to 100 50 passes 50 25 at step five.
				Engine.PointerMove (new Vector3 (F (a [1]) + (F (a [3]) - F (a [1])) * i / 10, F (a [2]) + (F (a [4]) - F (a [2])) * i / 10, 0));
			}
			Engine.Frame ();
			Engine.PointerUp ();
			break;
		case "key":
			Engine.Key ((KeyCode)Enum.Parse (typeof(KeyCode), a [1]));
			break;
		case "click":
			Click (a [1]);
			break;
		case "type":
			Engine.Type (rest);
			break;
		case "button":
			Engine.Press (rest);
			break;
		case "choose":
			PlayConsole.Choose (a [1]);
			break;
		case "peer":
			Peer (a);
			break;
		case "collide":
			GameObject other = new GameObject ("Contact");
			other.tag = a [2];
			Engine.Collide (Engine.Named (a [1]), other, a [3]);
			UnityEngine.Object.DestroyImmediate (other);
			break;
		case "show":
			Show (a [1]);
			return;
		default:
			Console.WriteLine ("Unknown command: " + a [0]);
			return;
		}
		// Each command that breaks out of the switch gets one more frame here, so a tap's release
		// is processed at once; "wait", "show" and unknown words return before it.
		Engine.Frame ();
	}

	public static void Click (string name)
	{
		GameObject go = GameObject.Find (name);
		// A control whose collider is switched off counts as missing, while one without any
		// collider can still be tapped.
		if (go == null || go.collider != null && !go.collider.enabled) {
			Debug.Log ("No control to tap named " + name);
			return;
		}
		go.GetComponent<AutoSpriteControlBase> ().Tap ();
	}

	static void Peer (string[] a)
	{
		if (a [1] == "room")
			PhotonCloud.OpenRoomForLevel (int.Parse (a [2]));
		else if (a [1] == "rpc" && a.Length > 3)
			PhotonCloud.Rpc (a [2], int.Parse (a [3]));
		else if (a [1] == "rpc")
			PhotonCloud.Rpc (a [2]);
		else
			PhotonCloud.Deliver (new Vector3 (F (a [2]), F (a [3]), F (a [4])), Quaternion.identity, bool.Parse (a [5]));
	}

	static void Show (string name)
	{
		GameObject go = Engine.Named (name);
		if (go == null) {
			Console.WriteLine (name + ": not found");
			return;
		}
		SpriteText text = go.GetComponent<SpriteText> ();
		Console.WriteLine (name + ": active " + go.activeInHierarchy + ", position " + go.transform.position
			+ ", scale " + go.transform.localScale + (text != null ? ", text \"" + text.Text + "\"" : ""));
	}
}
