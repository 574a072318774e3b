// Stand-in for the Unity engine's built-in components and assets: Camera, SpriteRenderer, Animator,
// ParticleSystem, AudioSource, and the Sprite, Texture, AudioClip, TextAsset and Material assets.
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>An orthographic camera: a 720 x 1280 screen maps linearly onto the world around it,
	/// orthographicSize world units above and below its centre.</summary>
	public sealed class Camera : Behaviour
	{
		public float orthographicSize = 5f;

		public static Camera main
		{
			get
			{
				foreach (GameObject go in World.Objects)
					if (go.CompareTag("MainCamera") && go.activeInHierarchy)
					{
						Camera c = go.GetComponent<Camera>();
						if (c != null && c.enabled) return c;
					}
				return null;
			}
		}
		float Unit() { return 2f * orthographicSize / Screen.height; }
		public Vector3 ScreenToWorldPoint(Vector3 p)
		{
			Vector3 c = transform.position;
			float u = Unit();
			return new Vector3(c.x + (p.x - Screen.width / 2f) * u, c.y + (p.y - Screen.height / 2f) * u, c.z + p.z);
		}
		public Vector3 WorldToScreenPoint(Vector3 p)
		{
			Vector3 c = transform.position;
			float u = Unit();
			return new Vector3((p.x - c.x) / u + Screen.width / 2f, (p.y - c.y) / u + Screen.height / 2f, p.z - c.z);
		}
		// Without a camera the screen maps as a default camera at the origin would map it.
		internal static float UnitsPerPixel() { Camera m = main; return m != null ? m.Unit() : 10f / Screen.height; }
		internal static Vector3 MainScreenToWorld(Vector3 p)
		{
			Camera m = main;
			return m != null ? m.ScreenToWorldPoint(p) : new Vector3((p.x - Screen.width / 2f) * UnitsPerPixel(), (p.y - Screen.height / 2f) * UnitsPerPixel(), p.z);
		}
		internal static Vector3 MainWorldToScreen(Vector3 p)
		{
			Camera m = main;
			return m != null ? m.WorldToScreenPoint(p) : new Vector3(p.x / UnitsPerPixel() + Screen.width / 2f, p.y / UnitsPerPixel() + Screen.height / 2f, p.z);
		}
	}

	public static class Screen
	{
		public static int width { get { return 720; } }
		public static int height { get { return 1280; } }
	}

	public sealed class SpriteRenderer : Component
	{
		public Material material;
		public string sortingLayerName = "Default";
		public int sortingOrder;
		public Sprite sprite;
		public Color color = Color.white;
	}

	public struct AnimatorStateInfo
	{
		internal readonly string m_state;
		internal AnimatorStateInfo(string state) { m_state = state; }
		public bool IsName(string name) { return m_state == name; }
	}

	/// <summary>An animator reduced to its bool parameters: each parameter a prefab names leads to a state,
	/// which is the current state while that parameter is true.</summary>
	public sealed class Animator : Behaviour
	{
		public Dictionary<string, string> states = new Dictionary<string, string>();
		[System.NonSerialized] Dictionary<int, bool> m_bools = new Dictionary<int, bool>();

		public static int StringToHash(string name)
		{
			unchecked
			{
				int h = (int)2166136261;
				foreach (char ch in name) h = (h ^ ch) * 16777619;
				return h;
			}
		}
		public void SetBool(int id, bool value) { m_bools[id] = value; }
		public bool GetBool(int id) { bool v; return m_bools.TryGetValue(id, out v) && v; }
		public bool GetBool(string name) { return GetBool(StringToHash(name)); }
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layer)
		{
			foreach (KeyValuePair<string, string> s in states) if (GetBool(s.Key)) return new AnimatorStateInfo(s.Value);
			return new AnimatorStateInfo("");
		}

		/// <summary>The playing clip's events (time, method, string argument), sent to the object's
		/// scripts as the clip passes them; the clip loops after clipLength seconds (0: plays once).</summary>
		internal float clipLength;
		internal ClipEvent[] clipEvents = new ClipEvent[0];
		[System.NonSerialized] float m_clipTime;

		internal void Tick(float dt)
		{
			if (clipEvents.Length == 0) return;
			float from = m_clipTime, to = m_clipTime + dt;
			m_clipTime = clipLength > 0 && to >= clipLength ? to - clipLength : to;
			foreach (ClipEvent e in clipEvents)
				if ((e.time >= from && e.time < to) || (clipLength > 0 && e.time < to - clipLength))
					gameObject.SendMessage(e.function, e.argument);
		}
	}

	internal sealed class ClipEvent
	{
		internal float time;
		internal string function, argument;
	}

	public sealed class ParticleSystem : Component
	{
		public float startDelay;
		public void Play() { }
		public void Clear() { }
	}

	/// <summary>Plays nothing aloud: each clip heard (not muted) is listed in StandInPlayer.SoundsPlayed.</summary>
	public sealed class AudioSource : Behaviour
	{
		public AudioClip clip;
		public bool loop, mute;
		public void Play() { Heard(clip); }
		public void PlayOneShot(AudioClip c) { Heard(c); }
		void Heard(AudioClip c) { if (!mute && c != null) StandInPlayer.SoundsPlayed.Add(c.name); }
	}

	public class Texture : Object { }
	public sealed class Texture2D : Texture { }
	public sealed class Sprite : Object { }
	public sealed class AudioClip : Object { }
	public sealed class TextAsset : Object
	{
		readonly string m_text;
		public TextAsset(string text) { m_text = text; }
		public string text { get { return m_text; } }
	}
	public sealed class Shader : Object
	{
		public static Shader Find(string name) { return new Shader { name = name }; }
	}
	public sealed class Material : Object
	{
		public Material(Shader shader) { name = shader != null ? shader.name : ""; }
	}

	public struct Touch
	{
		public Vector2 position;
	}
}
