// Stand-in for the Parse SDK's ParseObject: a row of the game's score/push server stand-in
// (ParseServer). SaveAsync stores or updates it; values stay as given (an int stays an
// int). The Task completes on the next frame, on the main thread.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Parse
{
	public class ParseObject
	{
		internal readonly Dictionary<string, object> m_data = new Dictionary<string, object>();

		public ParseObject(string className)
		{
			ClassName = className;
		}

		public string ClassName { get; private set; }

		/// <summary>Null until the first save completes.</summary>
		public string ObjectId { get; internal set; }

		public object this[string key]
		{
			get { return m_data[key]; }
			set { m_data[key] = value; }
		}

		/// <summary>The value, converted when it is stored as another number type.</summary>
		public T Get<T>(string key)
		{
			object value = m_data[key];
			if (value is T)
				return (T)value;
			return (T)Convert.ChangeType(value, typeof(T));
		}

		public Task SaveAsync()
		{
			// The values are taken now; the server stores them when it answers.
			Dictionary<string, object> values = new Dictionary<string, object>(m_data);
			TaskCompletionSource<bool> done = new TaskCompletionSource<bool>();
			StandInNextFrame.Run(() =>
			{
				ObjectId = ParseServer.Save(ClassName, ObjectId, values);
				done.SetResult(true);
			});
			return done.Task;
		}

		public static ParseQuery<ParseObject> GetQuery(string className)
		{
			return new ParseQuery<ParseObject>(className, new List<KeyValuePair<string, object[]>>());
		}
	}
}
