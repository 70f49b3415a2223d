// Stand-in for the Facebook Unity SDK (6.x): the answer handed to a FacebookDelegate, its JSON text or its error.
public class FBResult
{
	#region Properties

	public string Text { get; private set; }
	public string Error { get; private set; }

	#endregion

	public FBResult(string text, string error = null)
	{
		Text = text;
		Error = error;
	}
}
