// Stand-in for the Unity engine's Transform and RectTransform: a hierarchy with child order,
// paths, and local/world position, rotation and scale. A root RectTransform (a canvas) is laid
// out in screen pixels around the screen's centre and maps onto the world through Camera.main.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		[System.NonSerialized] internal Transform m_parent;
		[System.NonSerialized] internal readonly List<Transform> m_children = new List<Transform>();
		internal Vector3 m_localPosition;
		internal Quaternion m_localRotation = Quaternion.identity;
		internal Vector3 m_localScale = Vector3.one;

		internal void CopyLocal(Transform src)
		{
			m_localPosition = src.m_localPosition; m_localRotation = src.m_localRotation; m_localScale = src.m_localScale;
			if (this is RectTransform && src is RectTransform) ((RectTransform)this).sizeDelta = ((RectTransform)src).sizeDelta;
		}

		/// <summary>The parent's world placement: position, rotation, scale.</summary>
		internal virtual void WorldFrame(out Vector3 pos, out Quaternion rot, out Vector3 scale)
		{
			if (m_parent == null) { pos = m_localPosition; rot = m_localRotation; scale = m_localScale; return; }
			Vector3 pp, ps; Quaternion pr;
			m_parent.WorldFrame(out pp, out pr, out ps);
			pos = pp + pr * Vector3.Scale(ps, m_localPosition);
			rot = pr * m_localRotation;
			scale = Vector3.Scale(ps, m_localScale);
		}

		public Vector3 localPosition { get { return m_localPosition; } set { m_localPosition = value; } }
		public Vector3 localScale { get { return m_localScale; } set { m_localScale = value; } }
		public Vector3 position
		{
			get { Vector3 p, s; Quaternion r; WorldFrame(out p, out r, out s); return p; }
			set
			{
				Vector3 local = value;
				if (m_parent != null || this is RectTransform)
				{
					Vector3 pp, ps; Quaternion pr;
					ParentFrame(out pp, out pr, out ps);
					Vector3 d = pr.inverse * (value - pp);
					local = new Vector3(Div(d.x, ps.x), Div(d.y, ps.y), Div(d.z, ps.z));
				}
				m_localPosition = local;
			}
		}
		public Quaternion rotation
		{
			get { Vector3 p, s; Quaternion r; WorldFrame(out p, out r, out s); return r; }
			set { m_localRotation = m_parent == null ? value : m_parent.rotation.inverse * value; }
		}
		public Vector3 lossyScale { get { Vector3 p, s; Quaternion r; WorldFrame(out p, out r, out s); return s; } }
		static float Div(float a, float b) { return b == 0 ? 0 : a / b; }

		/// <summary>What localPosition is measured in: the parent's frame, or the screen for a root canvas.</summary>
		internal virtual void ParentFrame(out Vector3 pos, out Quaternion rot, out Vector3 scale)
		{
			if (m_parent == null) { pos = Vector3.zero; rot = Quaternion.identity; scale = Vector3.one; return; }
			m_parent.WorldFrame(out pos, out rot, out scale);
		}

		public Transform parent { get { return m_parent; } set { SetParent(value, true); } }
		public Transform root { get { Transform t = this; while (t.m_parent != null) t = t.m_parent; return t; } }
		public int childCount { get { return m_children.Count; } }
		public Transform GetChild(int index) { return m_children[index]; }
		public IEnumerator GetEnumerator() { return new List<Transform>(m_children).GetEnumerator(); }

		public void SetParent(Transform newParent, bool worldPositionStays)
		{
			Vector3 pos = position; Quaternion rot = rotation;
			World.ChangeActivation(gameObject, () => SetParentRaw(newParent));
			if (worldPositionStays) { position = pos; rotation = rot; }
		}
		internal void SetParentRaw(Transform newParent)
		{
			if (m_parent != null) m_parent.m_children.Remove(this);
			m_parent = newParent;
			if (newParent != null) newParent.m_children.Add(this);
		}
		public void SetAsLastSibling()
		{
			if (m_parent == null) return;
			m_parent.m_children.Remove(this);
			m_parent.m_children.Add(this);
		}

		/// <summary>A child by name, or a path of names ("a/b"); null when there is none.</summary>
		public Transform Find(string path)
		{
			Transform t = this;
			foreach (string part in path.Split('/'))
			{
				Transform next = null;
				foreach (Transform c in t.m_children) if (c.gameObject.name == part) { next = c; break; }
				if (next == null) return null;
				t = next;
			}
			return t;
		}

		public void Rotate(float x, float y, float z) { m_localRotation = m_localRotation * Quaternion.Euler(x, y, z); }
	}

	/// <summary>A UI transform: anchoredPosition is the centre relative to the parent's centre, in
	/// pixels; sizeDelta is the width and height in pixels.</summary>
	public sealed class RectTransform : Transform
	{
		public Vector2 sizeDelta;
		public Vector2 anchoredPosition
		{
			set { m_localPosition = new Vector3(value.x, value.y, m_localPosition.z); }
		}

		internal override void ParentFrame(out Vector3 pos, out Quaternion rot, out Vector3 scale)
		{
			if (m_parent != null) { base.ParentFrame(out pos, out rot, out scale); return; }
			float unit = Camera.UnitsPerPixel();
			pos = Camera.MainScreenToWorld(new Vector3(Screen.width / 2f, Screen.height / 2f, 0));
			rot = Quaternion.identity;
			scale = new Vector3(unit, unit, 1);
		}
		internal override void WorldFrame(out Vector3 pos, out Quaternion rot, out Vector3 scale)
		{
			if (m_parent != null) { base.WorldFrame(out pos, out rot, out scale); return; }
			Vector3 pp, ps; Quaternion pr;
			ParentFrame(out pp, out pr, out ps);
			pos = pp + Vector3.Scale(ps, m_localPosition);
			rot = m_localRotation;
			scale = Vector3.Scale(ps, m_localScale);
		}

		/// <summary>The rectangle on screen, in pixels, for raycasts.</summary>
		internal Rect ScreenRect()
		{
			Vector3 centre = Camera.MainWorldToScreen(position);
			float unit = Camera.UnitsPerPixel();
			Vector3 s = lossyScale;
			float w = sizeDelta.x * Mathf.Abs(s.x) / unit, h = sizeDelta.y * Mathf.Abs(s.y) / unit;
			return new Rect(centre.x - w / 2, centre.y - h / 2, w, h);
		}
	}
}
