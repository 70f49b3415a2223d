/*
 * Shows story panels when the player reaches set progression indices. Each LEVELS entry matches
 * the panel at the same position in m_displays, and repeated entries give several panels in a row.
 * int.MaxValue is checked once progression is past the final level. show_if_pending decides
 * whether the current index has an unseen story, on_show_start opens the first matching panel, and
 * advance_story steps through panels that share the index. Closing the popup saves a suppress flag
 * for the index shown.
 */
using System.Collections.Generic;
using UnityEngine;

public class PopupStoryProgression : PopupBase
{
	// XSEC
	private const string SUPPRESS_SAVE_KEY = "PopupStoryProgression::Suppress{0}";
	private static readonly List<int> LEVELS = new List<int> { 0, 0, 30, 62, 94, 126, 158, int.MaxValue };

	// Methods
	public static bool show_if_pending()
	{
		if (MonoBehaviourSingleton<PopupManager>.Instance.is_any_active() || MonoBehaviourSingleton<TutorialManager>.Instance.is_any_active())
		{
			return false;
		}

		if (!MonoBehaviourSingleton<ScreenManager>.Instance.is_active<ScreenMap>() || ScreenMap.IsLoading)
		{
			return false;
		}

		int indexToCheck = MonoBehaviourSingleton<LevelManager>.Instance.CurrentProgressionIndex;

		// Clears the saved flag of every entry above the current index, plus the last entry's
		// flag. Example: at index 40, the flags for 62, 94, 126, 158 and int.MaxValue are cleared,
		// so those stories show once they are reached.
		for (int i = 0; i < LEVELS.Count - 1; i++)
		{
			if (LEVELS[i] > indexToCheck)
			{
				SaveSystem.set_bool(string.Format(SUPPRESS_SAVE_KEY, LEVELS[i].ToString()), false);
				SaveSystem.set_bool(string.Format(SUPPRESS_SAVE_KEY, LEVELS[LEVELS.Count - 1].ToString()), false);
			}
		}

		// Past the final level, the int.MaxValue entry is checked instead of the current index.
		if (MonoBehaviourSingleton<LevelManager>.Instance.CurrentProgressionIndex > MonoBehaviourSingleton<KingdomManager>.Instance.FinalLevelIndex)
		{
			indexToCheck = int.MaxValue;
		}

		if (!LEVELS.Contains(indexToCheck))
		{
			return false;
		}

		if (SaveSystem.get_bool(string.Format(SUPPRESS_SAVE_KEY, indexToCheck.ToString()), false))
		{
			return false;
		}

		MonoBehaviourSingleton<PopupManager>.Instance.get<PopupStoryProgression>().show();
		return true;
	}

	public override bool navigate_backwards()
	{
		validate_disable_input_requests();

		// Back navigation is ignored while input is disabled; otherwise it acts like the Next
		// button.
		if (m_disable_input_requests.Count > 0)
		{
			return false;
		}

		advance_story();
		return true;
	}

	public void on_next_click()
	{
		advance_story();
	}

	protected override void on_show_start()
	{
		base.on_show_start();
		m_story_index = 0;

		if (MonoBehaviourSingleton<LevelManager>.Instance.CurrentProgressionIndex > MonoBehaviourSingleton<KingdomManager>.Instance.FinalLevelIndex)
		{
			m_story_index = LEVELS.Count - 1;
		}
		else
		{
			// FindIndex returns the first match, so index 0 starts at panel 0 of its two entries.
			m_story_index = LEVELS.FindIndex(x => { return x == MonoBehaviourSingleton<LevelManager>.Instance.CurrentProgressionIndex; });
		}

		for (int i = 0; i < m_displays.Length; i++)
		{
			NGUITools.SetActive(m_displays[i], (i == m_story_index));
		}

		update_button();
	}

	protected override void on_dismiss_start()
	{
		base.on_dismiss_start();
		// Saves the flag under the shown entry's index, the same key that show_if_pending checks.
		SaveSystem.set_bool(string.Format(SUPPRESS_SAVE_KEY, LEVELS[m_story_index].ToString()), true);
	}

	private void advance_story()
	{
		NGUITools.SetActive(m_displays[m_story_index], false);
		int nextIndex = m_story_index + 1;

		// Example at index 0: from panel 0, LEVELS[1] is also 0, so panel 1 shows; from panel 1,
		// LEVELS[2] is 30, so the popup closes.
		if (GameHelper.is_index_valid(LEVELS, nextIndex) && LEVELS[nextIndex] == MonoBehaviourSingleton<LevelManager>.Instance.CurrentProgressionIndex)
		{
			NGUITools.SetActive(m_displays[++m_story_index], true);
			update_button();
		}
		else
		{
			dismiss();
		}
	}

	private void update_button()
	{
		NGUITools.SetActive(m_button_label_end, false);
		NGUITools.SetActive(m_button_label_next, false);
		NGUITools.SetActive(m_button_label_play, false);

		int nextIndex = m_story_index + 1;

		// The last entry shows End, a following entry with the same index shows Next, and anything
		// else shows Play. Example: at index 0, panel 0 shows Next and panel 1 shows Play.
		if (nextIndex == LEVELS.Count)
		{
			NGUITools.SetActive(m_button_label_end, true);
		}
		else if (GameHelper.is_index_valid(m_displays, nextIndex) && GameHelper.is_index_valid(LEVELS, nextIndex) && LEVELS[nextIndex] == LEVELS[m_story_index])
		{
			NGUITools.SetActive(m_button_label_next, true);
		}
		else
		{
			NGUITools.SetActive(m_button_label_play, true);
		}
	}

	// Variables
	[SerializeField] private GameObject[] m_displays;
	[SerializeField] UILabel m_button_label_end;
	[SerializeField] UILabel m_button_label_next;
	[SerializeField] UILabel m_button_label_play;
	private int m_story_index;
}
