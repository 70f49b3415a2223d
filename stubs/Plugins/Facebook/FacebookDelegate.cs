// Stand-in for the Facebook Unity SDK (6.x): the delegates and the HTTP method enum of its Facebook namespace.
// GCFacebookManager imports the namespace; FB and FBResult live in the global namespace, as in the SDK.
namespace Facebook
{
	public delegate void FacebookDelegate(FBResult result);

	public delegate void InitDelegate();

	public delegate void HideUnityDelegate(bool is_game_shown);

	public enum HttpMethod
	{
		GET,
		DELETE,
	}
}
