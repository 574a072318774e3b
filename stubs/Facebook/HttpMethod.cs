// Stand-in for the Facebook SDK: the HTTP method of an FB.API call.
namespace Facebook
{
	public enum HttpMethod
	{
		GET,
		DELETE,
	}
}
