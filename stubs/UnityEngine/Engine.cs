// Stand-in for the Unity engine (UnityEngine): the player loop, scene loading and the host's side
// (input, frames in simulated time). Unity is not on this machine; the host program drives this.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		public const float step = 0.02f;
		public static event Action booted;
		public static List<string> log = new List<string> ();
		public static bool quit;

		internal static List<GameObject> objects = new List<GameObject> ();
		internal static List<MonoBehaviour> behaviours = new List<MonoBehaviour> ();
		internal static List<Object> destroyQueue = new List<Object> ();
		internal static List<Timer> invokes = new List<Timer> ();
		internal static List<Coroutine> coroutines = new List<Coroutine> ();
		internal static bool loading;
		internal static string dataPath = ".";
		internal static float time;
		internal static string pendingLevel;
		static Action<string> builder;

		internal static Vector3 mousePosition;
		internal static bool mouseHeld, mouseDown, mouseUp;
		internal static HashSet<KeyCode> keys = new HashSet<KeyCode> ();
		internal static string typed;
		internal static string pressed;

		internal class Timer
		{
			public MonoBehaviour owner;
			public string method;
			public float due;
		}

		public static void Boot (string dataFolder, Action<string> sceneBuilder)
		{
			foreach (GameObject go in objects.ToArray ())
				MarkDestroyed (go);
			objects.Clear ();
			behaviours.Clear ();
			destroyQueue.Clear ();
			invokes.Clear ();
			coroutines.Clear ();
			log.Clear ();
			keys.Clear ();
			quit = false;
			time = 0;
			pendingLevel = null;
			typed = pressed = null;
			mouseHeld = mouseDown = mouseUp = false;
			Application.loadedLevelName = string.Empty;
			dataPath = dataFolder;
			System.IO.Directory.CreateDirectory (dataFolder);
			builder = sceneBuilder;
			PlayerPrefs.Load ();
			if (booted != null)
				booted ();
		}

		public static void LoadScene (string name)
		{
			foreach (GameObject go in objects.ToArray ())
				if (go.transform.parent == null && !go.keepOnLoad)
					DestroyNow (go);
			Application.loadedLevelName = name;
			Debug.Log ("Scene loaded: " + name);
			int first = behaviours.Count;
			loading = true;
			try {
				builder (name);
			} finally {
				loading = false;
			}
			foreach (MonoBehaviour mb in behaviours.Skip (first).ToArray ())
				if (mb.gameObject.activeInHierarchy)
					Awake (mb);
		}

		public static void Run (float seconds)
		{
			int frames = (int)Math.Round (seconds / step);
			for (int i = 0; i < frames && !quit; i++)
				Frame ();
		}

		public static void Frame ()
		{
			time += step;
			foreach (MonoBehaviour mb in behaviours.ToArray ())
				if (!mb.started && mb.awoken && Live (mb)) {
					mb.started = true;
					Call (mb, "Start", null);
				}
			foreach (MonoBehaviour mb in behaviours.ToArray ())
				if (mb.started && Live (mb))
					Call (mb, "Update", null);
			foreach (Timer t in invokes.ToArray ())
				if (t.due <= time + step / 2) {
					invokes.Remove (t);
					if (!t.owner.destroyed)
						Call (t.owner, t.method, null);
				}
			foreach (Coroutine co in coroutines.ToArray ())
				if (co.owner.destroyed || !co.routine.MoveNext ())
					coroutines.Remove (co);
			foreach (MonoBehaviour mb in behaviours.ToArray ())
				if (mb.started && Live (mb)) {
					GUI.changed = false;
					Call (mb, "OnGUI", null);
				}
			foreach (Object o in destroyQueue.ToArray ())
				DestroyNow (o);
			destroyQueue.Clear ();
			mouseDown = mouseUp = false;
			keys.Clear ();
			typed = pressed = null;
			if (pendingLevel != null) {
				string level = pendingLevel;
				pendingLevel = null;
				LoadScene (level);
			}
		}

		static bool Live (MonoBehaviour mb)
		{
			return !mb.destroyed && mb.enabled && mb.gameObject.activeInHierarchy;
		}

		internal static void Awake (MonoBehaviour mb)
		{
			if (mb == null || mb.awoken)
				return;
			mb.awoken = true;
			Call (mb, "Awake", null);
		}

		internal static void AwakeAll (GameObject go)
		{
			foreach (MonoBehaviour mb in go.GetComponentsInChildren<MonoBehaviour> ())
				Awake (mb);
		}

		static Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo> ();

		internal static MethodInfo Find (Type type, string name)
		{
			var key = (type, name);
			MethodInfo found;
			if (methods.TryGetValue (key, out found))
				return found;
			for (Type t = type; t != null && found == null; t = t.BaseType)
				found = t.GetMethods (BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.FirstOrDefault (m => m.Name == name && m.GetParameters ().Length <= 1);
			methods [key] = found;
			return found;
		}

		internal static void Call (object target, string name, object value)
		{
			MethodInfo m = Find (target.GetType (), name);
			if (m != null)
				Invoke (target, m, m.GetParameters ().Length == 0 ? null : new object[] { value });
		}

		// Calls a method found by reflection; what it throws reaches the caller as itself.
		internal static void Invoke (object target, MethodInfo m, object[] args)
		{
			try {
				m.Invoke (target, args);
			} catch (TargetInvocationException e) {
				System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture (e.InnerException).Throw ();
			}
		}

		internal static void DestroyNow (Object obj)
		{
			if (obj == null)
				return;
			GameObject go = obj as GameObject;
			if (go == null) {
				Component c = obj as Component;
				if (c != null) {
					c.gameObject.components.Remove (c);
					behaviours.Remove (c as MonoBehaviour);
				}
				obj.destroyed = true;
				return;
			}
			foreach (Transform child in go.transform.children.ToArray ())
				DestroyNow (child.gameObject);
			foreach (Component c in go.components.ToArray ()) {
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb != null && mb.awoken)
					Call (mb, "OnDestroy", null);
			}
			if (go.transform.parent != null)
				go.transform.parent.children.Remove (go.transform);
			MarkDestroyed (go);
		}

		static void MarkDestroyed (GameObject go)
		{
			go.destroyed = true;
			foreach (Component c in go.components) {
				c.destroyed = true;
				behaviours.Remove (c as MonoBehaviour);
			}
			objects.Remove (go);
		}

		internal static GameObject Clone (GameObject source)
		{
			Dictionary<Object, Object> map = new Dictionary<Object, Object> ();
			GameObject copy = CloneTree (source, null, map);
			foreach (Object o in map.Values)
				if (o is Component)
					Remap ((Component)o, map);
			if (!loading && copy.activeInHierarchy)
				AwakeAll (copy);
			return copy;
		}

		static GameObject CloneTree (GameObject source, Transform parent, Dictionary<Object, Object> map)
		{
			GameObject copy = new GameObject (parent == null ? source.name + "(Clone)" : source.name);
			copy.tag = source.tag;
			copy.SetActive (source.activeSelf);
			map [source] = copy;
			Transform t = copy.transform, st = source.transform;
			map [st] = t;
			t.parent = parent;
			t.localPosition = st.localPosition;
			t.localScale = st.localScale;
			t.localEulerAngles = st.localEulerAngles;
			t.rotation = st.rotation;
			foreach (Component c in source.components.Skip (1)) {
				Component cc = c.ShallowCopy ();
				copy.Attach (cc);
				MonoBehaviour mb = cc as MonoBehaviour;
				if (mb != null) {
					mb.awoken = mb.started = false;
					behaviours.Add (mb);
				}
				Renderer r = cc as Renderer;
				if (r != null && r.sharedMaterial != null)
					r.sharedMaterial = r.sharedMaterial.Copy ();
				map [c] = cc;
			}
			foreach (Transform child in st.children)
				CloneTree (child.gameObject, t, map);
			return copy;
		}

		static void Remap (Component c, Dictionary<Object, Object> map)
		{
			for (Type type = c.GetType (); type != typeof(Component); type = type.BaseType)
				foreach (FieldInfo f in type.GetFields (BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					object v = f.GetValue (c);
					Object o = v as Object;
					Object mapped;
					if (o != null && map.TryGetValue (o, out mapped))
						f.SetValue (c, mapped);
					Array arr = v as Array;
					if (arr != null && typeof(Object).IsAssignableFrom (arr.GetType ().GetElementType ())) {
						Array copy = (Array)arr.Clone ();
						for (int i = 0; i < copy.Length; i++) {
							Object e = copy.GetValue (i) as Object;
							if (e != null && map.TryGetValue (e, out mapped))
								copy.SetValue (mapped, i);
						}
						f.SetValue (c, copy);
					}
				}
		}

		public static GameObject Named (string name)
		{
			return objects.FirstOrDefault (go => go.name == name);
		}

		public static void PointerDown (Vector3 position)
		{
			mousePosition = position;
			mouseHeld = mouseDown = true;
		}

		public static void PointerMove (Vector3 position)
		{
			mousePosition = position;
		}

		public static void PointerUp ()
		{
			mouseHeld = false;
			mouseUp = true;
		}

		public static void Key (KeyCode key)
		{
			keys.Add (key);
		}

		public static void Type (string text)
		{
			typed = text;
		}

		public static void Press (string label)
		{
			pressed = label;
		}

		public static void Collide (GameObject obj, GameObject other, string phase)
		{
			obj.SendMessage ("OnCollision" + char.ToUpper (phase [0]) + phase.Substring (1), new Collision (other));
		}
	}

	public static class Debug
	{
		public static void Log (object message)
		{
			string line = message == null ? "Null" : message.ToString ();
			Engine.log.Add (line);
			Console.WriteLine (line);
		}

		public static void LogError (object message)
		{
			Log ("Error: " + message);
		}
	}

	public static class Application
	{
		public static string loadedLevelName = string.Empty;
		public static bool isEditor { get { return false; } }
		public static string persistentDataPath { get { return Engine.dataPath; } }

		public static void LoadLevel (string name)
		{
			Debug.Log ("LoadLevel: " + name);
			Engine.pendingLevel = name;
		}

		public static void OpenURL (string url)
		{
			Debug.Log ("OpenURL: " + url);
		}

		public static void Quit ()
		{
			Debug.Log ("Application.Quit");
			Engine.quit = true;
		}
	}

	public static class Time
	{
		public static float deltaTime { get { return Engine.step; } }
		public static float time { get { return Engine.time; } }
		public static float realtimeSinceStartup { get { return Engine.time; } }
	}

	public static class Screen
	{
		public static int width = 1280;
		public static int height = 720;
	}

	public enum KeyCode { Escape }
	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public Vector2 position;
		public TouchPhase phase;
	}

	public static class Input
	{
		public static Vector3 mousePosition { get { return Engine.mousePosition; } }
		public static Touch[] touches { get { return new Touch[0]; } }

		public static bool GetMouseButtonDown (int button)
		{
			return button == 0 && Engine.mouseDown;
		}

		public static bool GetMouseButton (int button)
		{
			return button == 0 && Engine.mouseHeld;
		}

		public static bool GetMouseButtonUp (int button)
		{
			return button == 0 && Engine.mouseUp;
		}

		public static bool GetKeyDown (KeyCode key)
		{
			return Engine.keys.Contains (key);
		}
	}

	public static class PlayerPrefs
	{
		static Dictionary<string, object> values = new Dictionary<string, object> ();

		static string File { get { return System.IO.Path.Combine (Engine.dataPath, "playerprefs.txt"); } }

		internal static void Load ()
		{
			values.Clear ();
			if (!System.IO.File.Exists (File))
				return;
			foreach (string line in System.IO.File.ReadAllLines (File)) {
				string[] p = line.Split ('\t');
				string v = Uri.UnescapeDataString (p [2]);
				values [Uri.UnescapeDataString (p [1])] = p [0] == "i" ? (object)int.Parse (v) : p [0] == "f" ? (object)float.Parse (v, System.Globalization.CultureInfo.InvariantCulture) : v;
			}
		}

		static void Save ()
		{
			System.IO.File.WriteAllLines (File, values.Select (kv => (kv.Value is int ? "i" : kv.Value is float ? "f" : "s") + "\t"
				+ Uri.EscapeDataString (kv.Key) + "\t" + Uri.EscapeDataString (Convert.ToString (kv.Value, System.Globalization.CultureInfo.InvariantCulture))));
		}

		static T Get<T> (string key, T defaultValue)
		{
			object v;
			return values.TryGetValue (key, out v) && v is T ? (T)v : defaultValue;
		}

		static void Set (string key, object value)
		{
			values [key] = value;
			Save ();
		}

		public static int GetInt (string key, int defaultValue = 0) { return Get (key, defaultValue); }
		public static float GetFloat (string key, float defaultValue = 0f) { return Get (key, defaultValue); }
		public static string GetString (string key, string defaultValue = "") { return Get (key, defaultValue); }
		public static void SetInt (string key, int value) { Set (key, value); }
		public static void SetFloat (string key, float value) { Set (key, value); }
		public static void SetString (string key, string value) { Set (key, value); }
		public static bool HasKey (string key) { return values.ContainsKey (key); }

		public static void DeleteAll ()
		{
			values.Clear ();
			Save ();
		}
	}
}
