// Stand-in for the Unity engine's GameObject and Component classes: components, tags, active
// flags and the messages the player loop sends to scripts.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> m_components = new List<Component>();
		internal Transform m_transform;
		internal bool m_activeSelf = true;
		internal bool m_isAsset;
		internal bool m_dontDestroy;
		string m_tag = "Untagged";

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, false, false) { }
		public GameObject(string name, params Type[] components) : this(name, false, Array.IndexOf(components, typeof(RectTransform)) >= 0) { }
		internal GameObject(string name, bool asset, bool rect)
		{
			this.name = name;
			m_isAsset = asset;
			Attach(rect ? new RectTransform() : new Transform());
			if (!asset) World.Objects.Add(this);
		}

		internal void Attach(Component c)
		{
			c.m_gameObject = this;
			if (c is Transform) { m_transform = (Transform)c; m_components.Insert(0, c); }
			else m_components.Add(c);
		}

		public Transform transform { get { return m_transform; } }
		public string tag { get { return m_tag; } set { m_tag = value ?? "Untagged"; } }
		/// <summary>
		/// Any int is kept here, whereas Unity accepts only layers 0 to 31 and reports an error
		/// otherwise.
		/// </summary>
		public int layer { get; set; }
		public bool activeSelf { get { return m_activeSelf; } }
		public bool activeInHierarchy
		{
			get { return !m_destroyed && m_activeSelf && (m_transform.m_parent == null || m_transform.m_parent.gameObject.activeInHierarchy); }
		}
		/// <summary>
		/// This only compares the strings, whereas Unity reports an error for a tag not defined in
		/// the project.
		/// </summary>
		public bool CompareTag(string t) { return m_tag == t; }

		public void SetActive(bool value)
		{
			if (m_activeSelf == value) return;
			World.ChangeActivation(this, () => m_activeSelf = value);
		}

		public Component AddComponent(Type type)
		{
			Component c = (Component)Activator.CreateInstance(type, true);
			Attach(c);
			if (!m_isAsset && activeInHierarchy) World.Awaken(c);
			return c;
		}
		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component GetComponent(Type type)
		{
			foreach (Component c in m_components) if (type.IsInstanceOfType(c) && !c.m_destroyed) return c;
			return null;
		}
		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		public Component GetComponent(string type)
		{
			foreach (Component c in m_components) if (c.GetType().Name == type && !c.m_destroyed) return c;
			return null;
		}
		public T[] GetComponents<T>()
		{
			List<T> list = new List<T>();
			foreach (Component c in m_components) if (c is T && !c.m_destroyed) list.Add((T)(object)c);
			return list.ToArray();
		}
		public T GetComponentInChildren<T>(bool includeInactive = false)
		{
			T[] all = GetComponentsInChildren<T>(includeInactive);
			return all.Length > 0 ? all[0] : default(T);
		}
		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			List<T> list = new List<T>();
			Collect(transform, includeInactive, list);
			return list.ToArray();
		}
		static void Collect<T>(Transform t, bool includeInactive, List<T> list)
		{
			if (!includeInactive && !t.gameObject.m_activeSelf) return;
			list.AddRange(t.gameObject.GetComponents<T>());
			foreach (Transform child in t.m_children) Collect(child, includeInactive, list);
		}

		public void SendMessage(string methodName, object value = null)
		{
			foreach (Component c in m_components.ToArray())
				if (c is MonoBehaviour) World.Send(c, methodName, value == null ? null : new object[] { value });
		}

		/// <summary>The first active object with that name, or the object at that path ("a/b").</summary>
		public static GameObject Find(string name)
		{
			if (name.Contains("/")) { Transform t = StandInPlayer.FindPath(name); return t != null ? t.gameObject : null; }
			foreach (GameObject go in World.Objects) if (go.name == name && go.activeInHierarchy) return go;
			return null;
		}
	}

	public class Component : Object
	{
		[NonSerialized] internal GameObject m_gameObject;
		[NonSerialized] internal bool m_awoken, m_started;

		public GameObject gameObject { get { return m_gameObject; } }
		public Transform transform { get { return m_gameObject.m_transform; } }
		/// <summary>
		/// The tag is read-only here; Unity's Component.tag can also be set.
		/// </summary>
		public string tag { get { return m_gameObject.tag; } }
		public override string name { get { return m_gameObject.name; } set { m_gameObject.name = value; } }
		public T GetComponent<T>() { return m_gameObject.GetComponent<T>(); }
		public T GetComponentInChildren<T>(bool includeInactive = false) { return m_gameObject.GetComponentInChildren<T>(includeInactive); }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return m_gameObject.GetComponentsInChildren<T>(includeInactive); }
		public override string ToString() { return (m_gameObject != null ? m_gameObject.name : "") + " (" + GetType().Name + ")"; }
	}

	public class Behaviour : Component
	{
		bool m_enabled = true;
		public bool enabled
		{
			get { return m_enabled; }
			set
			{
				if (m_enabled == value) return;
				m_enabled = value;
				if (m_gameObject == null || m_gameObject.m_isAsset || !m_gameObject.activeInHierarchy) return;
				if (value && !m_awoken) World.Awaken(this);
				else World.Send(this, value ? "OnEnable" : "OnDisable", null);
			}
		}
	}

	public class MonoBehaviour : Behaviour
	{
		/// <summary>
		/// Only the IEnumerator form of StartCoroutine exists here; Unity's MonoBehaviour also has
		/// StopCoroutine, Invoke and the string forms.
		/// </summary>
		public Coroutine StartCoroutine(IEnumerator routine) { return World.StartCoroutine(this, routine); }
	}

	public sealed class Coroutine
	{
		internal readonly MonoBehaviour m_owner;
		internal readonly Stack<IEnumerator> m_stack = new Stack<IEnumerator>();
		internal object m_wait;
		internal float m_waitUntil;
		internal bool m_done;
		internal Coroutine(MonoBehaviour owner, IEnumerator routine) { m_owner = owner; m_stack.Push(routine); }
	}

	public sealed class WaitForSeconds
	{
		internal readonly float m_seconds;
		public WaitForSeconds(float seconds) { m_seconds = seconds; }
	}
}
