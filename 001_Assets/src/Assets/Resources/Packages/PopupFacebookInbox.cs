/*
 * Accepts the selected inbox requests and builds the list the inbox shows. Types containing
 * "Agreement" answer this player's asks: unlock-level ones register the friend, lives ones are
 * counted. Other types are asks, so sender ids are grouped by resource type and one agreement is
 * sent back per type. Selected requests are then deleted, lives granted, and the popup dismissed
 * after the flyoff delay.
 */
using System.Collections.Generic;
using UnityEngine;

public class PopupFacebookInbox : PopupFacebookScrollable
{
	private const string AGREEMENT = "Agreement";

	public void on_accept_click()
	{
		var resource_ids   = new Dictionary<PlayerResourceType, List<string>>(m_scrollable_base.Data.Length);
		var friend_request = new List<GCFacebookRequest>                     (m_scrollable_base.Data.Length);
		
		int lives_accepted = 0;

		for (int i = 0; i < m_scrollable_base.Data.Length; i++)
		{
			var widget = m_scrollable_base.Data[i] as WidgetScrollableFacebook.WidgetData;

			if (!widget.IsSelected)
			{
				continue;
			}

			friend_request.Add(widget.Request);

			PlayerResourceType resource_type = PlayerResourceType.Invalid;

			if (widget.Request.RequestType.Contains(AGREEMENT))
			{
				// The prefix is stripped before lookup, so "AgreementLives" is looked up as
				// "Lives".
				resource_type = MonoBehaviourSingleton<PlayerResourceManager>.Instance.get_player_resource_type(widget.Request.RequestType.Replace(AGREEMENT, string.Empty));

				if (resource_type == PlayerResourceType.UnlockLevel)
				{
					MonoBehaviourSingleton<SocialManager>.Instance.add_unlock_friend(widget.Friend);
				}
				else if (resource_type == PlayerResourceType.Lives)
				{
					lives_accepted++;
				}
			}
			else
			{
				resource_type = MonoBehaviourSingleton<PlayerResourceManager>.Instance.get_player_resource_type(widget.Request.RequestType);

				List<string> list = null;

				// One list per resource type lets one request reach every friend who asked for
				// that type.
				if (!resource_ids.TryGetValue(resource_type, out list))
				{
					list = new List<string>(m_scrollable_base.Data.Length);

					resource_ids[resource_type] = list;
				}

				list.Add(widget.Friend.Id);
			}
		}

		// send the agreements
		foreach (var kvp in resource_ids)
		{
			var message = string.Format(StringDefinitions.AGREEMENTS_PLAYER_RESOURCE[kvp.Key], GCFacebookManager.Instance.CurrentUser.Name);

			// The type sent is "Agreement" plus the enum name, the form the Contains check
			// recognises.
			GCFacebookManager.Instance.send_app_request(message, "Help me in BoA!", AGREEMENT + kvp.Key.ToString(), null, kvp.Value);
		}
		
		// Every selected request is deleted, agreement or ask.
		GCFacebookManager.Instance.delete_app_request(friend_request, false);

		float flyoff_delay = 0.0f;

		// if lives_accepted is greater than 0, it means we need to reward the lives that's accepted
		if (lives_accepted > 0)
		{
			disable_input(this);

			// Capped at the maximum, so 7 accepted with a maximum of 5 grants 5.
			lives_accepted = Mathf.Min(lives_accepted, MonoBehaviourSingleton<PlayerResourceManager>.Instance.get_amount_max(PlayerResourceType.Lives));

			MonoBehaviourSingleton<PlayerResourceManager>.Instance.add_amount(PlayerResourceType.Lives, lives_accepted, PlayerResourceSource.Facebook);
			
			flyoff_delay = MonoBehaviourSingleton<FlyoffManager>.Instance.show_popup_resource_flyoffs(this, PlayerResourceType.Lives, lives_accepted, 0.0f, m_button_accept.transform);
		}

		// With no lives accepted the delay stays 0.
		GameHelper.wait_to_call(this, dismiss, flyoff_delay);
	}

	protected override ISortable[] fetch_data()
	{
		if (!IsShowing)
		{
			return new ISortable[0];
		}
		
		List<WidgetScrollableFacebook.WidgetData> list = new List<WidgetScrollableFacebook.WidgetData>(GCFacebookManager.Instance.Requests.Count);
		
		for (int i = 0; i < GCFacebookManager.Instance.Requests.Count; i++)
		{
			GCFacebookRequest request = GCFacebookManager.Instance.Requests[i];

			// Stripping the prefix lets both asks and agreements pass the same type check.
			PlayerResourceType type = MonoBehaviourSingleton<PlayerResourceManager>.Instance.get_player_resource_type(request.RequestType.Replace(AGREEMENT, string.Empty));

			if (type != PlayerResourceType.Invalid)
			{
				list.Add(new WidgetScrollableFacebook.WidgetData(request));
			}
		}
		
		return list.ToArray();
	}
}
