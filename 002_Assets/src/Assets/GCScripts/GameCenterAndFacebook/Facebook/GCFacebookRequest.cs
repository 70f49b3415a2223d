using System.Collections;

/// <summary>
/// An app request the user received, as /me/apprequests lists it.
/// </summary>
public class GCFacebookRequest
{
	// Keys to look for when loading the request.
	protected const string ID_KEY = "id";
	protected const string MESSAGE_KEY = "message";
	protected const string DATA_KEY = "data";
	protected const string FROM_KEY = "from";

	// The request's Facebook ID.
	public string RequestId { get; protected set; }

	// The message the sender wrote.
	public string Message { get; protected set; }

	// The Facebook ID of the friend who sent the request.
	public string FriendUID { get; protected set; }

	// The friend who sent the request.
	public GCFacebookFriend Friend { get; protected set; }

	// The data the sender attached to the request (decoded from its JSON).
	public Hashtable Data { get; protected set; }

	// The type of the request, which the sender stored in the data.
	public string RequestType { get; protected set; }

	/// <summary>
	/// Creates a request from a hashtable of request data.
	/// </summary>
	/// <param name="request">Hashtable containing the request data.</param>
	public GCFacebookRequest(Hashtable request)
	{
		load_request(request);
	}

	/// <summary>
	/// Loads the request from a hashtable.
	/// </summary>
	/// <param name="request">Hashtable containing the request data.</param>
	public void load_request(Hashtable request)
	{
		Data = new Hashtable();
		RequestType = GCFacebookManager.DEFAULT_APP_REQUEST_TYPE;

		// Nothing to do if no request data provided.
		if (request == null)
		{
			return;
		}

		if (request.ContainsKey(ID_KEY))
		{
			RequestId = request[ID_KEY] as string;
		}

		if (request.ContainsKey(MESSAGE_KEY))
		{
			Message = request[MESSAGE_KEY] as string;
		}

		// The data is the JSON string the sender attached; the request type is kept in it.
		if (request.ContainsKey(DATA_KEY))
		{
			string json = request[DATA_KEY] as string;
			Hashtable data = string.IsNullOrEmpty(json) ? null : MiniJsonExtensions.hash_table_from_json(json);

			if (data != null)
			{
				Data = data;
			}
		}

		if (Data.ContainsKey(GCFacebookManager.APP_REQUEST_TYPE_KEY))
		{
			RequestType = Data[GCFacebookManager.APP_REQUEST_TYPE_KEY] as string;
		}

		// The sender is a user hashtable, or a list holding one.
		Hashtable from = request[FROM_KEY] as Hashtable;
		ArrayList from_list = request[FROM_KEY] as ArrayList;

		if (from == null && from_list != null && from_list.Count > 0)
		{
			from = from_list[0] as Hashtable;
		}

		if (from == null)
		{
			return;
		}

		// Use the friend already known, otherwise build one from the sender's data.
		Friend = new GCFacebookFriend(from);
		FriendUID = Friend.Id;

		GCFacebookFriend known_friend = GCFacebookManager.Instance.get_friend(FriendUID);
		if (known_friend != null)
		{
			Friend = known_friend;
		}
	}
}
