/*
 * Lets the player pick Facebook friends to ask for a resource. fetch_data lists the friends
 * available for that resource type. on_request_click sends one app request to every selected
 * friend, using a message keyed by the resource type and filled with the current user's name, then
 * dismisses.
 */
using System.Collections.Generic;

public class PopupFacebookRequest : PopupFacebookScrollable
{
	/// <summary>
	/// Set by show(type) before the base show fetches data; it filters the friends and selects the
	/// message.
	/// </summary>
	private PlayerResourceType m_player_resource_type = PlayerResourceType.Invalid;
	
	public void show(PlayerResourceType player_resource_type)
	{
		m_player_resource_type = player_resource_type;
		
		show();
	}

	public void on_request_click()
	{
		var ids = new List<string>(m_scrollable_base.Data.Length);

		for (int i = 0; i < m_scrollable_base.Data.Length; i++)
		{
			var widget = m_scrollable_base.Data[i] as WidgetScrollableFacebook.WidgetData;

			if (widget.IsSelected)
			{
				ids.Add(widget.Friend.Id);
			}
		}

		var message = string.Format(StringDefinitions.REQUESTS_PLAYER_RESOURCE[m_player_resource_type], GCFacebookManager.Instance.CurrentUser.Name);

		// The resource type's name is sent as the request data.
		GCFacebookManager.Instance.send_app_request(message, "Help me in BoA!", m_player_resource_type.ToString(), null, ids);

		dismiss();
	}

	protected override ISortable[] fetch_data()
	{
		if (!IsShowing)
		{
			// Returns an empty list while the popup is not showing.
			return new ISortable[0];
		}

		var friends = MonoBehaviourSingleton<SocialManager>.Instance.get_available_friends(m_player_resource_type.ToString());

		var list = new List<WidgetScrollableFacebook.WidgetData>(friends.Count);

		for (int i = 0; i < friends.Count; i++)
		{
			list.Add(new WidgetScrollableFacebook.WidgetData(friends[i]));
		}

		return list.ToArray();
	}
}
