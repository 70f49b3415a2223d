/*
 * Shows a Facebook friend or request as a toggleable row. WidgetData wraps the friend and computes
 * a SortWeight from request history and last play time. Friend rows start selected only when that
 * weight exceeds an A/B threshold, and request rows start unselected. populate sets the portrait
 * and requests a missing picture, polling until it loads if the row is active; refresh then writes
 * the text and pushes the selection into the toggle. Selection is held both on WidgetData and on
 * the toggle, kept in step by the IsSelected setter and on_widget_toggle.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class WidgetScrollableFacebook : WidgetScrollable
{
	public class WidgetData : ISortable
	{
		public WidgetData(GCFacebookFriend friend)
		{
			Friend = friend;
			
			compute_sort_weight();
			// Strictly greater: a weight equal to the threshold stays unselected.
			IsSelected = SortWeight > ABVariables.FACEBOOK_SOCIAL_SCORE_PRESELECTION.Value;
		}
		
		public WidgetData(GCFacebookRequest request)
		{
			Friend = request.Friend;
			
			compute_sort_weight();
			
			Request = request;
			IsSelected = false;
		}
		
		#region Properties
		public GCFacebookFriend Friend
		{
			get; private set;
		}
		
		public GCFacebookRequest Request
		{
			get; private set;
		}
		
		public int SortWeight
		{
			get; private set;
		}
		
		public bool IsSelected
		{
			get; set;
		}
		
		public string DisplayName
		{
			get { return Friend != null ? Friend.Name : string.Empty; }
		}
		
		public string ObjectName
		{
			get { return Friend != null ? Friend.Name : string.Empty; }
		}
		#endregion
		
		#region Virtuals
		public override string ToString()
		{		
			// Used as the row text: the friend's name, or the request message for request rows.
			return Request == null ? Friend.Name : Request.Message;
		}
		#endregion
		
		#region Internal Logic
		private void compute_sort_weight()
		{
			if(Friend == null)
			{
				return;
			}
			
			// Missing request lists count as zero.
			int accepted_total = Friend.TotalAppRequestsAccepted != null ? Friend.TotalAppRequestsAccepted.Count : 0;
			int accepted_recent = Friend.RecentAppRequestsAccepted != null ? Friend.RecentAppRequestsAccepted.Count : 0;
			int sent_total = Friend.RecentAppRequestsSent != null ? Friend.RecentAppRequestsSent.Count : 0;
			float last_played_days = (float)(Main.LastConfirmedDate - Friend.LastPlayedTime).TotalDays;
			
			// Recent accepts count fully and older accepts and sends grow slowly. The play-time
			// term is 7.2 at 0 days, 0 near 16.8 days, and 3.2 from 28 days on. With 2 recent, 10
			// total accepted, 5 sent and 14 days: 2 + 8^0.32 (1.95) + 5^0.4 (1.90) +
			// (0.5-0.6)^2*20 (0.2) gives 6.05, which rounds to 6.
			SortWeight = Mathf.RoundToInt(accepted_recent + Mathf.Pow(accepted_total - accepted_recent, 0.32f) + Mathf.Pow(sent_total, 0.4f) + Mathf.Pow(Mathf.Min(1f, ((last_played_days/28f))) - 0.6f, 2f) * 20f);
		}
		#endregion
	}
	
	#region Exposed to Inspector
	[SerializeField] private UIToggle m_toggle					= null;
	
	[SerializeField] private UILabel m_lable_message			= null;
	[SerializeField] private UITexture m_texture_portrait		= null;
	#endregion
	
	#region Member Variables
	private WidgetData m_data = null;
	#endregion
	
	#region Properties
	public override ISortable Data
	{
		get { return m_data; }
	}
	
	public bool IsSelected
	{
		get
		{
			return m_toggle.value;
		}
		
		set
		{
			m_data.IsSelected = value;
			m_toggle.value = value;
		}
	}
	#endregion
	
	#region Interface
	public override void populate(object data)
	{
		m_data = data as WidgetData;
		
		if(m_data == null)
		{
			NGUITools.SetActive(gameObject, false);
			return;
		}
		
		if(m_data.Friend != null)
		{
			m_texture_portrait.mainTexture = m_data.Friend.Picture;
			
			if(!m_data.Friend.PictureLoaded)
			{
				GCFacebookManager.Instance.load_friend_picture(m_data.Friend);
				
				// Unity only runs coroutines on active objects, so an inactive row keeps the
				// current texture until populate runs again.
				if(gameObject.activeInHierarchy)
				{
					StartCoroutine(picture_coroutine());
				}
			}
		}
		
		refresh();
	}
	
	public override void refresh()
	{
		if(m_data == null)
		{
			return;
		}

		m_lable_message.text = m_data.ToString();
		// The setter writes both the data and the toggle.
		IsSelected = m_data.IsSelected;
	}
	
	public void on_widget_toggle()
	{
		// Copies the toggle's new state back into the data after the player taps it.
		m_data.IsSelected = m_toggle.value;
	}
	#endregion
	
	#region Internal Logic
	private IEnumerator picture_coroutine()
	{
		while(!m_data.Friend.PictureLoaded)
		{
			// Polls once per physics step until the picture is marked loaded.
			yield return new WaitForFixedUpdate();
		}
		
		m_texture_portrait.mainTexture = m_data.Friend.Picture;
	}
	#endregion
}
