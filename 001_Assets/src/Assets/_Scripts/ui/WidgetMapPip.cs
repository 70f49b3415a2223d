/*
 * Displays one level on the map as a pip and handles taps on it. populate binds a level definition
 * and calls refresh. refresh picks the active, completed or inactive button and lock visuals by
 * comparing the level index with the current progression. on_click runs a chain of checks (locked,
 * timed lock, lives, pending level) and shows the first popup that applies, opening the
 * level-ready popup only when all pass.
 */
using UnityEngine;

public class WidgetMapPip : MonoBehaviour 
{
	#region Properties
	[SerializeField] private WidgetObjectiveIcon m_widget_objective_icon;
	[SerializeField] private WidgetScoreTier m_widget_score_tier;
	[SerializeField] private UIButton m_button_active;
	[SerializeField] private UIButton m_button_completed;
	[SerializeField] private UIButton m_button_inactive;
	[SerializeField] private UILabel m_label_level;
	[SerializeField] private GameObject m_display_level;
	[SerializeField] private GameObject m_display_locked;
	[SerializeField] private GameObject m_display_unlocked;
	/// <summary>
	/// Stored as 0..100 for the inspector slider; BezierValue exposes it as 0..1.
	/// </summary>
	[SerializeField][Range(0.0f, 100.0f)] private float m_bezier_value;
	
	private LevelDefinition m_level_definition;
	#endregion
	
	#region Methods
	public void on_click()
	{
		if (m_level_definition == null)
			return;
		
		// Levels beyond the current progression only show an unlock message.
		if (m_level_definition.Index > LevelManager.Instance.CurrentProgressionIndex)
		{
			PopupManager.Instance.get<PopupGenericMessage>().show(string.Empty, 
				string.Format("Unlocks at Level {0}", m_level_definition.DisplayIndex));
			
			return;
		}
		
		// The checks below read LevelLock and PendingLevel after prep_level has run on this
		// definition.
		LevelManager.Instance.prep_level(m_level_definition);
		
		// A lock always stops the click; the unlock popup appears only while time remains.
		if (LevelManager.Instance.LevelLock != null)
		{
			if (LevelManager.Instance.LevelLock.TimeRemainingSeconds > 0.0f)
			{
				PopupManager.Instance.get<PopupUnlockLevel>().show();
			}
			
			return;
		}
		
		// Without a life, a pending lives-max offer is shown if there is one, otherwise the lives
		// popup.
		if (PlayerResourceManager.Instance.has_amount(PlayerResourceType.Lives, 1) == false)
		{
			PopupLivesMaxIAP.check_status();

			if (PopupLivesMaxIAP.show_if_pending() == false)
			{
				PopupManager.Instance.get<PopupLives>().show();
			}

			return;
		}

		if (LevelManager.Instance.PendingLevel == null)
		{				
			PopupManager.Instance.get<PopupGenericMessage>().show("Error", 
				string.Format("Invalid data:\n\n{0}", m_level_definition.ToString()));
			
			return;
		}
		
		PopupManager.Instance.get<PopupLevelReady>().show();
	}

	public void populate(LevelDefinition level_definition)
	{
		// Null or invalid-resource levels hide the pip.
		if (level_definition == null || level_definition.ResourceID.IsValid == false)
		{
			NGUITools.SetActive(this, false);
			return;
		}
		
		NGUITools.SetActive(this, true);		
		m_level_definition = level_definition;
		// N0 formats with group separators and no decimals, e.g. 1234 as "1,234" in English
		// cultures.
		m_label_level.text = m_level_definition.DisplayIndex.ToString("N0");

		if (m_widget_objective_icon != null)
		{
			m_widget_objective_icon.populate(m_level_definition.LevelType);
		}

		if (m_widget_score_tier != null)
		{
			if (LevelManager.Instance.CurrentProgressionIndex > m_level_definition.Index)
			{
				NGUITools.SetActive(m_widget_score_tier, true);
				m_widget_score_tier.populate(m_level_definition.ScoreTier, false);
			}
			else
			{
				NGUITools.SetActive(m_widget_score_tier, false);
			}
		}

		refresh();				
	}

	public void refresh()
	{
		if (m_level_definition == null)
			return;

		// Completed levels with no stored score pull it from the leaderboard, but only once it has
		// loaded.
		if (LevelManager.Instance.CurrentProgressionIndex > m_level_definition.Index &&
			m_level_definition.Score == 0 && 
				SocialManager.Instance.IsLeaderboardLoaded == true)
		{
			m_level_definition.update_score_from_leaderboard();
		}

		// Exactly one button shows: at progression 5, level 5 is active, level 3 completed and
		// level 8 inactive.
		NGUITools.SetActive(m_button_active, LevelManager.Instance.CurrentProgressionIndex == m_level_definition.Index);
		NGUITools.SetActive(m_button_completed, LevelManager.Instance.CurrentProgressionIndex > m_level_definition.Index);
		NGUITools.SetActive(m_button_inactive, LevelManager.Instance.CurrentProgressionIndex < m_level_definition.Index);
		NGUITools.SetActive(m_display_level, m_level_definition.LevelType != LevelType.UnlockLevel);
		// Unlock levels show the lock up to and including the current progression, and the
		// unlocked display once passed.
		NGUITools.SetActive(m_display_locked, 
			m_level_definition.LevelType == LevelType.UnlockLevel && 
				LevelManager.Instance.CurrentProgressionIndex <= m_level_definition.Index);
		
		NGUITools.SetActive(m_display_unlocked, 
			m_level_definition.LevelType == LevelType.UnlockLevel && 
				LevelManager.Instance.CurrentProgressionIndex > m_level_definition.Index);

		// The level just played gets its score tier highlighted.
		bool highlight = m_level_definition == LevelManager.Instance.PreviousLevelDefinition;

		if (m_widget_score_tier != null)
		{
			if (LevelManager.Instance.CurrentProgressionIndex > m_level_definition.Index)
			{
				NGUITools.SetActive(m_widget_score_tier, true);
				m_widget_score_tier.populate(m_level_definition.ScoreTier, highlight);
			}
			else
			{
				NGUITools.SetActive(m_widget_score_tier, false);
			}
		}
	}
	#endregion
	
	#region Properties
	public float BezierValue { get { return m_bezier_value / 100.0f; } 
		set 
		{
			// Writes only in the editor outside play mode; e.g. setting 0.25 stores 25.
			if (Application.isPlaying == true || Application.isEditor == false)
				return;
			
			m_bezier_value = value * 100.0f;
		} 
	}	
	#endregion	
}
