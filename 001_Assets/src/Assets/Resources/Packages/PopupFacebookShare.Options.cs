public partial class PopupFacebookShare
{
	// What a pending share is about. The default value means nothing is pending.
	public struct Options
	{
	}
}
