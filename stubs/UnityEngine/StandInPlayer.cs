// Stand-in for the Unity engine's player: the host's (and the tests') handle on the engine. It
// sets the folders, loads scenes, steps frames at a fixed frame time, plays the finger on the
// screen (mouse presses, moves and releases, which also click the UI button under them), clicks a
// button by its object path, and lists what is on screen.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using UnityEngine.EventSystems;

namespace UnityEngine
{
	public static class StandInPlayer
	{
		public static string ResourcesPath = Path.Combine(AppContext.BaseDirectory, "Resources");
		public static string ScenesPath = Path.Combine(AppContext.BaseDirectory, "Scenes");
		public static string PersistentDataPath = Path.Combine(AppContext.BaseDirectory, "save");
		public static float FrameTime = 1f / 30f;
		public static readonly List<string> OpenedUrls = new List<string>();
		public static readonly List<string> SoundsPlayed = new List<string>();
		public static readonly List<Exception> Exceptions = new List<Exception>();
		public static bool QuitRequested;
		/// <summary>Raised by Reset so the other stand-ins can clear their own state.</summary>
		public static event Action Resetting;
		internal static string s_pendingScene;
		static GameObject s_pressedButton;

		/// <summary>A fresh player: no objects, time 0, no input, PlayerPrefs read again from the
		/// persistent data path.</summary>
		public static void Reset()
		{
			World.Clear();
			Time.time = 0; Time.deltaTime = 0; Time.frameCount = 0;
			Input.s_down = Input.s_pressedThisFrame = false;
			PlayerPrefs.Forget();
			Resources.Clear();
			OpenedUrls.Clear(); SoundsPlayed.Clear(); Exceptions.Clear();
			QuitRequested = false;
			s_pendingScene = null;
			Application.loadedLevelName = null;
			if (Resetting != null) Resetting();
		}

		public static void LoadScene(string name)
		{
			string file = Path.Combine(ScenesPath, name + ".json");
			if (!File.Exists(file)) { ReportException(new FileNotFoundException("Scene " + name + " couldn't be loaded", file)); return; }
			foreach (GameObject go in World.Objects.ToArray())
				if (go.transform.m_parent == null && !go.m_dontDestroy && !go.m_destroyed) World.DestroyNow(go);
			List<GameObject> roots = Prefab.Build(File.ReadAllText(file));
			Application.loadedLevelName = name;
			List<string> scenes = new List<string>(Directory.GetFiles(ScenesPath, "*.json"));
			scenes.Sort(StringComparer.Ordinal);
			Application.loadedLevel = scenes.IndexOf(file);
			World.Adopt(roots.ToArray());
			foreach (GameObject go in World.Objects.ToArray())
				if (go.activeInHierarchy)
					foreach (Component c in go.m_components.ToArray()) if (c is MonoBehaviour) World.Send(c, "OnLevelWasLoaded", new object[] { Application.loadedLevel });
		}

		/// <summary>One frame; a scene asked for with Application.LoadLevel loads at its end.</summary>
		public static void Frame()
		{
			World.Frame(FrameTime);
			Input.s_pressedThisFrame = false;
			if (s_pendingScene != null) { string name = s_pendingScene; s_pendingScene = null; LoadScene(name); }
		}
		public static void Step(float seconds)
		{
			for (float t = 0; t < seconds - 1e-4f; t += FrameTime) Frame();
		}

		public static void Press(Vector2 screen)
		{
			Input.s_position = screen; Input.s_down = true; Input.s_pressedThisFrame = true;
			s_pressedButton = ButtonAt(screen);
		}
		public static void Move(Vector2 screen) { Input.s_position = screen; }
		public static void Release()
		{
			Input.s_down = false;
			GameObject button = ButtonAt(Input.s_position);
			if (button != null && button == s_pressedButton) Invoke(button.GetComponent<UI.Button>());
			s_pressedButton = null;
		}
		/// <summary>Press and release at a point, a frame each.</summary>
		public static void Tap(Vector2 screen) { Press(screen); Frame(); Release(); Frame(); }
		/// <summary>Press at a point, move to another over a few frames, release.</summary>
		public static void Drag(Vector2 from, Vector2 to, int frames = 5)
		{
			Press(from); Frame();
			for (int i = 1; i <= frames; i++) { Move(Vector2.Lerp(from, to, i / (float)frames)); Frame(); }
			Release(); Frame();
		}

