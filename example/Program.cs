// The host: plays the part of the engine's player. It starts the stand-in player, loads
// LoginScene and turns typed commands (one a line) into frames and input.
using System;
using System.Globalization;
using System.IO;
using UnityEngine;

static class Program
{
	static int Main(string[] args)
	{
		StandInPlayer.ScenesPath = Path.Combine(AppContext.BaseDirectory, "Scenes");
		StandInPlayer.ResourcesPath = Path.Combine(AppContext.BaseDirectory, "Resources");
		// A save folder is read from the command line only when the first argument is --data and a
		// second one follows; otherwise saves go beside the program.
		StandInPlayer.PersistentDataPath = args.Length > 1 && args[0] == "--data" ? args[1] : Path.Combine(AppContext.BaseDirectory, "save");
		StandInPlayer.LoadScene("LoginScene");
		// The scene gets one frame before any command, and any exceptions it raised are printed by
		// Report(0).
		StandInPlayer.Frame();
		// These hold how many exceptions and opened URLs are already printed, so each pass prints
		// only new ones.
		int reported = Report(0), urls = 0;
		Console.WriteLine("ready: click <path> | drag <x1> <y1> <x2> <y2> | tap <x> <y> | wait <seconds> | show | quit");
		string line;
		while (!StandInPlayer.QuitRequested && (line = Console.ReadLine()) != null)
		{
			string[] w = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
			if (w.Length == 0) continue;
			try
			{
				switch (w[0])
				{
					// A click is followed by a tenth of a second of stepping, so its effects run
					// before the next command.
					case "click": StandInPlayer.Click(w[1]); StandInPlayer.Step(0.1f); break;
					case "drag": StandInPlayer.Drag(new Vector2(F(w[1]), F(w[2])), new Vector2(F(w[3]), F(w[4]))); break;
					case "tap": StandInPlayer.Tap(new Vector2(F(w[1]), F(w[2]))); break;
					case "wait": StandInPlayer.Step(F(w[1])); break;
					case "show": Console.Write(StandInPlayer.Show()); break;
					case "quit": return 0;
					default: Console.WriteLine("unknown command: " + w[0]); break;
				}
			}
			catch (Exception e) when (e is InvalidOperationException || e is IndexOutOfRangeException || e is FormatException)
			{
				// A missing argument, such as "tap 5", or a bad number prints an error and the
				// loop goes on.
				Console.WriteLine("error: " + e.Message);
			}
			reported = Report(reported);
			for (; urls < StandInPlayer.OpenedUrls.Count; urls++) Console.WriteLine("opened " + StandInPlayer.OpenedUrls[urls]);
		}
		if (StandInPlayer.QuitRequested) Console.WriteLine("the game quit");
		return 0;
	}

	/// <summary>
	/// The invariant culture makes "0.5" parse on any system locale.
	/// </summary>
	static float F(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

	/// <summary>Prints the exceptions the game's scripts raised since the last report.</summary>
	static int Report(int from)
	{
		for (int i = from; i < StandInPlayer.Exceptions.Count; i++) Console.WriteLine("exception: " + StandInPlayer.Exceptions[i].Message);
		return StandInPlayer.Exceptions.Count;
	}
}
