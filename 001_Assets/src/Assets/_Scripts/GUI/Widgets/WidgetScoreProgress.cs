/*
 * Draws a level score bar whose width is the score's share of the level's ScoreTotal. Tier markers
 * are placed along the bar, and sprites are switched on for each tier reached. Awake caches the
 * bar's designed width, which init and set_widgets both scale from. Init runs on enable and when
 * level setup completes, and quitting a level hides the sprites and the bar.
 */
using UnityEngine;

public class WidgetScoreProgress : WidgetPlayerResource
{
	#region Exposed to Inspector
	[SerializeField] private GameObject[] m_displays_tier 		= null;

	[SerializeField] private UISprite[] m_sprites_tier_achieved	= null;
	[SerializeField] private UISprite m_progress_bar			= null;
	#endregion

	#region Member Variables
	private int m_default_width 								= 0;
	#endregion

	#region Internal Logic
	protected override void set_widgets()
	{	
		base.set_widgets();
		
		if(MonoBehaviourSingleton<LevelManager>.Instance.CurrentLevel == null)
		{
			return;
		}

		// While the display is animating, the counting DisplayValue is used instead of the stored
		// score.
		int score_amount = IsDisplayUpdating ? DisplayValue : MonoBehaviourSingleton<PlayerResourceManager>.Instance.get_amount(PlayerResourceType.LevelScore);
		ScoreTier score_tier = MonoBehaviourSingleton<LevelManager>.Instance.CurrentLevel.ScoreDefinition.get_score_tier(score_amount);
		
		NGUITools.SetActive(m_progress_bar, score_amount > 0);
		// With a default width of 400 and a score of 750 out of 1000, the width is 300. Min caps
		// the width at full once the score passes the total.
		m_progress_bar.width = Mathf.RoundToInt(m_default_width * (Mathf.Min((float)score_amount / (float)MonoBehaviourSingleton<LevelManager>.Instance.CurrentLevel.ScoreDefinition.ScoreTotal, 1f)));
		
		for(int i = 0; i < m_sprites_tier_achieved.Length; i++)
		{
			// Sprite i is shown when (int)score_tier minus 1 is at least i, so a tier value of 2
			// shows sprites 0 and 1.
			NGUITools.SetActive(m_sprites_tier_achieved[i], ((int)score_tier - 1) >= i);
		}
	}
	
	protected void init()
	{
		if(MonoBehaviourSingleton<LevelManager>.Instance.CurrentLevel == null)
		{
			return;
		}

		ScoreTier tier = ScoreTier.One;
		
		for(int i = 0; i < m_displays_tier.Length; i++)
		{
			// The post-increment gives marker i the tier i steps after One. Its x position is the
			// default width times get_percent for that tier.
			int score_limit = Mathf.FloorToInt(m_default_width * MonoBehaviourSingleton<LevelManager>.Instance.CurrentLevel.ScoreDefinition.get_percent(tier++));
			m_displays_tier[i].transform.localPosition = new Vector3(score_limit, m_displays_tier[i].transform.localPosition.y);
			
			// The two arrays are indexed together, so m_sprites_tier_achieved needs at least as
			// many entries as m_displays_tier.
			NGUITools.SetActive(m_sprites_tier_achieved[i], false);
		}
		
		NGUITools.SetActive(m_progress_bar, false);
	}

	private void on_level_setup_complete_listener()
	{
		init();
	}
	
	private void on_level_quiting_listener(LevelQuitSource quit_source)
	{
		for(int i = 0; i < m_displays_tier.Length; i++)
		{
			NGUITools.SetActive(m_sprites_tier_achieved[i], false);
		}
		
		NGUITools.SetActive(m_progress_bar, false);
	}
	
	protected override void OnEnable()
	{
		base.OnEnable();

		init();
	}
	
	protected override void Awake()
	{
		base.Awake();

		// The bar's designed width is read here, before set_widgets changes it.
		m_default_width = m_progress_bar.width;
		
		LevelManager.on_level_setup_complete_event += on_level_setup_complete_listener;
		LevelManager.on_level_quiting_event += on_level_quiting_listener;
	}
	#endregion
}
