// Stand-in helper shared by the outside-service stand-ins (Facebook, OpenIAB, Parse): a hidden
// "~StandInNextFrame" object, kept across scenes, whose Update runs their queued answers on the
// frame after the call, as a real service answers later. StandInPlayer.Resetting drops the queue.
using System;
using System.Collections.Generic;
using UnityEngine;

internal class StandInNextFrame : MonoBehaviour
{
	private static readonly List<KeyValuePair<int, Action>> s_work = new List<KeyValuePair<int, Action>>();
	private static StandInNextFrame s_runner;

	static StandInNextFrame()
	{
		StandInPlayer.Resetting += () => s_work.Clear();
	}

	internal static void Run(Action work)
	{
		if (s_runner == null)
		{
			GameObject go = new GameObject("~StandInNextFrame");
			DontDestroyOnLoad(go);
			s_runner = go.AddComponent<StandInNextFrame>();
		}
		s_work.Add(new KeyValuePair<int, Action>(Time.frameCount, work));
	}

	void Update()
	{
		if (this != s_runner)
			return;
		// Work queued during this frame, including by the work run here, waits for the next one.
		int frame = Time.frameCount;
		for (int i = 0; i < s_work.Count; )
		{
			if (s_work[i].Key < frame)
			{
				Action work = s_work[i].Value;
				s_work.RemoveAt(i);
				work();
			}
			else
			{
				i++;
			}
		}
	}
}
