// Stand-in for the Parse server behind the SDK: the game's scores and this device's push
// channels, kept in parse.json under StandInPlayer.PersistentDataPath and read again on first use
// after StandInPlayer.Resetting.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using UnityEngine;

namespace Parse
{
	internal static class ParseServer
	{
		// Class name, then object id, then the stored values.
		private static readonly Dictionary<string, Dictionary<string, Dictionary<string, object>>> s_classes =
			new Dictionary<string, Dictionary<string, Dictionary<string, object>>>();
		private static readonly List<string> s_channels = new List<string>();
		private static int s_nextId;
		private static bool s_loaded;

		static ParseServer()
		{
			StandInPlayer.Resetting += () => s_loaded = false;
		}

		/// <summary>Stores a new object (null id) or updates one; returns its id.</summary>
		internal static string Save(string className, string objectId, Dictionary<string, object> values)
		{
			Load();
			if (!s_classes.ContainsKey(className))
				s_classes[className] = new Dictionary<string, Dictionary<string, object>>();
			Dictionary<string, Dictionary<string, object>> rows = s_classes[className];
			if (objectId == null)
				objectId = "obj" + (++s_nextId);
			if (!rows.ContainsKey(objectId))
				rows[objectId] = new Dictionary<string, object>();
			foreach (KeyValuePair<string, object> pair in values)
				rows[objectId][pair.Key] = pair.Value;
			Write();
			return objectId;
		}

		/// <summary>Copies of the objects of a class meeting every condition.</summary>
		internal static List<ParseObject> Find(string className, List<KeyValuePair<string, object[]>> where)
		{
			Load();
			List<ParseObject> found = new List<ParseObject>();
			if (!s_classes.ContainsKey(className))
				return found;
			foreach (KeyValuePair<string, Dictionary<string, object>> row in s_classes[className])
			{
				bool match = true;
				foreach (KeyValuePair<string, object[]> condition in where)
				{
					object value;
					if (!row.Value.TryGetValue(condition.Key, out value) || !Array.Exists(condition.Value, v => Same(v, value)))
						match = false;
				}
				if (!match)
					continue;
				ParseObject copy = new ParseObject(className);
				copy.ObjectId = row.Key;
				foreach (KeyValuePair<string, object> pair in row.Value)
					copy[pair.Key] = pair.Value;
				found.Add(copy);
			}
			return found;
		}

		internal static void SetChannel(string channel, bool subscribe)
		{
			Load();
			s_channels.Remove(channel);
			if (subscribe)
				s_channels.Add(channel);
			Write();
		}

		internal static List<string> Channels()
		{
			Load();
			return new List<string>(s_channels);
		}

		/// <summary>What parse.json holds.</summary>
		private class Saved
		{
			public int nextId { get; set; }
			public List<string> channels { get; set; }
			public Dictionary<string, Dictionary<string, Dictionary<string, object>>> classes { get; set; }
		}

		private static string FilePath()
		{
			return Path.Combine(StandInPlayer.PersistentDataPath, "parse.json");
		}

		// Read on first use, as the host sets the data path after the reset.
		private static void Load()
		{
			if (s_loaded)
				return;
			s_loaded = true;
			s_classes.Clear();
			s_channels.Clear();
			s_nextId = 0;
			if (!File.Exists(FilePath()))
				return;
			Saved saved = JsonSerializer.Deserialize<Saved>(File.ReadAllText(FilePath()));
			s_nextId = saved.nextId;
			s_channels.AddRange(saved.channels);
			foreach (KeyValuePair<string, Dictionary<string, Dictionary<string, object>>> rows in saved.classes)
			{
				s_classes[rows.Key] = rows.Value;
				foreach (Dictionary<string, object> row in rows.Value.Values)
				{
					foreach (string key in new List<string>(row.Keys))
						row[key] = Value((JsonElement)row[key]);
				}
			}
		}

		private static void Write()
		{
			Directory.CreateDirectory(StandInPlayer.PersistentDataPath);
			File.WriteAllText(FilePath(), JsonSerializer.Serialize(new Saved { nextId = s_nextId, channels = s_channels, classes = s_classes }));
		}

		// A saved value as it was stored: a string, a number (an int when it is one) or a bool.
		private static object Value(JsonElement e)
		{
			int i;
			if (e.ValueKind == JsonValueKind.String)
				return e.GetString();
			if (e.ValueKind == JsonValueKind.Number)
				return e.TryGetInt32(out i) ? (object)i : e.GetDouble();
			return e.GetBoolean();
		}

		// Numbers compare by value whatever their type, as on the server.
		private static bool Same(object a, object b)
		{
			if (a == null || b == null)
				return a == null && b == null;
			if (IsNumber(a) && IsNumber(b))
				return Convert.ToDouble(a) == Convert.ToDouble(b);
			return a.Equals(b);
		}

		private static bool IsNumber(object o)
		{
			return o is int || o is long || o is short || o is byte || o is float || o is double || o is decimal;
		}
	}
}
