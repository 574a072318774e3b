// Stand-in for LeanTween's LTBezierPath: a path of cubic Bezier segments, four points each
// (start, control near the end, control near the start, end, in LeanTween's order), walked at an
// even speed along its length.
using UnityEngine;

public class LTBezierPath
{
	private const int STEPS = 20;

	public Vector3[] pts;

	// The curve sampled as a polyline, with the distance along it at each sample.
	private Vector3[] m_samples;
	private float[] m_lengths;

	public LTBezierPath(Vector3[] pts)
	{
		this.pts = pts;
		int segments = pts.Length / 4;
		if (segments == 0)
		{
			m_samples = pts.Length > 0 ? new Vector3[] { pts[0] } : new Vector3[0];
			m_lengths = new float[m_samples.Length];
			return;
		}
		m_samples = new Vector3[segments * STEPS + 1];
		m_lengths = new float[m_samples.Length];
		m_samples[0] = pts[0];
		for (int s = 0; s < segments; s++)
		{
			for (int i = 1; i <= STEPS; i++)
			{
				int k = s * STEPS + i;
				m_samples[k] = Bezier(pts[s * 4], pts[s * 4 + 2], pts[s * 4 + 1], pts[s * 4 + 3], (float)i / STEPS);
				m_lengths[k] = m_lengths[k - 1] + Vector3.Distance(m_samples[k - 1], m_samples[k]);
			}
		}
	}

	internal bool isEmpty { get { return m_samples.Length == 0; } }

	/// <summary>The point at a fraction 0..1 of the path's length.</summary>
	internal Vector3 point(float ratio)
	{
		int last = m_samples.Length - 1;
		float total = m_lengths[last];
		if (ratio <= 0f || total <= 0f)
			return m_samples[0];
		if (ratio >= 1f)
			return m_samples[last];
		float target = ratio * total;
		int k = 1;
		while (k < last && m_lengths[k] < target)
			k++;
		float span = m_lengths[k] - m_lengths[k - 1];
		float f = span > 0f ? (target - m_lengths[k - 1]) / span : 1f;
		return m_samples[k - 1] + (m_samples[k] - m_samples[k - 1]) * f;
	}

	private static Vector3 Bezier(Vector3 p0, Vector3 c1, Vector3 c2, Vector3 p3, float t)
	{
		float u = 1f - t;
		return p0 * (u * u * u) + c1 * (3f * u * u * t) + c2 * (3f * u * t * t) + p3 * (t * t * t);
	}
}
