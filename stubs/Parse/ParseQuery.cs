// Stand-in for the Parse SDK's ParseQuery: conditions on one class of the server
// stand-in. Each Where returns a new query; FindAsync answers copies of the matching objects on
// the next frame.
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Parse
{
	public class ParseQuery<T> where T : ParseObject
	{
		private readonly string m_className;
		// Every condition must hold: the key's value equals one of the listed values.
		private readonly List<KeyValuePair<string, object[]>> m_where;

		internal ParseQuery(string className, List<KeyValuePair<string, object[]>> where)
		{
			m_className = className;
			m_where = where;
		}

		public ParseQuery<T> WhereEqualTo(string key, object value)
		{
			return With(key, new object[] { value });
		}

		public ParseQuery<T> WhereContainedIn<TIn>(string key, IEnumerable<TIn> values)
		{
			List<object> list = new List<object>();
			foreach (TIn value in values)
				list.Add(value);
			return With(key, list.ToArray());
		}

		public Task<IEnumerable<T>> FindAsync()
		{
			TaskCompletionSource<IEnumerable<T>> done = new TaskCompletionSource<IEnumerable<T>>();
			StandInNextFrame.Run(() =>
			{
				List<T> found = new List<T>();
				foreach (ParseObject obj in ParseServer.Find(m_className, m_where))
					found.Add((T)obj);
				done.SetResult(found);
			});
			return done.Task;
		}

		private ParseQuery<T> With(string key, object[] values)
		{
			List<KeyValuePair<string, object[]>> where = new List<KeyValuePair<string, object[]>>(m_where);
			where.Add(new KeyValuePair<string, object[]>(key, values));
			return new ParseQuery<T>(m_className, where);
		}
	}
}
