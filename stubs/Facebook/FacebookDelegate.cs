// Stand-in for the Facebook SDK: the callback of FB.Login, FB.API, FB.AppRequest and FB.Feed.
namespace Facebook
{
	public delegate void FacebookDelegate(FBResult result);
}
