/*
 * Shows one friend's name, an optional score and a picture in a UI row, and hides the row when the
 * friend is null. The picture is assigned at once; if it isn't loaded yet, a load is requested and
 * a coroutine checks each fixed update until it arrives. Once display_highest_leaderboard has set
 * a level, each leaderboard-loaded event fetches the friend for that level's index again and
 * repopulates the row. The event subscription is made in Awake and removed in OnDestroy.
 */
using UnityEngine;
using System;
using System.Collections;

public class WidgetFacebookFriend : MonoBehaviour 
{
	#region Properties
    [SerializeField] private UILabel m_label_name;
    [SerializeField] private UILabel m_label_score;
    [SerializeField] private UITexture m_texture_picture;

	private LevelDefinition m_level_definition;
	private GCFacebookFriend m_friend;
	#endregion
	
	#region Methods
	public void populate(GCFacebookFriend friend, int score)
	{
		populate(friend);

		if (m_label_score != null)
		{
			// "N0" adds group separators and drops decimals, so 1234567 shows as "1,234,567" under
			// an English culture.
			m_label_score.text = score.ToString("N0");
		}
	}

	public void populate(GCFacebookFriend friend)
	{
		m_friend = friend;
		
		if (m_friend == null)
		{
			NGUITools.SetActive(gameObject, false);
			return;
		}
		
		NGUITools.SetActive(gameObject, true);
		
		if (m_label_name != null)
		{
			m_label_name.text = m_friend.Name;
		}
		
		if (m_texture_picture != null)
		{
			m_texture_picture.mainTexture = m_friend.Picture;
			
			if (m_friend.PictureLoaded == false)
			{				
				GCFacebookManager.Instance.load_friend_picture(m_friend);

				// Unity refuses to start a coroutine on an inactive object, so an inactive row
				// keeps whatever picture was assigned above until populate runs again.
				if (gameObject.activeInHierarchy == true)
				{
					StartCoroutine(picture_coroutine());
				}
			}
		}
	}

	public void display_highest_leaderboard(LevelDefinition level_definition)
	{
		m_level_definition = level_definition;		
		refresh_leaderboard();
	}

	public void refresh_leaderboard()
	{
		if (m_level_definition == null)
			return;
		
		populate(MonoBehaviourSingleton<SocialManager>.Instance.get_friend_for_progression_index(m_level_definition.Index));
	}
	#endregion

	#region Events
	private void on_leaderboard_data_loaded_listener()
	{
		refresh_leaderboard();
	}
	#endregion

	#region Coroutines
	private IEnumerator picture_coroutine()
	{
		while (m_friend.PictureLoaded == false)
		{
			yield return new WaitForFixedUpdate();
		}
		
		m_texture_picture.mainTexture = m_friend.Picture;
	}
	#endregion
	
	#region Mono
	void OnDestroy()
	{
		GCLeaderboards.s_leaderboard_data_loaded_event -= on_leaderboard_data_loaded_listener;
	}

	void Awake()
	{
		GCLeaderboards.s_leaderboard_data_loaded_event += on_leaderboard_data_loaded_listener;
	}	

	#endregion
}
