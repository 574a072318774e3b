// Stand-in for the Parse SDK's ParseInstallation: this device's record on the server
// stand-in, with the push channels it is subscribed to.
using System.Collections.Generic;

namespace Parse
{
	public class ParseInstallation
	{
		private static readonly ParseInstallation s_current = new ParseInstallation();

		private ParseInstallation()
		{
		}

		public static ParseInstallation CurrentInstallation { get { return s_current; } }

		public IEnumerable<string> Channels { get { return ParseServer.Channels(); } }
	}
}
