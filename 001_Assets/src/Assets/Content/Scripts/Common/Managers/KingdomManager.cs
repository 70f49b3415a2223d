/*
 * Loads per-kingdom visual and AI definitions on demand and hands them to world objects as they
 * spawn, falling back to the default definition's data. Level indices run consecutively across
 * kingdoms, so setup must run before any lookup by level index, because it gives each definition
 * its starting index. Any lookup with a kingdom type other than the loaded one switches the loaded
 * kingdom as a side effect, which also resets the border and canvas. Listeners registered in Awake
 * switch kingdoms at level setup, assign data at spawn, and raise the progression event when a
 * level step crosses a kingdom edge.
 */
using UnityEngine;
using System;

//--------------------------------- Public Methods ---------------------------------
public partial class KingdomManager : MonoBehaviourSingleton<KingdomManager> {
    //--------------------------------- Public Methods ---------------------------------
    public void setup() {
        // Each definition gets the running total as its starting index. For example, kingdoms with
        // 5 and 8 levels get init(0) and init(5), the total reaches 13, and FinalLevelIndex
        // becomes 12.
        int level_count = 0;
        for (int i = 0; i < m_kingdom_definitions.Count; ++i) {
            m_kingdom_definitions[i].init(level_count);
            level_count += m_kingdom_definitions[i].NumLevels;
        }
        FinalLevelIndex = level_count - 1;
    }

    public void assign_visuals(WorldObjectBase world_object) {
        assign_visuals(world_object, CurrentKingdomType);
    }

    public void assign_ai(WorldObjectEnemy world_object_enemy) {
        assign_ai(world_object_enemy, CurrentKingdomType);
    }

    /// <summary>
    /// If nothing matches, the object's vitality is moved to an available one (only while playing)
    /// and the lookup is retried. The result can still be null and is passed on unchanged.
    /// </summary>
    public void assign_visuals(WorldObjectBase world_object, KingdomType kingdom_type) {
        WorldObjectVisualDefinition definition = get_visual_definition(kingdom_type, world_object.WorldObjectType, world_object.Footprint, world_object.Vitality);

        if (definition == null) {
            runtime_vitality_patch(world_object);
            definition = get_visual_definition(kingdom_type, world_object.WorldObjectType, world_object.Footprint, world_object.Vitality);
        }

        world_object.assign_visual_definition(definition);
    }

    public void assign_ai(WorldObjectEnemy world_object_enemy, KingdomType kingdom_type) {
        // There is no vitality patch on this path, so a null definition can reach the enemy.
        WorldObjectAIDefinition definition = get_ai_definition(kingdom_type, world_object_enemy.WorldObjectType, world_object_enemy.Footprint, world_object_enemy.Vitality);
        world_object_enemy.assign_ai_definition(definition);
    }

    public KingdomType get_kingdom_type(int absolute_index) {
        // Takes the first definition whose range holds the index, and returns Invalid for indices
        // past the last kingdom.
        KingdomDefinition definition = m_kingdom_definitions.Find(x => x.contains_level_index(absolute_index));
        if (definition == null) { return KingdomType.Invalid; }
        return definition.KingdomType;
    }

    public Footprint get_first_available_footprint(WorldObjectType world_object_type) {
        // These four queries always read the default visuals, never the current kingdom's.
        return DefaultVisuals.get_first_available_footprint(world_object_type);
    }

    public Vitality get_first_available_vitality(WorldObjectType world_object_type, Footprint footprint) {
        return DefaultVisuals.get_first_available_vitality(world_object_type, footprint, true);
    }

    public Footprint[] get_available_footprints(WorldObjectType world_object_type) {
        return DefaultVisuals.get_available_footprints(world_object_type);
    }

    public Vitality[] get_available_vitalities(WorldObjectType world_object_type, Footprint footprint) {
        return DefaultVisuals.get_available_vitalities(world_object_type, footprint);
    }

    public bool has_visual_definition(WorldObjectBase world_object) {
        return has_visual_definition(CurrentKingdomType, world_object.WorldObjectType, world_object.Footprint, world_object.Vitality);
    }

    public bool has_visual_definition(WorldObjectType world_object_type, Footprint footprint, Vitality vitality) {
        // Passing Invalid restricts the lookup to the default visuals, without switching kingdoms.
        return get_visual_definition(KingdomType.Invalid, world_object_type, footprint, vitality) != null;
    }

    public bool has_visual_definition(KingdomType kingdom_type, WorldObjectType world_object_type, Footprint footprint, Vitality vitality) {
        return get_visual_definition(kingdom_type, world_object_type, footprint, vitality) != null;
    }

    public bool has_ai_definition(WorldObjectEnemy world_object_enemy) {
        return has_ai_definition(CurrentKingdomType, world_object_enemy.WorldObjectType, world_object_enemy.Footprint, world_object_enemy.Vitality);
    }

