// Stand-in for LeanTween's LTDescr: one tween (move to a point, move along a path, or scale) with
// the settings the game chains on it. LeanTween's runner calls Tick each frame.
using System;
using UnityEngine;

public class LTDescr
{
	internal readonly GameObject target;
	private readonly bool m_scale;
	private readonly Vector3 m_to;
	private readonly LTBezierPath m_path;
	private readonly float m_time;
	private Vector3 m_from;
	private bool m_started;
	private float m_delay;
	private float m_passed;
	private LeanTweenType m_ease = LeanTweenType.linear;
	private bool m_orientToPath2d;
	// Legs still to run: 0 or 1 means this is the last; below 0 runs for ever.
	private int m_loops;
	private bool m_pingPong;
	private bool m_forward = true;
	private Action m_onComplete;
	private Action<object> m_onCompleteObject;
	private object m_onCompleteParam;

	internal LTDescr(GameObject target, bool scale, Vector3 to, LTBezierPath path, float time)
	{
		this.target = target;
		m_scale = scale;
		m_to = to;
		m_path = path;
		m_time = time;
	}

	public LTDescr setEase(LeanTweenType ease)
	{
		m_ease = ease;
		return this;
	}

	/// <summary>On a path, turns the object about z to face along the path.</summary>
	public LTDescr setOrientToPath2d(bool orient)
	{
		m_orientToPath2d = orient;
		return this;
	}

	/// <summary>The number of legs; with ping-pong each way counts as one.</summary>
	public LTDescr setRepeat(int repeat)
	{
		m_loops = repeat;
		return this;
	}

	/// <summary>Runs every other leg backwards; without setRepeat it runs for ever.</summary>
	public LTDescr setLoopPingPong()
	{
		m_pingPong = true;
		if (m_loops == 0)
			m_loops = -1;
		return this;
	}

	public LTDescr setDelay(float delay)
	{
		m_delay = delay;
		return this;
	}

	public LTDescr setOnComplete(Action onComplete)
	{
		m_onComplete = onComplete;
		return this;
	}

	public LTDescr setOnComplete(Action<object> onComplete)
	{
		m_onCompleteObject = onComplete;
		return this;
	}

	public LTDescr setOnCompleteParam(object param)
	{
		m_onCompleteParam = param;
		return this;
	}

	/// <summary>Advances the tween; true once the last leg has ended.</summary>
	internal bool Tick(float dt)
	{
		if (m_delay > 0f)
		{
			m_delay -= dt;
			if (m_delay > 0f)
				return false;
			dt = -m_delay;
			m_delay = 0f;
		}
		Transform t = target.transform;
		if (!m_started)
		{
			// The start value is taken when the tween starts, after its delay.
			m_started = true;
			m_from = m_scale ? t.localScale : t.position;
		}
		m_passed += dt;
		float ratio = m_time > 0f ? Math.Min(m_passed / m_time, 1f) : 1f;
		Apply(t, Ease(m_forward ? ratio : 1f - ratio));
		if (ratio < 1f)
			return false;
		if (m_loops == 0 || m_loops == 1)
			return true;
		if (m_loops > 1)
			m_loops--;
		m_passed = 0f;
		if (m_pingPong)
			m_forward = !m_forward;
		return false;
	}

	internal void Complete()
	{
		if (m_onComplete != null)
			m_onComplete();
		if (m_onCompleteObject != null)
			m_onCompleteObject(m_onCompleteParam);
	}

	private float Ease(float r)
	{
		return m_ease == LeanTweenType.easeInQuad ? r * r : r;
	}

	private void Apply(Transform t, float r)
	{
		if (m_scale)
		{
			t.localScale = m_from + (m_to - m_from) * r;
			return;
		}
		if (m_path == null)
		{
			t.position = m_from + (m_to - m_from) * r;
			return;
		}
		if (m_path.isEmpty)
			return;
		t.position = m_path.point(r);
		if (m_orientToPath2d)
		{
			float a = Math.Min(r, 0.999f);
			Vector3 dir = m_path.point(a + 0.001f) - m_path.point(a);
			if (dir.x != 0f || dir.y != 0f)
				t.rotation = Quaternion.Euler(0f, 0f, (float)(Math.Atan2(dir.y, dir.x) * 180.0 / Math.PI));
		}
	}
}
