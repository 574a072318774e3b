// Stand-in for the Unity engine's Resources folder and prefab/scene assets. Assets are read from
// the Resources folder next to the assemblies (StandInPlayer.ResourcesPath): a GameObject (or a
// component of its root) from <path>.json (the prefab format, read by Prefab below), a Sprite or
// AudioClip when a file of that name exists, a TextAsset from <path>.json; anything else is null.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text.Json;
using UnityEngine.Events;

namespace UnityEngine
{
	public static class Resources
	{
		static readonly Dictionary<string, Object> s_cache = new Dictionary<string, Object>();

		public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
		public static Object Load(string path, Type type)
		{
			string key = type.Name + ":" + path;
			Object cached;
			if (s_cache.TryGetValue(key, out cached)) return cached;
			Object asset = Read(path, type);
			if (asset != null) { asset.name = Path.GetFileName(path); s_cache[key] = asset; }
			return asset;
		}
		internal static void Clear() { s_cache.Clear(); }

		static Object Read(string path, Type type)
		{
			// A TextAsset is looked for only as a .json file here, while Unity also loads .txt,
			// .bytes, .csv, .xml and other text files as a TextAsset.
			string file = FindFile(StandInPlayer.ResourcesPath, path, type == typeof(TextAsset) ? new[] { ".json" } : null);
			if (file == null) return null;
			bool json = file.EndsWith(".json", StringComparison.OrdinalIgnoreCase);
			if (type == typeof(GameObject) && json) return Prefab.Build(File.ReadAllText(file))[0];
			// A prefab asked for as one of its components (a RectTransform or script field) is that
			// component of the prefab's root, as in Unity.
			if (typeof(Component).IsAssignableFrom(type) && json) return Prefab.Build(File.ReadAllText(file))[0].GetComponent(type);
			if (type == typeof(TextAsset)) return new TextAsset(File.ReadAllText(file));
			// With no extensions given, FindFile takes the first file of that name in directory
			// order. A Sprite or AudioClip lying next to a .json of the same name can therefore
			// come back null here, whereas Unity's Load returns the asset that matches the
			// requested type.
			if (json) return null;
			// The sprite is made without reading the file, so it holds no image, where Unity
			// builds the Sprite from the image's texture.
			if (type == typeof(Sprite)) return new Sprite();
			// The clip is made without reading the file and holds no sound, where Unity imports
			// the audio data into it.
			if (type == typeof(AudioClip)) return new AudioClip();
			return null;
		}

		/// <summary>The file at path with any extension (or one of the given ones), names compared as the
		/// engine compares them, without case.</summary>
		internal static string FindFile(string root, string path, string[] extensions)
		{
			string dir = Path.Combine(root, Path.GetDirectoryName(path) ?? "");
			string name = Path.GetFileName(path);
			if (!Directory.Exists(dir)) return null;
			foreach (string f in Directory.GetFiles(dir))
			{
				string ext = Path.GetExtension(f);
				if (!string.Equals(Path.GetFileNameWithoutExtension(f), name, StringComparison.OrdinalIgnoreCase)) continue;
				if (extensions == null || Array.Exists(extensions, e => string.Equals(e, ext, StringComparison.OrdinalIgnoreCase))) return f;
			}
			return null;
		}
	}

	/// <summary>Builds GameObjects from the JSON prefab and scene format.</summary>
	static class Prefab
	{
		static readonly Dictionary<string, Type> s_types = new Dictionary<string, Type>();

		internal static List<GameObject> Build(string json)
		{
			List<GameObject> roots = new List<GameObject>();
			List<Action> bindings = new List<Action>();
			using (JsonDocument doc = JsonDocument.Parse(json, new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true }))
			{
				JsonElement top = doc.RootElement;
				if (top.ValueKind == JsonValueKind.Array) foreach (JsonElement e in top.EnumerateArray()) roots.Add(Node(e, null, bindings, roots));
				else roots.Add(Node(top, null, bindings, roots));
				foreach (Action bind in bindings) bind();
			}
			return roots;
		}

		static GameObject Node(JsonElement e, Transform parent, List<Action> bindings, List<GameObject> roots)
		{
			JsonElement v;
			bool rect = e.TryGetProperty("rect", out v);
			GameObject go = new GameObject(Str(e, "name") ?? "GameObject", true, rect);
			GameObject root = parent == null ? go : parent.root.gameObject;
			if (parent != null) go.transform.SetParentRaw(parent);
			if (rect)
			{
				float[] r = Floats(v);
				RectTransform rt = (RectTransform)go.transform;
				rt.anchoredPosition = new Vector2(r[0], r[1]);
				rt.sizeDelta = new Vector2(r[2], r[3]);
			}
			if (e.TryGetProperty("position", out v)) { float[] p = Floats(v); go.transform.localPosition = new Vector3(p[0], p[1], p.Length > 2 ? p[2] : 0); }
			if (e.TryGetProperty("active", out v)) go.m_activeSelf = v.GetBoolean();
			if (e.TryGetProperty("tag", out v)) go.tag = v.GetString();
			if (e.TryGetProperty("components", out v))
				foreach (JsonElement ce in v.EnumerateArray()) Component(go, root, ce.Clone(), bindings, roots);
			if (e.TryGetProperty("children", out v))
				foreach (JsonElement child in v.EnumerateArray()) Node(child, go.transform, bindings, roots);
			return go;
		}

