/*
 * Runs a two-step selection popup. Showing it labels the child buttons with kingdom types. The
 * first click sets the kingdom and relabels the buttons with level types, and the second click
 * overrides the pending level's type and dismisses. Dismissing always loads the pending level. A
 * button's index picks the kingdom definition or LevelType value at that position.
 */
using System;

using UnityEngine;

public class PopupBootstrap : PopupBase
{
	#region Member Variables
	
	[SerializeField] private Transform m_button_parent;
	[SerializeField] private UILabel m_label_description;
	
	/// <summary>
	/// Sorted direct children of m_button_parent, gathered in Awake; index i maps to kingdom
	/// definition i or LevelType value i.
	/// </summary>
	private UIButton[] m_button_list;
	private bool m_kingdom_set = false;
	
	#endregion

	#region Event Methods
	
	public void on_button_click()
	{
		for (int i = 0; i < m_button_list.Length; i++)
		{
			if (m_button_list[i] == UIButton.current)
			{
				if (!m_kingdom_set)
				{
					MonoBehaviourSingleton<KingdomManager>.Instance.set_kingdom_type(MonoBehaviourSingleton<KingdomManager>.Instance.KingdomDefinitions[i].KingdomType);
					m_kingdom_set = true;
					refresh();
				}
				else
				{
					MonoBehaviourSingleton<LevelManager>.Instance.PendingLevelDefinition.editor_override_level_type((LevelType)Enum.GetValues(typeof(LevelType)).GetValue(i));
					dismiss();
				}
				break;
			}
		}
	}
	
	#endregion
	
	#region PopupBase Methods
	
	protected override void on_show_start()
	{
		base.on_show_start();
		
		refresh();
	}
	
	
	protected override void on_dismiss_start()
	{
		base.on_dismiss_start();
		
		MonoBehaviourSingleton<LevelManager>.Instance.load_pending_level();
	}
	
	#endregion
	
	#region Helper Methods
	
	private void refresh()
	{
		m_label_description.text = m_kingdom_set ? "Level Type" : "Kingdom Type";
		
		Array level_type_array = Enum.GetValues(typeof(LevelType));
		for (int i = 0; i < m_button_list.Length; i++)
		{
			// Each button is hidden first, so only in-range ones are shown again.
			NGUITools.SetActive(m_button_list[i], false);
			
			if (m_kingdom_set)
			{
				// The last two LevelType values get no button; with five values, buttons 0 to 2
				// show. The last kingdom definition is likewise left out below.
				if (i < level_type_array.Length - 2)
				{
					NGUITools.SetActive(m_button_list[i], true);
					m_button_list[i].GetComponentInChildren<UILabel>().text = level_type_array.GetValue(i).ToString();
				}
			}
			else if (i < MonoBehaviourSingleton<KingdomManager>.Instance.KingdomDefinitions.Count - 1)
			{
				NGUITools.SetActive(m_button_list[i], true);
				m_button_list[i].GetComponentInChildren<UILabel>().text = MonoBehaviourSingleton<KingdomManager>.Instance.KingdomDefinitions[i].KingdomType.ToString();
			}
		}
	}
	
	
	protected override void Awake()
	{
		base.Awake();
		
		m_button_list = GameHelper.get_sorted_components_in_direct_children<UIButton>(m_button_parent);
	}
	#endregion
}
