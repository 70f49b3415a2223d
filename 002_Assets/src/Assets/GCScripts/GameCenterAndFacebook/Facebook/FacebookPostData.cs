/// <summary>
/// The content of a post to the user's Facebook feed.
/// </summary>
public class FacebookPostData
{
	// The name (title) of the post's link.
	public string PostName { get; protected set; }

	// The caption shown under the name.
	public string PostCaption { get; protected set; }

	// The description of the post's link.
	public string PostDescription { get; protected set; }

	// The URL the post links to.
	public string PostURL { get; protected set; }

	// The URL of the post's picture.
	public string PostPictureURL { get; protected set; }

	/// <summary>
	/// Creates the content of a feed post.
	/// </summary>
	public FacebookPostData(string post_name, string post_caption, string post_description, string post_url, string post_picture_url)
	{
		PostName = post_name;
		PostCaption = post_caption;
		PostDescription = post_description;
		PostURL = post_url;
		PostPictureURL = post_picture_url;
	}
}
