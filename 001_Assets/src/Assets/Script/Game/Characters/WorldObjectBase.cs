/*
 * Base component for objects that sit on the level's cell grid. It tracks which cells an object
 * occupies, its hit points and its look, and raises static events around damage, death and
 * spawning. apply_data takes a save record and sets vitality, HP and flip, attaches loot or
 * dynamic-difficulty components, and lets subclasses read their own fields. It then claims cells
 * through assign_root_cell. assign_visual_definition picks the visuals, and apply_damage lowers
 * CurrentHP and calls murder at zero. Cell ownership is shared with LevelCells: each claimed cell
 * gets WorldObject set to this object, and remove_from_cell clears it on reassignment, death,
 * disable and destroy.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// With ExecuteInEditMode, Awake, OnDisable and OnDestroy also run while editing, so cell
/// bookkeeping happens outside play mode too. SelectionBase makes a click on a child in the scene
/// select this object.
/// </summary>
[ExecuteInEditMode]
[SelectionBase]
public abstract class WorldObjectBase : MonoBehaviour, IPoolResource
{
	/// <summary>
	/// These events are static, so every subscriber hears about every instance. The damage event is
	/// skipped on lethal hits, which raise the two murder events instead.
	/// </summary>
	public static event Action<DamageEventData> on_world_object_damage_event;
	public static event Action<DamageEventData> on_world_object_murder_start_event;
	public static event Action<DamageEventData> on_world_object_murder_complete_event;
	/// <summary>
	/// The spawned start and complete events bracket spawn(). Start fires before difficulty floats
	/// are registered, and complete fires after on_spawned.
	/// </summary>
	public static event Action<WorldObjectBase> on_world_object_spawned_start_event;
	public static event Action<WorldObjectBase> on_world_object_spawned_complete_event;

	public abstract WorldObjectType WorldObjectType { get; }

	public DynamicWorldObjectTableEntryData DynamicWorldObjectTableEntryData { get; private set; }
    public LootTableEntryData LootTableEntryData { get; private set; }
    public SwapAnimationController SwapAnimationController { get; private set; }

	/// <summary>
	/// The integer value of the vitality is used as the maximum HP throughout, for example in
	/// apply_damage's cap and in Awake's initial HP.
	/// </summary>
	[HideInInspector]
	[SerializeField]
	private Vitality m_vitality = Vitality.One;
	public Collider2D Collider { get; private set; }
	public SpawnSource SpawnSource { get; set; }

	public virtual bool ShouldDoomOnLethalDamage{ get { return false; } }

	/// <summary>
	/// Setting Vitality also resets CurrentHP to the new maximum. apply_data writes m_vitality
	/// directly and sets CurrentHP itself instead.
	/// </summary>
	public virtual Vitality Vitality
	{
		get { return this.m_vitality; }
		set
		{
			this.m_vitality = value;
			this.CurrentHP = (int)this.m_vitality;
		}
	}

	/// <summary>
	/// Needs the Collider2D fetched in Awake. start_traveling and stop_traveling rely on it too.
	/// </summary>
	public virtual Vector3 Center { get { return this.Collider.bounds.center; } }

	[HideInInspector]
	[SerializeField]
	private int m_resource_id;
	public int ResourceID
	{
		get { return m_resource_id; }
		set { m_resource_id = value; }
	}

	/// <summary>
	/// Null until spawn() registers floats or the editor fetch runs. Subclasses fill it in
	/// fetch_dynamic_dificulty_floats.
	/// </summary>
	private List<DynamicDifficultyFloat> m_dynamic_difficulty_floats;
	public List<DynamicDifficultyFloat> DynamicDifficultyFloats { get { return this.m_dynamic_difficulty_floats; } }

	[HideInInspector]
	[SerializeField]
	private Footprint m_footprint;
	public Footprint Footprint { get { return this.m_footprint; } }

	[HideInInspector]
	[SerializeField]
	private VisualVariant m_visual_variant;
	/// <summary>
	/// The setter only takes effect in the editor outside play mode and is silently ignored
	/// otherwise. At runtime the variant changes only through apply_data.
	/// </summary>
	public VisualVariant VisualVariant
	{
		get { return this.m_visual_variant; }
		set
		{
			if(!Application.isEditor || Application.isPlaying)
				return;
			this.m_visual_variant = value;
		}
	}
	public Animation Animation { get { return this.m_mesh_animated != null ? this.m_mesh_animated.Animation : null; } }

	[HideInInspector]
	[SerializeField]
	private bool m_flipped;
	/// <summary>
	/// Same editor-only rule as VisualVariant. The setter also reapplies the mirrored scale right
	/// away.
	/// </summary>
	public bool Flipped
	{
		get { return this.m_flipped; }
		set
		{
			if(!Application.isEditor || Application.isPlaying)
				return;
			this.m_flipped = value;
			this.flip_visual();
		}
	}

	/// <summary>
	/// The range is half-open: BossMin counts as a boss, BossMax does not.
	/// </summary>
	public bool IsBoss { get { return WorldObjectType >= WorldObjectType.BossMin && WorldObjectType < WorldObjectType.BossMax; } }

	private bool m_is_traveling;
	/// <summary>
	/// Setting this directly does not toggle the collider; start_traveling and stop_traveling do
	/// both. While it is true, apply_damage ignores hits.
	/// </summary>
	public bool IsTraveling
	{
		get { return this.m_is_traveling; }
		set { this.m_is_traveling = value; }
	}

	private WorldObjectVisualDefinition m_visual_definition;
	private VisualEffectImpactType m_effect_type_impact;
	private VisualEffectMurderType m_effect_type_murder;
	public VisualEffectImpactType VisualEffectImpactType { get { return this.m_effect_type_impact; } }
	public VisualEffectMurderType VisualEffectMurderType { get { return this.m_effect_type_murder; } }

	private SoundType m_sound_impact = SoundType.ImpactDefault;
	private SoundType m_sound_murder = SoundType.MurderDefault;
	public SoundType SoundImpact { get { return this.m_sound_impact; } }
	public SoundType SoundMurder { get { return this.m_sound_murder; } }


	private int m_current_hp;
	public virtual int CurrentHP
	{
		get { return this.m_current_hp; }
		protected set { this.m_current_hp = value; }
	}

	public Vector3 Position
	{
		get { return this.m_transform.position; }
		set { this.m_transform.position = value; }
	}

	/// <summary>
	/// Both axes are offset by NumColumns. One column gives no offset; three give (3-1)*0.75*0.5 =
	/// 0.75, so the vector is (-0.75, -0.75, 0).
	/// </summary>
	public Vector2 ScreenPosition { get { return GameHelper.screen_position(this.m_transform, -new Vector3(this.NumColumns - 1, this.NumColumns - 1) * 0.75f * 0.5f); } }

	public Transform Parent
	{
		get { return this.m_transform.parent; }
		set { this.m_transform.parent = value; }
	}

	/// <summary>
	/// Cached in Awake. Position, Parent, ScreenPosition and assign_root_cell all need Awake to
	/// have run first.
	/// </summary>
	protected Transform m_transform;

	/// <summary>
	/// Indexed [column offset, row offset] from the root, sized NumColumns by NumRows, with [0,0]
	/// as the root. It stays null until assign_root_cell first runs.
	/// </summary>
	private Cell[,] m_cells;
	public Cell[,] Cells { get { return this.m_cells; } }
	public Cell RootCell { get { return (this.Cells == null) ? null : this.Cells[0, 0]; } }
	public int CellCount { get { return WorldObjectVisualDefinition.CELL_COUNT[this.Footprint]; } }
	/// <summary>
	/// Column and Row are -1 while the object holds no cells.
	/// </summary>
	public int Column { get { return (this.RootCell == null) ? -1 : this.RootCell.Column; } }
	public int Row { get { return (this.RootCell == null) ? -1 : this.RootCell.Row; } }
	public int NumColumns { get { return WorldObjectVisualDefinition.NUM_COLUMNS[this.Footprint]; } }
	public int NumRows { get { return WorldObjectVisualDefinition.NUM_ROWS[this.Footprint]; } }


	/// <summary>
	/// Mesh prefabs are attached under this transform. When it is null, the mesh path is skipped
	/// entirely.
	/// </summary>
	[SerializeField]
	private Transform m_mesh_attach;
	public Transform VisualTransform { get { return this.m_mesh_attach; } }
	protected SpriteRenderer m_sprite_renderer;
	protected GameObject m_mesh_object;
	protected MeshAnimated m_mesh_animated;

	/// <summary>
	/// The column and row are left out while the object is not placed.
	/// </summary>
	public override string ToString()
	{
		if(this.RootCell == null)
		{
			return string.Format("[WorldObject: Type={0}, Footprint={1}, Vitality={2}, CurrentHP={3}, ResourceID={4}]", this.WorldObjectType, this.Footprint, this.Vitality, this.CurrentHP, this.ResourceID);
		}
		return string.Format("[WorldObject: Type={0}, Footprint={1}, Vitality={2}, CurrentHP={3}, Column={4}, Row={5}, ResourceID={6}]", this.WorldObjectType, this.Footprint, this.Vitality, this.CurrentHP, this.Column, this.Row, this.ResourceID);
	}

	/// <summary>
	/// The Conditional attribute strips calls unless UNITY_EDITOR is defined. A placed object at
	/// column 3, row 7 gets the prefix "[03, 07] ".
	/// </summary>
	[System.Diagnostics.Conditional("UNITY_EDITOR")]
	public void editor_set_name()
	{
		this.name = string.Format("WorldObject_{0}{1}_Vitality{2}_Visual{3}", this.WorldObjectType.ToString(), this.Footprint.ToString(), this.Vitality.ToString(), this.VisualVariant.ToString());
		if(this.RootCell != null)
			this.name = string.Format("[{0}, {1}] {2}", this.RootCell.Column.ToString("00"), this.RootCell.Row.ToString("00"), this.name);
		if(this.GetComponent<DynamicWorldObjectTableEntryData>() != null)
			this.name += "_Dynamic";
	}
	/// <summary>
	/// This replaces the list and lets the subclass fill it, but does not register the floats; only
	/// spawn() registers them.
	/// </summary>
	[System.Diagnostics.Conditional("UNITY_EDITOR")]
	public void editor_fetch_dynamic_dificulty_floats()
	{
		if(!Application.isEditor || Application.isPlaying)
			return;
		this.m_dynamic_difficulty_floats = new List<DynamicDifficultyFloat>(20);
		this.fetch_dynamic_dificulty_floats();
	}
	[System.Diagnostics.Conditional("UNITY_EDITOR")]
	public virtual void editor_setup(List<WorldObjectBase> world_objects)
	{
	}


	public WorldObjectSaveData generate_save_data()
	{
		return new WorldObjectSaveData(this);
	}
	/// <summary>
	/// An unplaced object reports Column and Row as -1, so it only matches data whose position is
	/// also -1.
	/// </summary>
	public bool is_matching_data(WorldObjectSaveDataCommon data)
	{
		return
			(this.WorldObjectType == data.WorldObjectType) &&
			(this.Vitality == data.Vitality) &&
			(this.VisualVariant == data.VisualVariant) &&
			(this.Column == data.Column) &&
			(this.Row == data.Row);
	}
	/// <summary>
	/// Places the object at the spawn column and row. Unlike the save-data overload, it only adds
	/// or updates loot. It leaves the dynamic-difficulty reference and any earlier loot reference
	/// as they are, and does not check for invulnerability.
	/// </summary>
	public bool apply_data(WorldObjectSaveDataSpawnable spawnable_data)
	{
		if(spawnable_data == null)
			return false;
		this.m_visual_variant = spawnable_data.VisualVariant;
		this.m_vitality = spawnable_data.Vitality;
		this.CurrentHP = (int)this.m_vitality;
		this.m_flipped = spawnable_data.Flipped;
		if(spawnable_data.LootData != null && spawnable_data.LootData.IsValid)
		{
			this.LootTableEntryData = (this.gameObject.GetComponent<LootTableEntryData>() ?? this.gameObject.AddComponent<LootTableEntryData>());
			this.LootTableEntryData.apply_data(spawnable_data.LootData);
		}
		this.apply_sub_class_data(spawnable_data);
		return this.assign_root_cell(LevelCells.get_cell(spawnable_data.SpawnColumn, spawnable_data.SpawnRow));
	}
	/// <summary>
	/// Both component references are cleared first, so values from an earlier apply do not carry
	/// over when the new data lacks them.
	/// </summary>
	public bool apply_data(WorldObjectSaveData data)
	{
		if(data == null)
			return false;
		this.m_visual_variant = data.VisualVariant;
		this.m_vitality = data.Vitality;
		this.CurrentHP = (int)this.m_vitality;
		this.m_flipped = data.Flipped;
		this.DynamicWorldObjectTableEntryData = null;
		this.LootTableEntryData = null;
        if (data.DynamicDifficultyData != null && data.DynamicDifficultyData.IsValid)
        {
            this.DynamicWorldObjectTableEntryData = (this.gameObject.GetComponent<DynamicWorldObjectTableEntryData>() ?? this.gameObject.AddComponent<DynamicWorldObjectTableEntryData>());
            this.DynamicWorldObjectTableEntryData.apply_data(data.DynamicDifficultyData);
        }
		// An invulnerable object loses any loot component. When the object is not invulnerable but
		// the loot data is invalid, an existing component stays on the GameObject while the
		// LootTableEntryData property stays null.
		LootTableEntryData existing_loot_component = this.gameObject.GetComponent<LootTableEntryData>();
        if(this.Vitality == Vitality.Invulnerable)
        {
            GameHelper.destroy_component(existing_loot_component);
        }
        else if (data.LootData != null && data.LootData.IsValid)
        {
            if (existing_loot_component == null)
                existing_loot_component = this.gameObject.AddComponent<LootTableEntryData>();
            this.LootTableEntryData = existing_loot_component;
            this.LootTableEntryData.apply_data(data.LootData);
        }
		// The subclass hook runs before placement, so subclass fields are set even when no cell
		// space is found. Its return value is not used.
		this.apply_sub_class_data(data);
		return this.assign_root_cell(LevelCells.get_cell(data.Column, data.Row));
	}
	/// <summary>
	/// Releases the old cells and allocates an all-null array sized by the footprint. If placement
	/// fails, the object ends up holding no cells and its transform does not move.
	/// </summary>
	public bool assign_root_cell(Cell root_cell)
	{
		this.remove_from_cell();
		this.m_cells = new Cell[this.NumColumns, this.NumRows];
		if(!this.update_root_cell(root_cell))
			return false;
		this.m_transform.position = root_cell.Position;
		return true;
	}
	/// <summary>
	/// Turning the collider off here and back on in stop_traveling keeps the object out of
	/// collisions while it moves. The subclass hooks can also pause behaviour.
	/// </summary>
	public void start_traveling()
	{
		this.IsTraveling = true;
		this.Collider.enabled = false;
		this.on_start_traveling();
	}
	public void stop_traveling()
	{
		this.IsTraveling = false;
		this.Collider.enabled = true;
		this.on_stop_traveling();
	}
	/// <summary>
	/// Requires the array allocated by assign_root_cell. Space is checked before the current cells
	/// are released, so a failed check leaves the object where it was. For example, a 2x2 footprint
	/// rooted at (4,6) claims (4,6), (4,7), (5,6) and (5,7), and marks (4,6) as the root.
	/// </summary>
	public bool update_root_cell(Cell root_cell)
	{
		if(this.m_cells == null)
			return false;
		if(!LevelCells.is_space_available(root_cell, this, 0, 0))
		{
			UnityEngine.Debug.LogWarning("Unable to assign update root cell. There is no available space. for " + this.gameObject.name, this.gameObject);
			return false;
		}
		this.remove_from_cell();
		for(int column = 0; column < this.NumColumns; ++column)
		{
			for(int row = 0; row < this.NumRows; ++row)
			{
				this.m_cells[column, row] = LevelCells.get_cell(column + root_cell.Column, row + root_cell.Row);
				this.m_cells[column, row].WorldObject = this;
			}
		}
		this.RootCell.IsRoot = true;
		return true;
	}

	/// <summary>
	/// Definitions whose type, footprint or vitality differ are ignored. Effects and sounds are
	/// copied before the attach attempts, so they change even if nothing attaches. The definition
	/// is only stored, and on_visual_changed only called, when a mesh or a sprite actually
	/// attached.
	/// </summary>
	public virtual void assign_visual_definition(WorldObjectVisualDefinition visual_definition)
	{
		if(visual_definition == null ||
			visual_definition.WorldObjectType != this.WorldObjectType ||
			visual_definition.Footprint != this.Footprint ||
			visual_definition.Vitality != this.Vitality)
			return;
		visual_definition.assign_effects(this.m_visual_variant, ref m_effect_type_impact, ref m_effect_type_murder, ref m_sound_impact, ref m_sound_murder);
		bool attached_mesh = false;
		if(this.m_mesh_attach != null)
			attached_mesh = this.attach_mesh(visual_definition);
		bool attached_sprite = false;
		if(this.m_sprite_renderer != null)
			attached_sprite = this.attach_sprite(visual_definition);
		if(!attached_mesh && !attached_sprite)
			return;
		this.m_visual_definition = visual_definition;
		this.on_visual_changed();
	}
	/// <summary>
	/// Rebuilds the mesh and sprite from the stored definition using the current HP and variant. It
	/// does nothing until assign_visual_definition has accepted a definition.
	/// </summary>
	public void refresh_visuals()
	{
		if(this.m_visual_definition == null)
			return;
		if(this.m_sprite_renderer == null && this.m_mesh_attach == null)
			return;
		if(this.m_mesh_attach != null)
			this.attach_mesh(this.m_visual_definition);
		if(this.m_sprite_renderer != null)
			this.attach_sprite(this.m_visual_definition);
		this.on_visual_changed();
	}
	public bool has_visual_variant(VisualVariant visual_variant)
	{
		return this.m_visual_definition != null && this.m_visual_definition.has_variant(visual_variant);
	}
	

	/// <summary>
	/// An object is damageable only when all three hold: it is not traveling, it is not
	/// invulnerable, and it has HP left.
	/// </summary>
	public virtual bool can_be_damaged(DamageEventData damage_event_data)
	{
		return !this.IsTraveling && this.Vitality != Vitality.Invulnerable && this.CurrentHP > 0;
	}
	/// <summary>
	/// Example: vitality One, HP 1, Amount 3. HP becomes -2, so HPDelta is 3. HP is then clamped to
	/// 0 and murder runs without raising the damage event. Vitalities whose integer value is below
	/// One keep their HP but still raise the event with HPDelta 0.
	/// </summary>
	public virtual void apply_damage(DamageEventData damage_event_data)
	{
		if(this.IsTraveling || this.CurrentHP == 0)
			return;
		damage_event_data.Victim = this;
		damage_event_data.HPDelta = 0;
		// Only healthy obejcts should take damage.
		if((int)this.Vitality >= (int)Vitality.One)
		{
			int previous_hp = this.CurrentHP;
			this.CurrentHP -= damage_event_data.Amount;
			// A negative Amount heals, but only up to the maximum. With HP 2, vitality 3 and
			// Amount -5, HP goes to 7 and is capped at 3, giving an HPDelta of -1.
			this.CurrentHP = Mathf.Min(this.CurrentHP, (int)this.Vitality);
			damage_event_data.HPDelta = previous_hp - this.CurrentHP;
			// NPCs die when they reach zero HP.
            if (this.CurrentHP <= 0)
            {
                this.CurrentHP = 0;
                this.murder(damage_event_data);
                return;
            }
            else if (!this.m_visual_definition.are_variant_mappings_equal(previous_hp, this.CurrentHP, this.VisualVariant))
            {
                this.refresh_visuals();
            }
		}
		// Damage events are only for healthy or indestructible NPCs.
        if (WorldObjectBase.on_world_object_damage_event != null)
        {
            WorldObjectBase.on_world_object_damage_event(damage_event_data);
        }
	}
	/// <summary>
	/// Returning 0 means no boost and leaves the direction untouched. Subclasses override this to
	/// deflect.
	/// </summary>
	public virtual float reflect_and_boost(ref Vector2 direction, Ball ball)
	{
		return 0.0f;
	}
	/// <summary>
	/// Order: the start event, then registering difficulty floats, then the subclass on_spawned,
	/// then the complete event.
	/// </summary>
	public void spawn()
	{
		if(WorldObjectBase.on_world_object_spawned_start_event != null)
		{
			WorldObjectBase.on_world_object_spawned_start_event(this);
		}
		this.register_dynamic_dificulty_floats();
		this.on_spawned();
		if(WorldObjectBase.on_world_object_spawned_complete_event != null)
		{
			WorldObjectBase.on_world_object_spawned_complete_event(this);
		}
	}


	protected virtual void on_spawned()
	{
	}
	protected virtual void on_murder(DamageEventData damage_event_data)
	{
	}
	protected virtual void on_sprite_visual_changed(Sprite sprite)
	{
	}
	protected virtual void on_stop_traveling()
	{
	}
	protected virtual void on_start_traveling()
	{
	}
    protected virtual void on_visual_changed()
    {
    }
	/// <summary>
	/// Subclasses read their own save fields here. The base versions accept anything.
	/// </summary>
	protected virtual bool apply_sub_class_data(WorldObjectSaveData data) { return true; }
	protected virtual bool apply_sub_class_data(WorldObjectSaveDataSpawnable spawnable_data) { return true; }



	protected virtual void fetch_dynamic_dificulty_floats()
	{
	}
	/// <summary>
	/// Start-event subscribers still see the object in its cells. Cells are freed before on_murder
	/// and the complete event.
	/// </summary>
	protected void murder(DamageEventData damage_event_data)
	{
		if(WorldObjectBase.on_world_object_murder_start_event != null)
		{
			WorldObjectBase.on_world_object_murder_start_event(damage_event_data);
		}
		this.remove_from_cell();
		this.on_murder(damage_event_data);
		if(WorldObjectBase.on_world_object_murder_complete_event != null)
		{
			WorldObjectBase.on_world_object_murder_complete_event(damage_event_data);
		}
	}



	/// <summary>
	/// Clears WorldObject and IsRoot on each held cell and nulls the entries. The array itself is
	/// kept so update_root_cell can refill it. Repeat calls, or calls before the object was ever
	/// placed, do nothing.
	/// </summary>
	private void remove_from_cell()
	{
		if(this.m_cells == null)
			return;
		for(int column_offset = 0; column_offset < this.NumColumns; ++column_offset)
		{
			for(int row_offset = 0; row_offset < this.NumRows; ++row_offset)
			{
			    if (this.m_cells[column_offset, row_offset] != null)
			    {
			        this.m_cells[column_offset, row_offset].WorldObject = null;
			        this.m_cells[column_offset, row_offset].IsRoot = false;
			    }
				this.m_cells[column_offset, row_offset] = null;
			}
		}
	}
	/// <summary>
	/// The previous floats are reset against this object before the list is cleared and refilled.
	/// On the first spawn a new list is created instead.
	/// </summary>
	private void register_dynamic_dificulty_floats()
	{
		if(this.DynamicDifficultyFloats == null)
		{
			this.m_dynamic_difficulty_floats = new List<DynamicDifficultyFloat>(20);
		}
		else
		{
			this.DynamicDifficultyFloats.ForEach((DynamicDifficultyFloat x) => { x.reset(this); });
			this.DynamicDifficultyFloats.Clear();
		}
		this.fetch_dynamic_dificulty_floats();
		this.DynamicDifficultyFloats.ForEach((DynamicDifficultyFloat x) => { x.register(this); });
	}
	/// <summary>
	/// The prefab is chosen from the current HP and variant. When there is none, the attach point
	/// is hidden and the method returns false, and m_mesh_animated keeps its old value.
	/// </summary>
	private bool attach_mesh(WorldObjectVisualDefinition visual_definition)
	{
		this.m_mesh_object = visual_definition.attach_prefab(this.CurrentHP, this.m_visual_variant, this.m_mesh_attach);
		if(this.m_mesh_object == null)
		{
			this.m_mesh_attach.gameObject.SetActive(false);
			return false;
		}
		this.m_mesh_attach.gameObject.SetActive(true);
		this.m_mesh_animated = this.m_mesh_object.GetComponent<MeshAnimated>();
		return true;
	}
	/// <summary>
	/// The sprite is chosen from the current HP and variant. When there is none, the renderer's
	/// GameObject is hidden.
	/// </summary>
	private bool attach_sprite(WorldObjectVisualDefinition visual_definition)
	{
		// Flipped visuals requested before visual assignment.
		this.flip_visual();
		Sprite sprite = visual_definition.get_sprite(this.CurrentHP, this.m_visual_variant);
        if (sprite == null)
        {
            this.m_sprite_renderer.gameObject.SetActive(false);
            return false;
        }
		this.m_sprite_renderer.gameObject.SetActive(true);
		this.m_sprite_renderer.sprite = sprite;
        return true;
	}
	/// <summary>
	/// A negative x scale mirrors the sprite and the mesh attach point together.
	/// </summary>
	private void flip_visual()
	{
		float scale_x = this.m_flipped ? -1.0f : 1.0f;
        if (this.m_sprite_renderer != null)
        {
            this.m_sprite_renderer.gameObject.transform.localScale = new Vector3(scale_x, 1.0f, 1.0f);
        }
        if (this.m_mesh_attach != null)
        {
            this.m_mesh_attach.transform.localScale = new Vector3(scale_x, 1.0f, 1.0f);
        }
	}

	/// <summary>
	/// Disabling stops any animation and releases the grid cells, so a disabled object no longer
	/// blocks placement.
	/// </summary>
	protected virtual void OnDisable()
	{
		if(this.Animation != null)
		{
			this.Animation.Stop();
		}
		this.remove_from_cell();
	}
	protected virtual void OnDestroy()
	{
		this.remove_from_cell();
	}

	/// <summary>
	/// HP starts at the serialized vitality. The child SpriteRenderer, Collider2D and
	/// SwapAnimationController are cached for later use.
	/// </summary>
	protected virtual void Awake()
	{
		this.m_transform = base.transform;
		this.CurrentHP = (int)this.Vitality;
		this.m_sprite_renderer = base.GetComponentInChildren<SpriteRenderer>();
		this.Collider = base.GetComponent<Collider2D>();
		this.SwapAnimationController = base.GetComponent<SwapAnimationController>();
	}
}
