// Stand-in for the Unity engine (UnityEngine): immediate-mode GUI. It draws nothing; text fields and
// buttons answer what the host typed or pressed this frame.
namespace UnityEngine
{
	public class GUIStyle
	{
		public int fontSize;
	}

	public class GUISkin : Object
	{
		public GUIStyle textField = new GUIStyle (), label = new GUIStyle (), button = new GUIStyle (), box = new GUIStyle ();
	}

	public class GUILayoutOption
	{
	}

	public static class GUI
	{
		public static GUISkin skin = new GUISkin ();
		public static bool changed;

		public static void Box (Rect position, string text)
		{
		}
	}

	public static class GUILayout
	{
		public static GUILayoutOption Width (float width) { return new GUILayoutOption (); }
		public static GUILayoutOption Height (float height) { return new GUILayoutOption (); }
		public static void BeginArea (Rect area) { }
		public static void EndArea () { }
		public static void BeginHorizontal () { }
		public static void EndHorizontal () { }
		public static void Space (float pixels) { }
		public static void Label (string text, params GUILayoutOption[] options) { }

		public static string TextField (string text, params GUILayoutOption[] options)
		{
			if (Engine.typed == null)
				return text;
			GUI.changed = true;
			return Engine.typed;
		}

		public static bool Button (string text, params GUILayoutOption[] options)
		{
			// Any button whose label equals Engine.pressed reports a press in this stub, so two
			// buttons with the same label both return true; in Unity only the button actually
			// clicked does.
			return Engine.pressed == text;
		}
	}
}
