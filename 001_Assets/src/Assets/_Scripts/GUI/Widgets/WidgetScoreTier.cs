/*
 * Shows the icon for one score tier. populate stores the tier, activates the display of each
 * definition matching it and deactivates the others. When animate is set, it plays the matched
 * icon's tweens and then every tween under this object. Both tween arrays are looked up once on
 * first use and cached.
 */
using UnityEngine;

public class WidgetScoreTier : MonoBehaviour
{
	[System.Serializable]
	private class ScoreIconDefinition
	{
		[SerializeField] private GameObject m_display											= null;
		[SerializeField] private ScoreTier m_score_tier											= ScoreTier.Invalid;
		
		private UITweener[] m_tweens															= null;

		public ScoreTier ScoreTier
		{
			get { return m_score_tier; }
		}

		public GameObject Display
		{
			get { return m_display; }
		}

		public UITweener[] Tweens
		{
			get
			{
				if(m_tweens == null)
				{
					// Cached on first access, so tweens added under the display later are not
					// picked up.
					m_tweens = m_display.GetComponentsInChildren<UITweener>();
				}
				return m_tweens;
			}
		}
	}

	#region Exposed to Inspector
	[SerializeField] private ScoreIconDefinition[] m_definitions							= null;
	#endregion
	
	#region Member Variables
	private UITweener[] m_tweens															= null;
	#endregion

	#region Properties
	public ScoreTier ScoreTier
	{
		get; private set;
	}
	#endregion

	#region Interface
	public void populate(ScoreTier score_tier, bool animate)
	{
		ScoreTier = score_tier;
		
		for(int i = 0 ; i < m_definitions.Length; i++)
		{
			if(m_definitions[i].ScoreTier == score_tier)
			{
				NGUITools.SetActive(m_definitions[i].Display, true);
				
				if(animate)
				{
					UIHelper.play_tweens(m_definitions[i].Tweens, true, true);
				}
			}
			else
			{
				NGUITools.SetActive(m_definitions[i].Display, false);
			}
		}
				
		if(m_tweens == null)
		{
			// Without includeInactive, this skips inactive objects, so the cache holds only tweens
			// active during the first populate.
			m_tweens = GetComponentsInChildren<UITweener>();
		}
		
		if(animate)
		{
			UIHelper.play_tweens(m_tweens, true, true);
		}
	}
	#endregion
}