		/// <summary>The button that takes a click at a screen point: the first one at or above the topmost hit.</summary>
		static GameObject ButtonAt(Vector2 screen)
		{
			List<GameObject> hits = EventSystem.Hits(screen);
			for (Transform t = hits.Count > 0 ? hits[0].transform : null; t != null; t = t.m_parent)
				if (t.gameObject.GetComponent<UI.Button>() != null) return t.gameObject;
			return null;
		}
		static void Invoke(UI.Button button)
		{
			if (button.enabled && button.gameObject.activeInHierarchy) button.onClick.Invoke();
		}

		/// <summary>Clicks the button at an object path such as "Canvas/GuestButton".</summary>
		public static void Click(string path)
		{
			Transform t = FindPath(path);
			UI.Button button = t != null ? t.GetComponent<UI.Button>() : null;
			if (button == null) throw new InvalidOperationException("No active button at " + path);
			if (!button.enabled) throw new InvalidOperationException("The button at " + path + " is not interactable");
			button.onClick.Invoke();
		}

		/// <summary>The active object at a path whose first name is a root object's.</summary>
		public static Transform FindPath(string path)
		{
			string[] parts = path.Split(new[] { '/' }, 2);
			foreach (GameObject go in World.Objects)
			{
				if (go.transform.m_parent != null || go.name != parts[0] || !go.activeInHierarchy) continue;
				Transform t = parts.Length == 1 ? go.transform : go.transform.Find(parts[1]);
				if (t != null && t.gameObject.activeInHierarchy) return t;
			}
			return null;
		}
		public static GameObject Find(string path) { Transform t = FindPath(path); return t != null ? t.gameObject : null; }

		/// <summary>The scene's name, the active UI objects that hold a text, take a click, show a
		/// picture or animate in a named state, every active SpriteRenderer with its object's name, tag and screen position, and
		/// every active effect (a ParticleEffectObj) with its name and screen position.</summary>
		public static string Show()
		{
			StringBuilder sb = new StringBuilder();
			sb.AppendLine("scene " + Application.loadedLevelName);
			List<string> sprites = new List<string>();
			foreach (GameObject go in World.Objects)
			{
				if (!go.activeInHierarchy) continue;
				UI.Text text = go.GetComponent<UI.Text>();
				if (text != null) sb.AppendLine("text " + PathOf(go.transform) + " \"" + text.text + "\"");
				else if (go.GetComponent<UI.Button>() != null) sb.AppendLine("button " + PathOf(go.transform));
				else if (go.GetComponent<UI.RawImage>() != null && go.GetComponent<UI.RawImage>().texture != null) sb.AppendLine("picture " + PathOf(go.transform));
				// An animator in a named state (a goal met, a panel or the setting menu shown).
				Animator animator = go.GetComponent<Animator>();
				string state = animator != null && animator.enabled ? animator.GetCurrentAnimatorStateInfo(0).m_state : "";
				if (state != "") sb.AppendLine("state " + PathOf(go.transform) + " " + state);
				SpriteRenderer sr = go.GetComponent<SpriteRenderer>();
				if (sr != null)
				{
					Vector3 p = Camera.MainWorldToScreen(go.transform.position);
					sprites.Add(string.Format(CultureInfo.InvariantCulture, "sprite {0} tag {1} at {2:F0} {3:F0}", go.name, go.tag, p.x, p.y));
				}
				if (go.GetComponent("ParticleEffectObj") != null)
				{
					Vector3 p = Camera.MainWorldToScreen(go.transform.position);
					sprites.Add(string.Format(CultureInfo.InvariantCulture, "effect {0} at {1:F0} {2:F0}", go.name.Replace("(Clone)", ""), p.x, p.y));
				}
			}
			foreach (string s in sprites) sb.AppendLine(s);
			return sb.ToString();
		}
		static string PathOf(Transform t) { return t.m_parent == null ? t.gameObject.name : PathOf(t.m_parent) + "/" + t.gameObject.name; }

		internal static void ReportException(Exception e) { Exceptions.Add(e); }
	}
}
