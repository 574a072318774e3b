// Stand-in for the Parse SDK's ParsePush: subscribes this device's installation to a push
// channel on the server stand-in. The Task completes on the next frame.
using System.Threading.Tasks;

namespace Parse
{
	public static class ParsePush
	{
		public static Task SubscribeAsync(string channel)
		{
			return Change(channel, true);
		}

		public static Task UnsubscribeAsync(string channel)
		{
			return Change(channel, false);
		}

		private static Task Change(string channel, bool subscribe)
		{
			TaskCompletionSource<bool> done = new TaskCompletionSource<bool>();
			StandInNextFrame.Run(() =>
			{
				ParseServer.SetChannel(channel, subscribe);
				done.SetResult(true);
			});
			return done.Task;
		}
	}
}