    public bool has_ai_definition(KingdomType kingdom_type, WorldObjectType world_object_type, Footprint footprint, Vitality vitality) {
        return get_ai_definition(kingdom_type, world_object_type, footprint, vitality) != null;
    }

    public WorldObjectVisualDefinition get_visual_definition(KingdomType kingdom_type, WorldObjectType world_object_type, Footprint footprint, Vitality vitality) {
        // Invalid skips the current kingdom entirely. Otherwise the requested kingdom is loaded if
        // needed, its definition is tried, and the default fills any gap.
        if (kingdom_type == KingdomType.Invalid) {
            return DefaultVisuals.get_visual_definition(world_object_type, footprint, vitality);
        }

        // The switch can fail for an unknown type or a failed load. The previously loaded kingdom
        // then stays current, and its definitions are the ones searched.
        if (m_current_definition_visuals == null || kingdom_type != m_current_definition_visuals.KingdomType) {
            set_kingdom_type(kingdom_type);
        }

        WorldObjectVisualDefinition definition = null;
        if (m_current_definition_visuals != null) {
            definition = m_current_definition_visuals.get_visual_definition(world_object_type, footprint, vitality);
        }

        if (definition == null) {
            definition = DefaultVisuals.get_visual_definition(world_object_type, footprint, vitality);
        }

        return definition;
    }

    public WorldObjectAIDefinition get_ai_definition(KingdomType kingdom_type, WorldObjectType world_object_type, Footprint footprint, Vitality vitality) {
        if (kingdom_type == KingdomType.Invalid) {
            return DefaultBehaviours.get_behaviour_definition(world_object_type, footprint, vitality);
        }

        // Checked against the behaviours' type, separate from the visuals check in
        // get_visual_definition.
        if (m_current_definition_behaviours == null || kingdom_type != m_current_definition_behaviours.KingdomType) {
            set_kingdom_type(kingdom_type);
        }

        WorldObjectAIDefinition definition = null;
        if (m_current_definition_behaviours != null) {
            definition = m_current_definition_behaviours.get_behaviour_definition(world_object_type, footprint, vitality);
        }

        if (definition == null) {
            definition = DefaultBehaviours.get_behaviour_definition(world_object_type, footprint, vitality);
        }

        return definition;
    }

    public void set_border(BorderVariant border_variant) {
        // Without loaded kingdom visuals nothing happens, and the old border stays.
        if (m_current_definition_visuals == null) { return; }

        // The old border is destroyed first. If the new creation returns null, no border remains
        // and the variant reads Invalid.
        GameHelper.destroy(m_current_border);

        ResourceID border_id = m_current_definition_visuals.get_border(border_variant);
        m_current_border = MonoBehaviourSingleton<ResourceManager>.Instance.create(border_id, m_temp_object_container, true);
        CurrentBorderVariant = m_current_border == null ? BorderVariant.Invalid : border_variant;
    }

    public void set_canvas(CanvasVariant canvas_variant) {
        if (m_current_definition_visuals == null) { return; }

        Sprite canvas = m_current_definition_visuals.get_canvas(canvas_variant);
        // A missing sprite leaves the previous sprite showing and the water canvas untouched, but
        // still marks the variant Invalid.
        if (canvas == null) {
            CurrentCanvasVariant = CanvasVariant.Invalid;
            return;
        }

        m_level_canvas.sprite = canvas;
        CurrentCanvasVariant = canvas_variant;
        m_water_canvas.gameObject.SetActive(m_current_definition_visuals.UseWaterCanvas);
    }

    public void set_kingdom_type(KingdomType kingdom_type) {
        // The default kingdom is matched first, which lets it resolve even if it isn't in the
        // list. An unknown type gives null from Find, which the private overload ignores.
        if (kingdom_type == m_default_definition.KingdomType) {
            set_kingdom_type(m_default_definition);
        } else {
            set_kingdom_type(m_kingdom_definitions.Find(x => x.KingdomType == kingdom_type));
        }
    }

    //--------------------------------- Private Methods ---------------------------------
    void set_kingdom_type(KingdomDefinition kingdom_definition) {
        if (kingdom_definition == null) { return; }

        // A definition with type Invalid means an editor reset, which only acts in edit mode.
        if (kingdom_definition.KingdomType == KingdomType.Invalid) {
            editor_reset();
            return;
        }

        if (kingdom_definition.KingdomType == CurrentKingdomType) { return; }

        // Both new objects are created before the old ones are released. If either creation fails,
        // the method returns early and the current kingdom stays in place.
        KingdomDefinitionVisuals visuals = MonoBehaviourSingleton<ResourceManager>.Instance.create<KingdomDefinitionVisuals>(kingdom_definition.ResourceVisuals, m_temp_object_container, true);
        if (visuals == null) { return; }

        KingdomDefinitionBehaviours behaviours = MonoBehaviourSingleton<ResourceManager>.Instance.create<KingdomDefinitionBehaviours>(kingdom_definition.ResourceBehaviours, m_temp_object_container, true);
        if (behaviours == null) { return; }

        MonoBehaviourSingleton<ResourceManager>.Instance.return_to_pool(m_current_definition_visuals);
        MonoBehaviourSingleton<ResourceManager>.Instance.return_to_pool(m_current_definition_behaviours);

        // CurrentKingdomType still reflects the old visuals here, because the new ones are
        // assigned below. The flush therefore runs only when moving between two valid kingdoms,
        // after the old objects have gone back to the pool.
        if (Main.IsFlushingAllowed && CurrentKingdomType != KingdomType.Invalid && CurrentKingdomType != kingdom_definition.KingdomType) {
            MonoBehaviourSingleton<ResourceManager>.Instance.flush();
        }

        m_current_definition_visuals = visuals;
        m_current_definition_behaviours = behaviours;

        // A new kingdom starts from the Invalid border and canvas variants, and level setup then
        // applies the pending level's choices.
        set_border(BorderVariant.Invalid);
        set_canvas(CanvasVariant.Invalid);
    }

