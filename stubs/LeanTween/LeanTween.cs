// Stand-in for the LeanTween tween library: the static entry points the game calls (move to a
// point or along a path, scale, isTweening). As in the real library, the class is also the hidden
// runner: a "~LeanTween" object kept across scenes whose Update ticks every tween each frame.
using System.Collections.Generic;
using UnityEngine;

public class LeanTween : MonoBehaviour
{
	private static readonly List<LTDescr> s_tweens = new List<LTDescr>();
	private static LeanTween s_runner;

	static LeanTween()
	{
		StandInPlayer.Resetting += () => s_tweens.Clear();
	}

	/// <summary>Moves the object's world position to a point.</summary>
	public static LTDescr move(GameObject gameObject, Vector3 to, float time)
	{
		return Add(new LTDescr(gameObject, false, to, null, time));
	}

	/// <summary>Moves the object's world position along cubic Bezier segments, four points each.</summary>
	public static LTDescr move(GameObject gameObject, Vector3[] path, float time)
	{
		return Add(new LTDescr(gameObject, false, Vector3.zero, new LTBezierPath(path), time));
	}

	/// <summary>Tweens the object's local scale.</summary>
	public static LTDescr scale(GameObject gameObject, Vector3 to, float time)
	{
		return Add(new LTDescr(gameObject, true, to, null, time));
	}

	/// <summary>True while any tween, delayed ones included, targets the object.</summary>
	public static bool isTweening(GameObject gameObject)
	{
		foreach (LTDescr tween in s_tweens)
		{
			if (!ReferenceEquals(tween.target, null) && ReferenceEquals(tween.target, gameObject))
				return true;
		}
		return false;
	}

	private static LTDescr Add(LTDescr tween)
	{
		if (s_runner == null)
		{
			GameObject go = new GameObject("~LeanTween");
			DontDestroyOnLoad(go);
			s_runner = go.AddComponent<LeanTween>();
		}
		s_tweens.Add(tween);
		return tween;
	}

	void Update()
	{
		if (this != s_runner)
			return;
		float dt = Time.deltaTime;
		foreach (LTDescr tween in s_tweens.ToArray())
		{
			if (!s_tweens.Contains(tween))
				continue;
			// A tween whose object was destroyed is dropped without its callback.
			if (tween.target == null)
			{
				s_tweens.Remove(tween);
				continue;
			}
			if (tween.Tick(dt))
			{
				// Removed before the callback, which may start new tweens on the same object.
				s_tweens.Remove(tween);
				tween.Complete();
			}
		}
	}
}
