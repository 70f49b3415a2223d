/*
 * Shows or hides a target object depending on whether the current progression index is within a
 * level range, and can also move it under a destination transform once revealed. It runs each time
 * the component is enabled.
 */
using UnityEngine;

public class WidgetLevelRequirement : MonoBehaviour 
{
	#region Properties
	[SerializeField] private GameObject m_target;
	[SerializeField] private Transform m_destination;
	[SerializeField] private int m_level_min;
	[SerializeField] private int m_level_max;
	[SerializeField] private bool m_control_visibility = true;
	#endregion	
	
	#region Methods
	public void refresh()
	{
		bool reveal = false;
		
		// Without a valid max level, always reveal.
		if (m_level_max < m_level_min || m_level_max <= 0)
		{
			reveal = true;
		}
		// Check both min and max.
		else 
		{
			reveal = LevelManager.Instance.CurrentProgressionIndex >= m_level_min && 
					LevelManager.Instance.CurrentProgressionIndex <= m_level_max;
		}
		
		if (m_control_visibility == true)
		{
			NGUITools.SetActive(m_target, reveal);
		}

		// Reparenting happens even when m_control_visibility is false, and only while revealed.
		if (m_destination != null && reveal == true)
		{
			m_target.transform.parent 		= m_destination;
			m_target.transform.localPosition = Vector3.zero;
		}
	}	
	#endregion
	
	#region Mono
	void OnEnable() { refresh(); }	
	#endregion
}