    void runtime_vitality_patch(WorldObjectBase world_object) {
        // Runs only in play mode, so edit-time objects keep their configured vitality.
        if (!Application.isPlaying) { return; }

        Vitality[] available = null;
        if (m_current_definition_visuals != null) {
            available = m_current_definition_visuals.get_available_vitalities(world_object.WorldObjectType, world_object.Footprint);
        }

        // Falls back to the default visuals when the current kingdom offers no vitality for this
        // type and footprint.
        if (available == null || available.Length == 0) {
            available = DefaultVisuals.get_available_vitalities(world_object.WorldObjectType, world_object.Footprint);
        }

        if (available.Length == 0) { return; }

        // Picks the highest available vitality below the current one, comparing underlying enum
        // values. For example, with values 1, 3 and 5 available, a current 4 becomes 3, while a
        // current 0 has none lower and becomes available[0], which is 1.
        Vitality[] lower = Array.FindAll(available, x => x < world_object.Vitality);
        if (lower.Length == 0) {
            world_object.Vitality = available[0];
            return;
        }

        Array.Sort(lower, (x, y) => y.CompareTo(x));
        world_object.Vitality = lower[0];
    }

    void editor_reset() {
        // Acts only inside the editor outside play mode.
        if (!Application.isEditor || Application.isPlaying) { return; }

        GameHelper.destroy(m_current_border);
        CurrentBorderVariant = BorderVariant.Invalid;

        Sprite canvas = DefaultVisuals.get_canvas(CanvasVariant.Invalid);
        m_level_canvas.sprite = canvas;
        CurrentCanvasVariant = CanvasVariant.Invalid;
    }

    //--------------------------------- Event Listeners ---------------------------------
    void on_level_progression_listener(int current_index, int delta) {
        bool progressed = false;
        KingdomDefinition current = m_kingdom_definitions.Find(x => x.contains_level_index(current_index));

        if (current == null) {
            current = GameHelper.last(m_kingdom_definitions);
            progressed = delta > 0;
        } else if (current.LevelIndexMin == current_index && delta > 0) {
            progressed = true;
        } else if (current.LevelIndexMax == current_index && delta < 0) {
            progressed = true;
        }

        if (!progressed) { return; }

        // previous is null when the earlier index lies outside every range.
        KingdomDefinition previous = m_kingdom_definitions.Find(x => x.contains_level_index(current_index - delta));

        if (on_kingdom_progression_event != null) { on_kingdom_progression_event(current, previous); }
    }

    void on_level_setup_start_listener() {
        // Reads the pending level, because this fires before that level becomes active.
        int index = MonoBehaviourSingleton<LevelManager>.Instance.PendingLevelDefinition.Index;
        set_kingdom_type(m_kingdom_definitions.Find(x => x.contains_level_index(index)));
        set_border(MonoBehaviourSingleton<LevelManager>.Instance.PendingLevel.BorderVariant);
        set_canvas(MonoBehaviourSingleton<LevelManager>.Instance.PendingLevel.CanvasVariant);
    }

    void on_world_object_spawned_start_listener(WorldObjectBase world_object) {
        assign_visuals(world_object);

        // Only enemies carry AI definitions; every spawned object gets visuals.
        if (world_object is WorldObjectEnemy) {
            assign_ai(world_object as WorldObjectEnemy);
        }
    }

	//--------------------------------- Unity Methods ---------------------------------
    private void Awake() {
        MonoBehaviourSingleton<KingdomManager>.Instance = this;

		// Outside debug builds the debug-only kingdoms are dropped here. If setup runs afterwards,
		// they take no level indices.
		if(!Debug.isDebugBuild) {
			m_kingdom_definitions.RemoveAll(x => x.DebugOnly);
		}

        LevelManager.on_level_progression_event += on_level_progression_listener;
        LevelManager.on_level_setup_start_event += on_level_setup_start_listener;
        WorldObjectBase.on_world_object_spawned_start_event += on_world_object_spawned_start_listener;
    }
}
