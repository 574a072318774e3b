// Stand-in for the Facebook SDK's FBResult: the JSON answer of a call, or its error.
public class FBResult
{
	internal FBResult(string text, string error)
	{
		Text = text;
		Error = error;
	}

	/// <summary>The JSON answer; null on error.</summary>
	public string Text { get; private set; }

	/// <summary>Null on success.</summary>
	public string Error { get; private set; }
}