		static void Component(GameObject go, GameObject root, JsonElement ce, List<Action> bindings, List<GameObject> roots)
		{
			string typeName = Str(ce, "type");
			Type type = FindType(typeName);
			if (type == null) throw new InvalidDataException("Unknown component type " + typeName + " on " + go.name);
			Component c = go.AddComponent(type);
			JsonElement v;
			if (c is Animator && ce.TryGetProperty("states", out v))
				foreach (JsonProperty p in v.EnumerateObject()) ((Animator)c).states[p.Name] = p.Value.GetString();
			if (c is Animator && ce.TryGetProperty("clipLength", out v)) ((Animator)c).clipLength = v.GetSingle();
			if (c is Animator && ce.TryGetProperty("clipEvents", out v))
			{
				List<ClipEvent> events = new List<ClipEvent>();
				foreach (JsonElement ev in v.EnumerateArray())
					events.Add(new ClipEvent { time = ev[0].GetSingle(), function = ev[1].GetString(), argument = ev.GetArrayLength() > 2 ? ev[2].GetString() : null });
				((Animator)c).clipEvents = events.ToArray();
			}
			if (c is UI.Button && ce.TryGetProperty("onClick", out v))
			{
				JsonElement calls = v;
				bindings.Add(() =>
				{
					foreach (JsonElement call in calls.EnumerateArray())
					{
						((UI.Button)c).onClick.persistentCalls.Add(new PersistentCall
						{
							target = Resolve(root, roots, Str(call, "target") ?? ""),
							component = Str(call, "component"),
							method = Str(call, "method")
						});
					}
				});
			}
			if (ce.TryGetProperty("fields", out v))
			{
				JsonElement fields = v;
				bindings.Add(() =>
				{
					foreach (JsonProperty p in fields.EnumerateObject())
					{
						FieldInfo f = type.GetField(p.Name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
						if (f == null) throw new InvalidDataException(typeName + " has no field " + p.Name);
						f.SetValue(c, Value(p.Value, f.FieldType, root, roots));
					}
				});
			}
		}

		/// <summary>An object by path from the file's root ("" is the root), or from the scene's roots
		/// when the path starts with "/".</summary>
		static GameObject Resolve(GameObject root, List<GameObject> roots, string path)
		{
			if (path == "") return root;
			if (path.StartsWith("/"))
			{
				string[] parts = path.Substring(1).Split(new[] { '/' }, 2);
				GameObject r = roots.Find(g => g.name == parts[0]);
				if (r == null) throw new InvalidDataException("No root object " + parts[0]);
				return parts.Length == 1 ? r : Resolve(r, roots, parts[1]);
			}
			Transform t = root.transform.Find(path);
			if (t == null) throw new InvalidDataException("No object at " + path + " under " + root.name);
			return t.gameObject;
		}

		static object Value(JsonElement v, Type t, GameObject root, List<GameObject> roots)
		{
			if (t.IsArray)
			{
				Type item = t.GetElementType();
				List<object> items = new List<object>();
				foreach (JsonElement e in v.EnumerateArray()) items.Add(Value(e, item, root, roots));
				Array a = Array.CreateInstance(item, items.Count);
				for (int i = 0; i < items.Count; i++) a.SetValue(items[i], i);
				return a;
			}
			switch (v.ValueKind)
			{
				case JsonValueKind.Null: return null;
				case JsonValueKind.Number:
					return Convert.ChangeType(v.GetDouble(), t, CultureInfo.InvariantCulture);
			}
			string s = v.GetString();
			if (s.StartsWith("text:")) return s.Substring(5);
			if (s.StartsWith("res:")) return Resources.Load(s.Substring(4), t);
			GameObject go = Resolve(root, roots, s);
			if (t == typeof(GameObject)) return go;
			Component c = go.GetComponent(t);
			if (c == null) throw new InvalidDataException("No " + t.Name + " at " + s);
			return c;
		}

		internal static Type FindType(string name)
		{
			Type t;
			if (s_types.TryGetValue(name, out t)) return t;
			foreach (string dll in Directory.GetFiles(AppContext.BaseDirectory, "*.dll"))
			{
				string an = Path.GetFileNameWithoutExtension(dll);
				if (an != "Game" && an != "Stubs") continue;
				Assembly asm = Assembly.Load(an);
				foreach (Type candidate in asm.GetTypes())
					if (candidate.Name == name && typeof(Component).IsAssignableFrom(candidate)) t = candidate;
			}
			return s_types[name] = t;
		}

		static string Str(JsonElement e, string key) { JsonElement v; return e.TryGetProperty(key, out v) ? v.GetString() : null; }
		static float[] Floats(JsonElement v)
		{
			List<float> list = new List<float>();
			foreach (JsonElement e in v.EnumerateArray()) list.Add(e.GetSingle());
			return list.ToArray();
		}
	}
}
