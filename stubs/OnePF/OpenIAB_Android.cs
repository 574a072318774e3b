// Stand-in for OpenIAB's Android store names: the one the game maps its SKUs to.
namespace OnePF
{
	public static class OpenIAB_Android
	{
		public const string STORE_GOOGLE = "com.google.play";
	}
}
