using System;
using System.IO;
using UnityEngine;

/// <summary>
/// Starts the player as the host does: a fresh engine with an empty save folder (under the test
/// output), then LoginScene with the managers object.
/// </summary>
static class Play
{
	public static void Start()
	{
		StandInPlayer.Reset();
		StandInPlayer.PersistentDataPath = Path.Combine(AppContext.BaseDirectory, "saves", Guid.NewGuid().ToString("N"));
		Boot();
	}

	/// <summary>A restart keeps the save folder, so only what was saved comes back.</summary>
	public static void Restart()
	{
		string path = StandInPlayer.PersistentDataPath;
		StandInPlayer.Reset();
		StandInPlayer.PersistentDataPath = path;
		Boot();
	}

	static void Boot()
	{
		// The effect pool lives in EffectCache's statics for the whole run; a reset player has
		// destroyed its objects, so it is built again.
		EffectCache.m_bInitedFlag = false;
		EffectCache.m_dictCacheEffects.Clear();
		StandInPlayer.LoadScene("LoginScene");
		StandInPlayer.Frame();
	}

	/// <summary>The text at an object path.</summary>
	public static string Text(string path)
	{
		return StandInPlayer.Find(path).GetComponent<UnityEngine.UI.Text>().text;
	}

	/// <summary>Clicks a button and runs 0.1 s, as the host does.</summary>
	public static void Click(string path)
	{
		StandInPlayer.Click(path);
		StandInPlayer.Step(0.1f);
	}
}
