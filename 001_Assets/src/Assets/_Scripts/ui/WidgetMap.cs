/*
 * Drives one kingdom's map screen. populate chooses the levels belonging to a kingdom, sorts them
 * by weight and hands them by position to the pip and friend widgets. refresh then updates the
 * requirement, pip and leaderboard widgets. get_pip maps an absolute level index to this map's
 * pip. show_celebration activates a node for a set duration and raises static start and complete
 * events around it. Maps that are inactive when level setup starts destroy themselves.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[RequireComponent(typeof(UIPanel))]
public class WidgetMap : MonoBehaviour, IPoolResource
{	
	#region Properties
	[SerializeField] private KingdomType m_kingdom_type = KingdomType.Invalid;
	[SerializeField] private BezierPath m_hero_path;
	[SerializeField] private Transform m_celebration_center;
	[SerializeField] private GameObject m_celebration_node;
	[SerializeField] private float m_celebration_duration;
	[SerializeField] private WidgetFacebookFriend[] m_widgets_facebook_friend;
	[SerializeField] private WidgetLevelRequirement[] m_widgets_level_requirement;
	[SerializeField] private WidgetMapPip[] m_widgets_map_pip;
	
	private KingdomDefinition m_kindom_definition;
	private int m_resource_id;
	#endregion

	#region Events
	public static event Action<WidgetMap> on_map_celebration_start_event;	
	public static event Action<WidgetMap> on_map_celebration_complete_event;	
	#endregion
	
	#region Methods
	[System.Diagnostics.Conditional("UNITY_EDITOR")]
	public void editor_cache()
	{
		// Editor-only: the Conditional attribute removes calls to this method outside editor
		// builds.
		m_widgets_facebook_friend = GameHelper.get_sorted_component_list<WidgetFacebookFriend>(this, true);
		m_widgets_level_requirement = GameHelper.get_sorted_component_list<WidgetLevelRequirement>(this, true);
		m_widgets_map_pip = GameHelper.get_sorted_component_list<WidgetMapPip>(this, true);
	}

	public void populate(KingdomDefinition kindom_definition)
	{
		// A null kingdom hides the whole map.
		if (kindom_definition == null)
		{
			NGUITools.SetActive(gameObject, false);
			return;
		}

		NGUITools.SetActive(this, true);

		// This map is already populated.
		if (m_kindom_definition == kindom_definition)
		{
			return;
		}

		m_kindom_definition = kindom_definition;
		
		// Keeps only the levels whose index the kingdom contains, then orders them by weight so
		// position i matches pip i.
		List<LevelDefinition> level_definitions 
			= LevelManager.Instance.LevelDefinitions.FindAll( (x) => { return m_kindom_definition.contains_level_index(x.Index); } );

		SortingHelper.sort(level_definitions, SortType.Weight, true);
				
		// Pip and friend widget arrays are indexed by the same i, so they pair by position. Pips
		// past the level count get null.
		for (int i = 0; i < m_widgets_map_pip.Length; ++i)
		{
			m_widgets_map_pip[i].populate(i < level_definitions.Count ? level_definitions[i] : null);
			
			m_widgets_facebook_friend[i].display_highest_leaderboard(
				i < level_definitions.Count ? level_definitions[i] : null);
		}
	}

	public void refresh()
	{
		System.Array.ForEach(m_widgets_level_requirement, (x) => { x.refresh(); } );

		for (int i = 0; i < m_widgets_map_pip.Length; ++i)
		{
			m_widgets_map_pip[i].refresh();
			m_widgets_facebook_friend[i].refresh_leaderboard();
		}
	}

	public WidgetMapPip get_pip(int absolute_index)
	{
		// Clamp the level index.
		absolute_index = Mathf.Clamp(absolute_index, 0, KingdomManager.Instance.FinalLevelIndex);

		// Make sure these pips represent this map.
		if (m_kindom_definition.contains_level_index(absolute_index) == false)
		{
			return null;
		}

		// Get the displayable pip.
		int pip_index = absolute_index - m_kindom_definition.LevelIndexMin;

		if (GameHelper.is_index_valid(m_widgets_map_pip, pip_index) == false)
		{
			return null;
		}

		return m_widgets_map_pip[pip_index];
	}

	/// <summary>
	/// Returns the duration so callers can wait; on_celebration_complete hides the node and raises
	/// the complete event after it.
	/// </summary>
	public float show_celebration()
	{
		if (on_map_celebration_start_event != null)
		{
			on_map_celebration_start_event(this);
		}

		NGUITools.SetActive(m_celebration_node, true);
		
		GameHelper.wait_to_call(this, on_celebration_complete, m_celebration_duration);

		return m_celebration_duration;
	}

	private void on_celebration_complete()
	{
		NGUITools.SetActive(m_celebration_node, false);
		
		if (on_map_celebration_complete_event != null)
		{
			on_map_celebration_complete_event(this);
		}
	}
	#endregion	

	#region Events
	private void on_level_setup_start_listener()
	{
		// Maps still active are kept; inactive ones are destroyed when a new level setup starts.
		if (gameObject.activeSelf == true)
			return;
		
		GameHelper.destroy_object(this);
	}
	#endregion
	
	#region Mono
	void OnDestroy()
	{
		// Unsubscribes from the static event that Awake subscribed to, so the event doesn't keep
		// calling a destroyed map.
		LevelManager.on_level_setup_start_event -= on_level_setup_start_listener;
	}

	void Awake()
	{
		LevelManager.on_level_setup_start_event += on_level_setup_start_listener;
	}		
	#endregion		
	
	#region Properties
	public int ResourceID 
	{ 
		get
		{
			// Zero means unset. The ID then comes from the populated kingdom, or failing that from
			// the kingdom definition whose type matches m_kingdom_type.
			if (m_resource_id == 0)
			{
				return m_kindom_definition != null ? m_kindom_definition.ResourceMap.ID :
					MonoBehaviourSingleton<KingdomManager>.Instance.KingdomDefinitions.Find(
						(x) => { return x.KingdomType == m_kingdom_type;} ).ResourceMap.ID;
			}

			return m_resource_id; 
		} 
		
		set
		{
			m_resource_id = value;
		}
	}

	public KingdomType KingdomType { get { return m_kingdom_type; } }

	public BezierPath BezierPath { get { return m_hero_path; } }

	public Transform CelebrationCenter { get { return m_celebration_center.transform; } }	
	#endregion	
}
