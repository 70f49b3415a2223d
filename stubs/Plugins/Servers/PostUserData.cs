// Stand-in for the studio's cloud-data client: the posts GCFacebookManager hands to GCCloudDataHandler.post_user_data
// (app requests sent, app requests accepted). Each post carries what it adds to the user's server record;
// GCCloudDataHandler applies it to the records it keeps in memory and then raises OnFinished with the post,
// its ServerCode set. MaxRetries is kept: the in-memory server never fails, so no post is retried.
using System;
using System.Collections.Generic;

public abstract class PostUserData
{
	#region Events

	public event Action<object> OnFinished;

	#endregion

	#region Properties

	public int MaxRetries { get; set; }
	public ServerResponseCode ServerCode { get; private set; }

	internal string UserId { get; private set; }
	protected string RequestType { get; private set; }

	#endregion

	protected PostUserData(string user_id, string request_type)
	{
		if (string.IsNullOrEmpty(user_id)) {
			throw new ArgumentException("PostUserData: Empty user id");
		}

		UserId = user_id;
		RequestType = request_type;
		ServerCode = ServerResponseCode.None;
	}

	#region GCCloudDataHandler

	internal abstract void apply(GCCloudDataHandler.UserRecord record, DateTime now);

	internal void finish(ServerResponseCode server_code)
	{
		ServerCode = server_code;

		if (OnFinished != null) {
			OnFinished(this);
		}
	}

	#endregion
}

public class PostAppRequestSentData : PostUserData
{
	private string m_request_id;
	private List<string> m_friend_ids;

	public PostAppRequestSentData(string user_id, string request_id, string request_type, List<string> friend_ids)
		: base(user_id, request_type)
	{
		m_request_id = request_id;
		m_friend_ids = new List<string>(friend_ids);
	}

	internal override void apply(GCCloudDataHandler.UserRecord record, DateTime now)
	{
		record.add_requests_sent(RequestType, m_friend_ids.Count, now);

		if (RequestType == GCFacebookManager.APP_INVITE_REQUEST_TYPE) {
			record.add_friends_invited(m_friend_ids);
		}
	}
}

public class PostAppRequestAcceptedData : PostUserData
{
	private List<string> m_request_ids;

	public PostAppRequestAcceptedData(string user_id, string request_type, List<string> request_ids)
		: base(user_id, request_type)
	{
		m_request_ids = new List<string>(request_ids);
	}

	internal override void apply(GCCloudDataHandler.UserRecord record, DateTime now)
	{
		record.add_requests_accepted(RequestType, m_request_ids.Count, now);
	}
}
