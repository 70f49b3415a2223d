/*
 * Holds the kingdom manager's configured definitions, the sprite renderers it paints, and the
 * visual and behaviour objects loaded for the current kingdom, plus default ones that serve as a
 * fallback. The default visuals and behaviours are created lazily on first access under the
 * temporary container and then cached. Before creating one, any leftover object of the same type
 * under that container is destroyed, except the current kingdom's object, so repeated loads don't
 * pile up duplicates. The current objects are swapped by set_kingdom_type in the other part of
 * this class.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public partial class KingdomManager : MonoBehaviourSingleton<KingdomManager> {
    //--------------------------------- Static Fields ---------------------------------
    public static event Action<KingdomDefinition, KingdomDefinition> on_kingdom_progression_event;

	//--------------------------------- Inspector Fields ---------------------------------
    [SerializeField] private Transform m_temp_object_container;
	/// <summary>
	/// Receives the canvas sprite chosen by set_canvas; the water canvas below is only shown or
	/// hidden, never given a sprite.
	/// </summary>
	[SerializeField] private SpriteRenderer m_level_canvas;
    [SerializeField] private SpriteRenderer m_water_canvas;
    /// <summary>
    /// Fallback source whose visuals and behaviours are consulted whenever the current kingdom has
    /// no matching definition.
    /// </summary>
    [SerializeField] private KingdomDefinition m_default_definition;
    [SerializeField] private List<KingdomDefinition> m_kingdom_definitions;

	//--------------------------------- Private Fields ---------------------------------
	KingdomDefinitionVisuals m_default_definition_visuals;
	/// <summary>
	/// Loaded for the active kingdom; its KingdomType is what CurrentKingdomType reports.
	/// </summary>
	KingdomDefinitionVisuals m_current_definition_visuals;

	GameObject m_current_border;

	KingdomDefinitionBehaviours m_default_definition_behaviours;
	KingdomDefinitionBehaviours m_current_definition_behaviours;

	//--------------------------------- Properties ---------------------------------
    public BorderVariant CurrentBorderVariant { get; private set; }
    public CanvasVariant CurrentCanvasVariant { get; private set; }
    /// <summary>
    /// Set by setup to the total level count minus one, so it is -1 when the list is empty.
    /// </summary>
    public int FinalLevelIndex { get; private set; }

    public KingdomType CurrentKingdomType {
        // Read from the visuals object only, so a kingdom counts as current once its visuals are
        // loaded.
        get { return m_current_definition_visuals == null ? KingdomType.Invalid : m_current_definition_visuals.KingdomType; }
    }

    public List<KingdomDefinition> KingdomDefinitions {
        get { return m_kingdom_definitions; }
    }

    KingdomDefinitionBehaviours DefaultBehaviours {
        get {
            if (m_default_definition_behaviours == null) {
                KingdomDefinitionBehaviours[] leftovers = m_temp_object_container.GetComponentsInChildren<KingdomDefinitionBehaviours>();
                for (int i = 0; i < leftovers.Length; ++i) {
                    // Skipping the current object keeps the cleanup from destroying the active
                    // kingdom's data.
                    if (m_current_definition_behaviours != null && leftovers[i] == m_current_definition_behaviours) { continue; }
                    GameHelper.destroy_object(leftovers[i]);
                }

                // A Unity object that has been destroyed compares equal to null, so in that case
                // the next access creates the default again.
                m_default_definition_behaviours = MonoBehaviourSingleton<ResourceManager>.Instance.create<KingdomDefinitionBehaviours>(m_default_definition.ResourceBehaviours, m_temp_object_container, true);
            }

            return m_default_definition_behaviours;
        }
    }

    KingdomDefinitionVisuals DefaultVisuals {
        get {
            if (m_default_definition_visuals == null) {
                KingdomDefinitionVisuals[] leftovers = m_temp_object_container.GetComponentsInChildren<KingdomDefinitionVisuals>();
                for (int i = 0; i < leftovers.Length; ++i) {
                    if (m_current_definition_visuals != null && leftovers[i] == m_current_definition_visuals) { continue; }
                    GameHelper.destroy_object(leftovers[i]);
                }

                m_default_definition_visuals = MonoBehaviourSingleton<ResourceManager>.Instance.create<KingdomDefinitionVisuals>(m_default_definition.ResourceVisuals, m_temp_object_container, true);
            }

            return m_default_definition_visuals;
        }
    }
}
