// Stand-in for the Parse server behind the SDK: the game's scores and this device's push
// channels, in memory. State clears on StandInPlayer.Resetting.
using System;
using System.Collections.Generic;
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

		static ParseServer()
		{
			StandInPlayer.Resetting += () =>
			{
				s_classes.Clear();
				s_channels.Clear();
				s_nextId = 0;
			};
		}

		/// <summary>Stores a new object (null id) or updates one; returns its id.</summary>
		internal static string Save(string className, string objectId, Dictionary<string, object> values)
		{
			if (!s_classes.ContainsKey(className))
				s_classes[className] = new Dictionary<string, Dictionary<string, object>>();
			Dictionary<string, Dictionary<string, object>> rows = s_classes[className];
			if (objectId == null)
				objectId = "obj" + (++s_nextId);
			if (!rows.ContainsKey(objectId))
				rows[objectId] = new Dictionary<string, object>();
			foreach (KeyValuePair<string, object> pair in values)
				rows[objectId][pair.Key] = pair.Value;
			return objectId;
		}

		/// <summary>Copies of the objects of a class meeting every condition.</summary>
		internal static List<ParseObject> Find(string className, List<KeyValuePair<string, object[]>> where)
		{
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
			s_channels.Remove(channel);
			if (subscribe)
				s_channels.Add(channel);
		}

		internal static List<string> Channels()
		{
			return new List<string>(s_channels);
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
