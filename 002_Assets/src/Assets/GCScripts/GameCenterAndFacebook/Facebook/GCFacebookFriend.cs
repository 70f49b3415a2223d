using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Maintains a list of friends and their information.
/// </summary>
public class GCFacebookFriend
{
	// The name to use if the user didn't authorize name permissions.
	public const string DEFAULT_USER_NAME = "Unknown User";

	// Keys to look for when loading friend's data.
	protected const string ID_KEY = "id";
	protected const string UID_KEY = "uid";
	protected const string NAME_KEY = "name";
	protected const string PIC_KEY = "pic";
	protected const string PIC_SQUARE_KEY = "pic_square";
	protected const string PICTURE_KEY = "picture";
	protected const string URL_KEY = "url";
	protected const string DEFAULT_IMAGE_KEY = "is_silhouette";
	protected const string DATA_KEY = "data";

	// The cumulative app request key
	protected const string APP_REQUEST_TALLY_KEY = "data";

	// The user's Facebook ID.
	public string Id { get; protected set; }

	// The user's Facebook name.
	public string Name { get; protected set; }

	// The URL of the user's Facebook picture.
	public string PictureURL { get; protected set; }

	// Whether the user has a default profile picture.
	public bool HasDefaultPicture { get; protected set; }

	// Time this friend last played the game.
	public DateTime LastPlayedTime { get; protected set; }

	// List of Facebook IDs for the friends this friend invited to the game.
	public List<string> FriendsInvited { get; protected set; }

	// The total number of app requests this user has sent, keyed by request type.
	public Dictionary<string, int> TotalAppRequestsSent { get; protected set; }

	// The number of app requests this user has sent within the last rank period
	// (i.e. last month, day, etc.), keyed by the request type.
	public Dictionary<string, int> RecentAppRequestsSent { get; protected set; }

	// The total number of app requests this user has accepted, keyed by request type.
	public Dictionary<string, int> TotalAppRequestsAccepted { get; protected set; }

	// The number of app requests this user has acccepted within the last rank period
	// (i.e. last month, day, etc.), keyed by the request type.
	public Dictionary<string, int> RecentAppRequestsAccepted { get; protected set; }

	// The source of the user's picture.
	private Texture2D m_picture;

	/// <summary>
	/// Creates a friend from a hashtable of user data.
	/// </summary>
	/// <param name="user">Hashtable containing user data.</param>
	public GCFacebookFriend(Hashtable user)
	{
		load_user(user);
	}

	// Whether the user's picture has been loaded.
	public bool PictureLoaded
	{
		get
		{
			// Default Texture2D objects are used for failed picture loads, so if the
			// user's picture isn't the default picture, has successfully been loaded.
			return m_picture != GCFacebookManager.Instance.DefaultUserImage;
		}
	}

	// Loader for the user's profile picture.
	public WWW Loader { get; set; }

	// Member for the user's picture.
	public Texture2D Picture
	{
		get
		{
			return m_picture;
		}
		set
		{
			m_picture = value;

			// Notify listeners of the update.
			if (on_picture_updated_event != null)
			{
				on_picture_updated_event(m_picture);
			}
		}
	}

	// Triggered when the user's picture is downloaded and available.
	public event Action<Texture2D> on_picture_updated_event;

	/// <summary>
	/// Loads user data from a hashtable.
	/// </summary>
	/// <param name="user">Hashtable containing user data.</param>
	public void load_user(Hashtable user)
	{
		// Nothing to do if no user data provided.
		if (user == null)
		{
			return;
		}

		// Look for ID or UID.
		if (user.ContainsKey(ID_KEY))
		{
			Id = user[ID_KEY] as string;
		}
		if (user.ContainsKey(UID_KEY))
		{
			Id = user[UID_KEY] as string;
		}

		// Store the user's name.
		if (user.ContainsKey(NAME_KEY))
		{
			Name = user[NAME_KEY] as string;
		}
		else
		{
			Name = DEFAULT_USER_NAME;
		}

		// Look for profile picture URLs.
		string picture_url = string.Empty;
		if (user.ContainsKey(PIC_KEY))
		{
			picture_url = user[PIC_KEY] as string;
		}
		if (user.ContainsKey(PIC_SQUARE_KEY))
		{
			picture_url = user[PIC_SQUARE_KEY] as string;
		}
		if (user.ContainsKey(PICTURE_KEY))
		{
			// Since there are multiple profile picture formats, Hashtables might
			// contain another Hashtable, so check for that.
			Hashtable picture = user[PICTURE_KEY] as Hashtable;

			if (picture == null)
			{
				// If it's not a Hashtable, it must just be the picture URL.
				picture_url = user[PICTURE_KEY] as string;
			}
			else if (picture != null && picture.ContainsKey(DATA_KEY))
			{
				picture = picture[DATA_KEY] as Hashtable;

				// If it does contain a picture Hashtable, we need to check if it has data.
				if (picture != null)
				{
					// Load the picture URL if available.
					if (picture.ContainsKey(URL_KEY))
					{
						picture_url = picture[URL_KEY] as string;
					}

					if (picture.ContainsKey(DEFAULT_IMAGE_KEY))
					{
						HasDefaultPicture = (bool)picture[DEFAULT_IMAGE_KEY];
					}
				}
			}
		}

		// Reset the last played time.
		LastPlayedTime = new DateTime();

		// Reset the friends invited list.
		FriendsInvited = new List<string>();

		// Reset the app request hashtables.
		TotalAppRequestsSent = new Dictionary<string, int>();
		RecentAppRequestsSent = new Dictionary<string, int>();
		TotalAppRequestsAccepted = new Dictionary<string, int>();
		RecentAppRequestsAccepted = new Dictionary<string, int>();

		// Store the picture URL.
		if (!string.IsNullOrEmpty(picture_url))
		{
			PictureURL = picture_url;
		}

		// Use the default image while the user's is loading.
		m_picture = GCFacebookManager.Instance.DefaultUserImage;
	}

