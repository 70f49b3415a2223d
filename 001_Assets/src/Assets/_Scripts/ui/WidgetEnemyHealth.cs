/*
 * Shows an enemy's remaining hit points as pips, briefly fades the widget in, holds it for a
 * delay, then fades and tweens it out before deactivating it. refresh is the entry point: it picks
 * the layout matching the enemy's vitality, sets the pips, and starts either the fade-in chain
 * (fade_in_coroutine, then fade_out_coroutine) or only the dismiss chain if already visible. The
 * fade coroutines share m_sprites, which Awake fills, so refresh must not run before Awake.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class WidgetEnemyHealth : MonoBehaviour
{      
	#region Properties
	/// <summary>
	/// Seconds the widget stays fully visible before the dismiss tween and fade-out begin.
	/// </summary>
	[SerializeField] private float m_dismiss_delay;
    [SerializeField] private float m_fade_in_duration;
    [SerializeField] private float m_fade_out_duration;
	[SerializeField] private UITweener m_tween_show;
	[SerializeField] private UITweener m_tween_dismiss;    
	[SerializeField] private HealthLayoutDefinition[] m_layouts;

	/// <summary>
	/// Layout chosen by set_vitality; stays null until some layout matches.
	/// </summary>
	private HealthLayoutDefinition m_active_layout;	
	private SpriteRenderer[] m_sprites;
	#endregion	
	
	#region Methods
	public void refresh(Vitality vitality, int current_hp)
	{				
		// Cancels any pending fade so each new hit restarts the visible-then-dismiss timing.
		StopAllCoroutines();
		
		// Escape if the pool is hidden.
		if (transform.parent.gameObject.activeInHierarchy == false)
		{
			gameObject.SetActive(false);
			return;
		}
		
		// Pay attention to which HP layout we're using.
		if (m_active_layout == null || m_active_layout.Vitality != vitality)
		{
			set_vitality(vitality);
		}
		
		// Populate the widget with the appropriate pips.
		if (m_active_layout == null)
			return;
		
		// With 3 pips and current_hp 2, pips 0 and 1 show and pip 2 hides.
		for (int i = 0; i < m_active_layout.Pips.Length; ++i)
		{
			m_active_layout.Pips[i].SetActive(i < current_hp);
		}
		
		m_tween_show.enabled = true;
		m_tween_dismiss.enabled = false;
		
		UIHelper.play_tween(m_tween_show, true, !gameObject.activeSelf);

		// Already visible: force full alpha and only restart the dismiss countdown, skipping the
		// fade-in.
		if (gameObject.activeSelf)
		{
			for (int i = 0; i < m_sprites.Length; ++i)
			{		
				m_sprites[i].color = new Color(m_sprites[i].color.r, m_sprites[i].color.g, m_sprites[i].color.b, 1.0f);
			}

			StartCoroutine(fade_out_coroutine());
		}
		else
		{
			gameObject.SetActive(true);
			StartCoroutine(fade_in_coroutine());
		}				
	}
	
	public void set_vitality(Vitality vitality)
	{
		// Hides every display that doesn't match; the last matching entry becomes the active
		// layout.
		for (int i = 0; i < m_layouts.Length; ++i)
		{
			if (m_layouts[i].Vitality != vitality)
			{
				m_layouts[i].Display.SetActive(false);
				continue;
			}
			
			m_active_layout = m_layouts[i];
			m_active_layout.Display.SetActive(true);
		}
	}
	#endregion

	#region Coroutines
    private IEnumerator fade_in_coroutine()
    {                
        yield return StartCoroutine(fade_coroutine(m_fade_in_duration, 1.0f));
        yield return StartCoroutine(fade_out_coroutine());
    }

    private IEnumerator fade_out_coroutine()
    {        	
        yield return new WaitForSeconds(m_dismiss_delay);

		m_tween_show.enabled = false;
		m_tween_dismiss.enabled = true;

        UIHelper.play_tween(m_tween_dismiss, true, true);

        yield return StartCoroutine(fade_coroutine(m_fade_out_duration, 0.0f));

        gameObject.SetActive(false);
    }
    
    /// <summary>
    /// Alpha starts at the opposite end of target and moves toward it at 1/duration per second,
    /// clamped to 0..1. For duration 0.5 fading to 0, dt is -2, so a 0.02 s frame lowers alpha by
    /// 0.04. A duration of 0 or less sets alpha to target, so the loop runs once.
    /// </summary>
    private IEnumerator fade_coroutine(float duration, float target)
    {
        float alpha = 1.0f - target;

        float dt = duration > 0.0f ? ((target == 0.0f ? -1.0f : 1.0f) / duration) : 0.0f;

        if (duration <= 0.0f)
            alpha = target;

        do
        {
            for (int i = 0; i < m_sprites.Length; ++i)
            {
                m_sprites[i].color = new Color(m_sprites[i].color.r, m_sprites[i].color.g, m_sprites[i].color.b, alpha);
            }                        
            
            alpha = Mathf.Clamp01(alpha + (dt * Time.deltaTime));

            yield return new WaitForFixedUpdate();
        }
        while (alpha != target);                
    }    	
	#endregion

	#region Mono
	/// <summary>
	/// Passing true includes inactive children, so sprites under hidden layouts are faded too.
	/// </summary>
	void Awake()
	{
        m_sprites = GetComponentsInChildren<SpriteRenderer>(true);
	}	
	#endregion
	
    #region Nested
    /// <summary>
    /// Pairs a vitality value with the display object and pip objects shown for it; vitality
    /// defaults to One.
    /// </summary>
    [System.Serializable]
    private class HealthLayoutDefinition
    {
		#region Properties
        [SerializeField] private GameObject m_display;
		[SerializeField] private GameObject[] m_pips;
        [SerializeField] private Vitality m_vitality = Vitality.One;

        #endregion

        #region Properties
        public Vitality Vitality { get { return m_vitality; } }
        public GameObject Display { get { return m_display; } }
        public GameObject[] Pips { get { return m_pips; } }
        #endregion
    }   
    #endregion    
}
