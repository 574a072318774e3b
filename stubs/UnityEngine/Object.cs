// Stand-in for the Unity engine's object model: Object (fake null, Instantiate, Destroy,
// DontDestroyOnLoad).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		internal bool m_destroyed;
		string m_name = "";
		static int s_nextId;
		readonly int m_id = ++s_nextId;

		public virtual string name { get { return m_name; } set { m_name = value; } }
		public override string ToString() { return m_name + " (" + GetType().Name + ")"; }
		public override bool Equals(object other) { return other is Object && this == (Object)other; }
		public override int GetHashCode() { return m_id; }

		static bool Alive(Object o) { return !ReferenceEquals(o, null) && !o.m_destroyed; }
		public static implicit operator bool(Object o) { return Alive(o); }
		public static bool operator ==(Object a, Object b)
		{
			if (!Alive(a) || !Alive(b)) return !Alive(a) && !Alive(b);
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }

		public static T Instantiate<T>(T original) where T : Object { return (T)Cloner.Clone(original); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			Object clone = Cloner.Clone(original);
			Transform t = clone is GameObject ? ((GameObject)clone).transform : ((Component)clone).transform;
			t.position = position; t.rotation = rotation;
			return clone;
		}

		/// <summary>Destroys at the end of the frame, or t seconds later.</summary>
		public static void Destroy(Object obj, float t = 0f) { if (Alive(obj)) World.ScheduleDestroy(obj, t); }
		public static void DestroyObject(Object obj, float t = 0f) { Destroy(obj, t); }
		public static void DestroyImmediate(Object obj) { if (Alive(obj)) World.DestroyNow(obj); }
		public static void DontDestroyOnLoad(Object obj)
		{
			GameObject go = obj is Component ? ((Component)obj).gameObject : obj as GameObject;
			// This marks the root of the object's hierarchy, whereas Unity accepts only a root
			// object and warns for any other.
			if (go != null) go.transform.root.gameObject.m_dontDestroy = true;
		}
		public static T FindObjectOfType<T>() where T : Object
		{
			T[] all = FindObjectsOfType<T>();
			return all.Length > 0 ? all[0] : null;
		}
		public static T[] FindObjectsOfType<T>() where T : Object
		{
			List<T> found = new List<T>();
			foreach (GameObject go in World.Objects)
			{
				if (!go.activeInHierarchy) continue;
				if (go is T) found.Add(go as T);
				foreach (Component c in go.m_components) if (c is T) found.Add(c as T);
			}
			return found.ToArray();
		}
	}

	/// <summary>Instantiate: copies a whole hierarchy with its components' serialized fields; references
	/// to objects inside the copied hierarchy point at their copies.</summary>
	static class Cloner
	{
		public static Object Clone(Object original)
		{
			if (ReferenceEquals(original, null)) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject srcGo = original is GameObject ? (GameObject)original : ((Component)original).gameObject;
			Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			GameObject root = CopyTree(srcGo, map);
			root.name = srcGo.name + "(Clone)";
			foreach (KeyValuePair<Object, Object> pair in new List<KeyValuePair<Object, Object>>(map))
				if (pair.Key is Component) CopyFields((Component)pair.Key, (Component)pair.Value, map);
			World.Adopt(root);
			return original is GameObject ? root : map[original];
		}

		static GameObject CopyTree(GameObject src, Dictionary<Object, Object> map)
		{
			GameObject dst = new GameObject(src.name, true, src.transform is RectTransform);
			map[src] = dst;
			dst.tag = src.tag;
			dst.layer = src.layer;
			dst.m_activeSelf = src.m_activeSelf;
			map[src.transform] = dst.transform;
			dst.transform.CopyLocal(src.transform);
			foreach (Component c in src.m_components)
			{
				if (c is Transform) continue;
				Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
				dst.Attach(copy);
				map[c] = copy;
			}
			foreach (Transform child in src.transform.m_children)
				CopyTree(child.gameObject, map).transform.SetParentRaw(dst.transform);
			return dst;
		}

		static void CopyFields(Component src, Component dst, Dictionary<Object, Object> map)
		{
			for (Type t = src.GetType(); t != null && t != typeof(Component); t = t.BaseType)
			{
				bool engine = t.Assembly == typeof(Object).Assembly;
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsDefined(typeof(NonSerializedAttribute)) || f.IsInitOnly) continue;
					// Private fields of game scripts are never copied here, even with
					// SerializeField, while Unity's Instantiate copies them.
					if (!engine && !f.IsPublic) continue;
					if (!engine && typeof(IDictionary).IsAssignableFrom(f.FieldType)) continue;
					f.SetValue(dst, CopyValue(f.GetValue(src), map));
				}
			}
		}

		internal static object CopyValue(object value, Dictionary<Object, Object> map)
		{
			if (value == null) return null;
			Object o = value as Object;
			if (!ReferenceEquals(o, null)) { Object mapped; return map.TryGetValue(o, out mapped) ? mapped : o; }
			if (value is Array)
			{
				Array a = (Array)((Array)value).Clone();
				for (int i = 0; i < a.Length; i++) a.SetValue(CopyValue(a.GetValue(i), map), i);
				return a;
			}
			if (value is IList && value.GetType().IsGenericType)
			{
				IList copy = (IList)Activator.CreateInstance(value.GetType());
				foreach (object item in (IList)value) copy.Add(CopyValue(item, map));
				return copy;
			}
			if (value is Events.UnityEventBase) return ((Events.UnityEventBase)value).CloneMapped(map);
			// Any other value, such as an instance of a Serializable class, is shared by reference
			// with the original; Unity instead gives the copy its own deserialized instance.
			return value;
		}
	}
}
