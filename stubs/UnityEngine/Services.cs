// Stand-in for the Unity engine's Input, Application, PlayerPrefs, WWW and JsonUtility. Input is
// what the host (StandInPlayer) set for the current frame; PlayerPrefs are kept in memory and
// saved to prefs.json under StandInPlayer.PersistentDataPath. WWW asks the stand-in registered for a
// URL's host (graph.facebook.com: the Facebook stand-in) instead of the network.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;

namespace UnityEngine
{
	public static class Input
	{
		internal static bool s_down, s_pressedThisFrame;
		internal static Vector3 s_position;
		public static Vector3 mousePosition { get { return s_position; } }
		public static bool GetMouseButton(int button) { return button == 0 && s_down; }
		public static bool GetMouseButtonDown(int button) { return button == 0 && s_pressedThisFrame; }
		public static Touch[] touches { get { return new Touch[0]; } }
	}

	public static class Application
	{
		public static string loadedLevelName { get; internal set; }
		public static int loadedLevel { get; internal set; }
		public static void LoadLevel(string name) { StandInPlayer.s_pendingScene = name; }
		public static void OpenURL(string url) { StandInPlayer.OpenedUrls.Add(url); }
		public static void Quit() { StandInPlayer.QuitRequested = true; }
	}

	public static class PlayerPrefs
	{
		static Dictionary<string, JsonElement> s_values;

		static Dictionary<string, JsonElement> Values
		{
			get
			{
				if (s_values != null) return s_values;
				string file = FilePath();
				s_values = File.Exists(file) ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(file)) : new Dictionary<string, JsonElement>();
				return s_values;
			}
		}
		static string FilePath() { return Path.Combine(StandInPlayer.PersistentDataPath, "prefs.json"); }
		internal static void Forget() { s_values = null; }

		public static bool HasKey(string key) { return Values.ContainsKey(key); }
		public static void SetInt(string key, int value) { Values[key] = JsonSerializer.SerializeToElement(value); }
		public static int GetInt(string key, int defaultValue = 0)
		{
			JsonElement v; int i;
			return Values.TryGetValue(key, out v) && v.ValueKind == JsonValueKind.Number && v.TryGetInt32(out i) ? i : defaultValue;
		}
		public static void Save()
		{
			Directory.CreateDirectory(StandInPlayer.PersistentDataPath);
			File.WriteAllText(FilePath(), JsonSerializer.Serialize(Values));
		}
	}

	/// <summary>Fetches http(s): URLs in the background with a short timeout; on failure error
	/// is set and texture is null.</summary>
	public sealed class WWW
	{
		static readonly HttpClient s_http = new HttpClient { Timeout = TimeSpan.FromSeconds(3) };
		internal static readonly Dictionary<string, Func<Uri, Task<byte[]>>> s_standIns = new Dictionary<string, Func<Uri, Task<byte[]>>>();
		readonly Task<byte[]> m_task;

		public WWW(string url)
		{
			Func<Uri, Task<byte[]>> standIn;
			m_task = s_standIns.TryGetValue(new Uri(url).Host, out standIn) ? standIn(new Uri(url)) : s_http.GetByteArrayAsync(url);
		}
		public bool isDone { get { return m_task.IsCompleted; } }
		public string error
		{
			get
			{
				if (!m_task.IsCompleted) return null;
				if (m_task.IsFaulted || m_task.IsCanceled) return m_task.Exception != null ? m_task.Exception.GetBaseException().Message : "cancelled";
				return null;
			}
		}
		public byte[] bytes { get { return isDone && error == null ? m_task.Result : null; } }
		public Texture2D texture { get { byte[] b = bytes; return b == null || b.Length == 0 ? null : new Texture2D(); } }
	}

	/// <summary>Reads the public fields of plain serializable classes from JSON.</summary>
	public static class JsonUtility
	{
		static readonly JsonSerializerOptions s_options = new JsonSerializerOptions { IncludeFields = true };
		public static T FromJson<T>(string json) { return JsonSerializer.Deserialize<T>(json, s_options); }
	}
}
