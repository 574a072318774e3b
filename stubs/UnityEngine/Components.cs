// Stand-in for the Unity engine's built-in components and assets: Camera, renderers, Animator,
// ParticleSystem, AudioSource, and the Sprite, Texture, AudioClip, TextAsset and Material assets.
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>An orthographic camera: a 720 x 1280 screen maps linearly onto the world around it,
	/// orthographicSize world units above and below its centre.</summary>
	public sealed class Camera : Behaviour
	{
		public float orthographicSize = 5f;
		public bool orthographic = true;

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

	public class Renderer : Component
	{
		public Material material;
		public Material sharedMaterial { get { return material; } set { material = value; } }
		public string sortingLayerName = "Default";
		public int sortingOrder;
		public bool enabled = true;
	}

	public sealed class SpriteRenderer : Renderer
	{
		public Sprite sprite;
		public Color color = Color.white;
		public bool flipX, flipY;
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
		public float speed = 1f;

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
		public void SetBool(string name, bool value) { SetBool(StringToHash(name), value); }
		public bool GetBool(int id) { bool v; return m_bools.TryGetValue(id, out v) && v; }
		public bool GetBool(string name) { return GetBool(StringToHash(name)); }
		public void SetTrigger(string name) { }
		public void Play(string state) { }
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
			float from = m_clipTime, to = m_clipTime + dt * speed;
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
		public float duration = 1f;
		public bool isPlaying { get; private set; }
		public void Play() { isPlaying = true; }
		public void Stop() { isPlaying = false; }
		public void Clear() { }
	}

	/// <summary>Plays nothing aloud: each clip heard (not muted) is listed in StandInPlayer.SoundsPlayed.</summary>
	public sealed class AudioSource : Behaviour
	{
		public AudioClip clip;
		public bool loop, mute, playOnAwake;
		public float volume = 1f;
		[System.NonSerialized] bool m_playing;
		public bool isPlaying { get { return m_playing && clip != null; } }
		public void Play() { m_playing = true; Heard(clip); }
		public void PlayDelayed(float delay) { Play(); }
		public void Stop() { m_playing = false; }
		public void PlayOneShot(AudioClip c) { Heard(c); }
		public void PlayOneShot(AudioClip c, float volumeScale) { PlayOneShot(c); }
		void Heard(AudioClip c) { if (!mute && c != null && volume > 0) StandInPlayer.SoundsPlayed.Add(c.name); }
	}

	public class Texture : Object
	{
		public int width, height;
	}
	public sealed class Texture2D : Texture
	{
		public Texture2D(int width, int height) { this.width = width; this.height = height; }
	}
	public sealed class Sprite : Object
	{
		public Texture2D texture;
	}
	public sealed class AudioClip : Object
	{
		public float length;
	}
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
		public Shader shader;
		public Color color = Color.white;
		public Material(Shader shader) { this.shader = shader; name = shader != null ? shader.name : ""; }
		public Material(Material source) { shader = source.shader; color = source.color; name = source.name; }
	}

	public enum RuntimePlatform { WindowsEditor, Android, IPhonePlayer, LinuxPlayer }
	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
	public struct Touch
	{
		public Vector2 position;
		public TouchPhase phase;
		public int fingerId;
	}
}
