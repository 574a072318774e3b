// Stand-in for the Unity engine's player loop: the scene's objects, script messages, coroutines,
// delayed Destroy, and the frame's time.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	static class World
	{
		internal static readonly List<GameObject> Objects = new List<GameObject>();
		static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
		static readonly List<KeyValuePair<Object, float>> s_destroys = new List<KeyValuePair<Object, float>>();
		static readonly Dictionary<Type, Dictionary<string, MethodInfo>> s_methods = new Dictionary<Type, Dictionary<string, MethodInfo>>();

		internal static void Clear()
		{
			foreach (GameObject go in Objects.ToArray()) if (go.transform.m_parent == null) DestroyNow(go);
			Objects.Clear(); s_coroutines.Clear(); s_destroys.Clear();
		}

		static MethodInfo Method(Type type, string name)
		{
			Dictionary<string, MethodInfo> byName;
			if (!s_methods.TryGetValue(type, out byName)) s_methods[type] = byName = new Dictionary<string, MethodInfo>();
			MethodInfo m;
			if (byName.TryGetValue(name, out m)) return m;
			for (Type t = type; t != null && m == null && t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (MethodInfo candidate in t.GetMethods(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (candidate.Name == name && candidate.GetParameters().Length <= 1) { m = candidate; if (m.GetParameters().Length == 0) break; }
			return byName[name] = m;
		}

		/// <summary>Calls a script's method by name, as the engine's messages do; an exception is kept for
		/// the host to see.</summary>
		internal static object Send(Component c, string name, object[] args)
		{
			if (!(c is MonoBehaviour)) return null;
			MethodInfo m = Method(c.GetType(), name);
			if (m == null) return null;
			ParameterInfo[] ps = m.GetParameters();
			object[] callArgs = ps.Length == 0 ? null : new object[] { args != null && args.Length > 0 ? args[0] : (ps[0].ParameterType.IsValueType ? Activator.CreateInstance(ps[0].ParameterType) : null) };
			try { return m.Invoke(c, callArgs); }
			catch (TargetInvocationException e) { StandInPlayer.ReportException(e.InnerException); return null; }
		}

		internal static void Awaken(Component c)
		{
			if (c.m_destroyed) return;
			if (!c.m_awoken) { c.m_awoken = true; Send(c, "Awake", null); }
			if (c is Behaviour && ((Behaviour)c).enabled && !c.m_destroyed && c.gameObject.activeInHierarchy) Send(c, "OnEnable", null);
		}

		/// <summary>Makes a newly built hierarchy part of the scene and wakes its active objects.</summary>
		internal static void Adopt(params GameObject[] roots)
		{
			List<GameObject> tree = new List<GameObject>();
			foreach (GameObject root in roots) Walk(root.transform, tree, false);
			foreach (GameObject go in tree) { go.m_isAsset = false; Objects.Add(go); }
			Activate(tree);
		}
		internal static void Activate(List<GameObject> tree)
		{
			foreach (GameObject go in tree)
				if (go.activeInHierarchy) foreach (Component c in go.m_components.ToArray()) if (go.activeInHierarchy) Awaken(c);
		}
		static void Walk(Transform t, List<GameObject> list, bool activeOnly)
		{
			if (activeOnly && !t.gameObject.activeInHierarchy) return;
			list.Add(t.gameObject);
			foreach (Transform c in t.m_children.ToArray()) Walk(c, list, activeOnly);
		}

		/// <summary>Runs a change to active flags or parents, then sends OnEnable/OnDisable (and a first
		/// Awake) to the objects whose activeInHierarchy changed.</summary>
		internal static void ChangeActivation(GameObject go, Action change)
		{
			if (go.m_isAsset || go.m_destroyed) { change(); return; }
			List<GameObject> before = new List<GameObject>();
			Walk(go.transform, before, true);
			change();
			List<GameObject> after = new List<GameObject>();
			Walk(go.transform, after, true);
			foreach (GameObject o in before)
			{
				if (after.Contains(o)) continue;
				foreach (Component c in o.m_components.ToArray())
					if (c is Behaviour && ((Behaviour)c).enabled && c.m_awoken) Send(c, "OnDisable", null);
				StopCoroutines(o);
			}
			List<GameObject> woken = new List<GameObject>();
			foreach (GameObject o in after) if (!before.Contains(o)) woken.Add(o);
			Activate(woken);
		}

		internal static void ScheduleDestroy(Object obj, float t)
		{
			GameObject go = obj is GameObject ? (GameObject)obj : (obj is Component ? ((Component)obj).gameObject : null);
			// An asset, or an object that is neither a GameObject nor a component, is silently
			// ignored here, whereas Unity logs an error when asked to destroy an asset and does
			// destroy other objects.
			if (go == null || go.m_isAsset) return;
			s_destroys.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj.m_destroyed) return;
			if (obj is Component && !(obj is Transform))
			{
				Component c = (Component)obj;
				if (c is Behaviour && ((Behaviour)c).enabled && c.gameObject.activeInHierarchy && c.m_awoken) Send(c, "OnDisable", null);
				if (c.m_awoken) Send(c, "OnDestroy", null);
				c.m_destroyed = true;
				c.gameObject.m_components.Remove(c);
				return;
			}
			GameObject go = obj is Transform ? ((Transform)obj).gameObject : (GameObject)obj;
			List<GameObject> tree = new List<GameObject>();
			Walk(go.transform, tree, false);
			foreach (GameObject o in tree)
				if (o.activeInHierarchy)
					foreach (Component c in o.m_components.ToArray())
						if (c is Behaviour && ((Behaviour)c).enabled && c.m_awoken) Send(c, "OnDisable", null);
			foreach (GameObject o in tree)
				foreach (Component c in o.m_components.ToArray())
					if (c.m_awoken && !c.m_destroyed) Send(c, "OnDestroy", null);
			go.transform.SetParentRaw(null);
			foreach (GameObject o in tree)
			{
				o.m_destroyed = true;
				foreach (Component c in o.m_components) c.m_destroyed = true;
				Objects.Remove(o);
			}
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			Coroutine co = new Coroutine(owner, routine);
			if (routine == null) { co.m_done = true; return co; }
			s_coroutines.Add(co);
			Advance(co);
			return co;
		}
		static void StopCoroutines(GameObject go)
		{
			foreach (Coroutine co in s_coroutines) if (co.m_owner.m_gameObject == go) co.m_done = true;
		}

		/// <summary>Runs a coroutine to its next yield and records what it waits for.</summary>
		static void Advance(Coroutine co)
		{
			while (!co.m_done)
			{
				IEnumerator top = co.m_stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception e) { StandInPlayer.ReportException(e); co.m_done = true; return; }
				if (!more)
				{
					co.m_stack.Pop();
					if (co.m_stack.Count == 0) co.m_done = true;
					continue;
				}
				object y = top.Current;
				if (y is IEnumerator) { co.m_stack.Push((IEnumerator)y); continue; }
				co.m_wait = y;
				if (y is WaitForSeconds) co.m_waitUntil = Time.time + ((WaitForSeconds)y).m_seconds;
				return;
			}
		}
		static bool Ready(Coroutine co)
		{
			object w = co.m_wait;
			if (w is WaitForSeconds) return Time.time >= co.m_waitUntil - 1e-4f;
			if (w is WWW) return ((WWW)w).isDone;
			if (w is Coroutine) return ((Coroutine)w).m_done;
			return true;
		}

		/// <summary>One frame: Start, Update, the animators' clip events, coroutines, LateUpdate, then due
		/// destroys.</summary>
		internal static void Frame(float dt)
		{
			Time.deltaTime = dt;
			Time.time += dt;
			Time.frameCount++;
			List<Component> live = new List<Component>();
			List<Animator> animators = new List<Animator>();
			foreach (GameObject go in Objects.ToArray())
				if (go.activeInHierarchy)
					foreach (Component c in go.m_components)
						if (c is MonoBehaviour) live.Add(c); else if (c is Animator) animators.Add((Animator)c);
			foreach (Component c in live)
				if (!c.m_started && Runs(c)) { c.m_started = true; Send(c, "Start", null); }
			foreach (Component c in live) if (c.m_started && Runs(c)) Send(c, "Update", null);
			// Animators tick before coroutines resume here, whereas in Unity coroutines waiting on
			// null, WaitForSeconds, WWW or another coroutine resume after Update and before the
			// internal animation update.
			foreach (Animator a in animators) if (Runs(a)) a.Tick(dt);
			foreach (Coroutine co in s_coroutines.ToArray())
			{
				if (co.m_done || !co.m_owner || !co.m_owner.gameObject.activeInHierarchy) { co.m_done = true; continue; }
				if (Ready(co)) Advance(co);
			}
			s_coroutines.RemoveAll(co => co.m_done);
			foreach (Component c in live) if (c.m_started && Runs(c)) Send(c, "LateUpdate", null);
			foreach (KeyValuePair<Object, float> d in s_destroys.ToArray())
				if (Time.time >= d.Value - 1e-4f && s_destroys.Remove(d) && !d.Key.m_destroyed) DestroyNow(d.Key);
		}
		static bool Runs(Component c) { return !c.m_destroyed && ((Behaviour)c).enabled && c.gameObject.activeInHierarchy; }
	}

	public static class Time
	{
		public static float deltaTime { get; internal set; }
		public static float time { get; internal set; }
		public static int frameCount { get; internal set; }
	}

	public static class Debug
	{
		/// <summary>
		/// Log and LogWarning discard their message here, whereas Unity writes it to the console
		/// and the player log.
		/// </summary>
		public static void Log(object message) { }
		public static void LogWarning(object message) { }
	}
}
