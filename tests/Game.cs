// Test helper: starts the program as the host does, on a fresh data folder, and reaches its scenes.
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior (DisableTestParallelization = true)]

static class Game
{
	// A fresh data folder, or the given one (a restart), with the engine and the consoles set up.
	public static string Boot (string folder = null)
	{
		folder = folder ?? Path.Combine (Path.GetTempPath (), "racing-test-" + Path.GetRandomFileName ());
		Scenes.Boot (folder);
		return folder;
	}

	// From the first splash on, as the program starts; a returning player lands in the garage.
	public static void ToGarage (bool returning = true)
	{
		if (returning)
			PlayerPrefs.SetInt ("ShowTut", 1);
		Engine.LoadScene ("SylanorSplash");
		Engine.Run (5);
	}

	public static void Click (string name)
	{
		Host.Command (new[] { "click", name });
	}

	public static GameObject Find (string name)
	{
		return Engine.Named (name);
	}

	public static string Text (string name)
	{
		return Find (name).GetComponent<SpriteText> ().Text;
	}

	public static bool Logged (string line)
	{
		return Engine.log.Contains (line);
	}

	public static int Count (string line)
	{
		return Engine.log.Count (l => l == line);
	}
}