	/// <summary>
	/// Loads the user's Player data from a hashtable.
	/// </summary>
	/// <param name="user_data">Hashtable containing user data.</param>
	public void load_user_data(Hashtable user_data)
	{
		// Get the last played time.
		if (user_data.ContainsKey(GCCloudDataHandler.UserDataTypes.LastPlayedTime.ToString()))
		{
			try
			{
				// Calculate time from the Unix timestamp.
				System.DateTime base_time = new System.DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc);
				int stored_time = System.Convert.ToInt32(user_data[GCCloudDataHandler.UserDataTypes.LastPlayedTime.ToString()]);
				LastPlayedTime = base_time + TimeSpan.FromSeconds(stored_time);
			}
			catch
			{
				LastPlayedTime = new DateTime();
			}
		}
		else
		{
			LastPlayedTime = new DateTime();
		}

		// Get the friends this user has invited.
		FriendsInvited = new List<string>();
		if (user_data.ContainsKey(GCCloudDataHandler.UserDataTypes.FriendsInvited.ToString()))
		{
			ArrayList friends = user_data[GCCloudDataHandler.UserDataTypes.FriendsInvited.ToString()] as ArrayList;

			if (friends != null)
			{
				foreach (string friend in friends)
				{
					// Should never happen, but don't store duplicates if they do.
					if (!FriendsInvited.Contains(friend))
					{
						FriendsInvited.Add(friend);
					}
				}
			}
		}

		// Store the app requests sent and accepted.
		TotalAppRequestsAccepted = parse_app_request_total(user_data[GCCloudDataHandler.UserDataTypes.TotalAppRequestsAccepted.ToString()] as Hashtable);
		TotalAppRequestsSent = parse_app_request_total(user_data[GCCloudDataHandler.UserDataTypes.TotalAppRequestsSent.ToString()] as Hashtable);
		RecentAppRequestsAccepted = parse_app_request_total(user_data[GCCloudDataHandler.UserDataTypes.RecentAppRequestsAccepted.ToString()] as Hashtable);
		RecentAppRequestsSent = parse_app_request_total(user_data[GCCloudDataHandler.UserDataTypes.RecentAppRequestsSent.ToString()] as Hashtable);
	}

	/// <summary>
	/// Parses a dictionary of app request totals keyed by request type, storing a sum
	/// of all requests under "data".
	/// </summary>
	/// <returns>The parsed app request total.</returns>
	private Dictionary<string, int> parse_app_request_total(Hashtable request_data)
	{
		Dictionary<string, int> parsed_total = new System.Collections.Generic.Dictionary<string, int>();
		parsed_total[APP_REQUEST_TALLY_KEY] = 0;

		// Nothing to do if there is no data.
		if (request_data == null)
		{
			return parsed_total;
		}

		// Parse all the keys as request types.
		foreach (string request_key in request_data.Keys)
		{
			// Add this request type to the total sum.
			int amount;

			try
			{
				amount = Convert.ToInt32(request_data[request_key]);
			}
			catch
			{
				amount = 0;
			}

			parsed_total[request_key] = amount;

			// Add to existing total.
			parsed_total[APP_REQUEST_TALLY_KEY] += amount;
		}

		return parsed_total;
	}

	/// <summary>
	/// Fails the picture load.
	/// </summary>
	/// <param name="reason">Reason for failing to load the picture.</param>
	public void fail_picture_load(string reason)
	{
		// Notify listeners of the failure.
		if (on_picture_load_failed_event != null)
		{
			on_picture_load_failed_event(reason);
		}
	}

	// Triggered when the user's picture failed to load.
	public event Action<string> on_picture_load_failed_event;

	/// <summary>
	/// Provides a string representation of this object.
	/// </summary>
	/// <returns>A string representation of this object.</returns>
	override public string ToString()
	{
		return string.Format("[GCFacebookFriend: Id={0}, Name={1}, PictureURL={2}, HasDefaultPicture={3}, Loader={4}, Picture={5}]", Id, Name, PictureURL, HasDefaultPicture, Loader, Picture);
	}
}
