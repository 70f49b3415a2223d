/*
 * When a ball enters this trigger, the object gives the ball a power-up and then activates; on
 * activation it murders itself. The power-up type is set in the inspector, from the visual
 * variant, or from save data. It is resolved to a PowerUpBall through the PowerUpManager
 * singleton, either on load or lazily on the first contact.
 */
using UnityEngine;

public class WorldObjectElemental : WorldObjectActive
{
	public override WorldObjectType WorldObjectType { get { return WorldObjectType.Elemental; } }

	[SerializeField]
	private PlayerResourceType m_power_up_type = PlayerResourceType.PowerUpInvalid;
	public PlayerResourceType PowerUpType
	{
		// Stored values below PowerUpStart are reported as Invalid.
		get { return (this.m_power_up_type >= PlayerResourceType.PowerUpStart) ? this.m_power_up_type : PlayerResourceType.Invalid; }
	}

	private PowerUpBall m_power_up;

	public override void assign_visual_definition(WorldObjectVisualDefinition visual_definition)
	{
		base.assign_visual_definition(visual_definition);
		if(this.m_power_up_type <= PlayerResourceType.PowerUpStart)
		{
			switch(this.VisualVariant)
			{
			case VisualVariant.Fireball: this.m_power_up_type = PlayerResourceType.PowerUpFireball; break;
			default: this.m_power_up_type = PlayerResourceType.PowerUpFireball; break;
			}
		}
	}
	protected override bool apply_sub_class_data(WorldObjectSaveData data)
	{
		this.m_power_up_type = data.PowerUpType;
		// The as-cast also yields null when the manager returns a power-up that is not a
		// PowerUpBall, so load fails in that case too.
		this.m_power_up = MonoBehaviourSingleton<PowerUpManager>.Instance.get_power_up(this.m_power_up_type) as PowerUpBall;
		if(this.m_power_up == null)
			return false;
		return true;
	}

	protected override void on_activate()
	{
		this.murder(new DamageEventData() { Culprit = this, Victim = this });
	}

	public override void apply_damage(DamageEventData damage_event_data)
	{
		base.apply_damage(damage_event_data);
		// Only damage of exactly int.MaxValue kills; smaller amounts get just the base handling.
		if(damage_event_data.Amount == int.MaxValue)
		{
			damage_event_data.Victim = this;
			this.murder(damage_event_data);
		}
	}

	private void OnTriggerEnter2D(Collider2D collider)
	{
		if(this.m_power_up == null)
		{
			this.m_power_up = MonoBehaviourSingleton<PowerUpManager>.Instance.get_power_up(this.m_power_up_type) as PowerUpBall;
		}
		// Without a resolved power-up, contacts are ignored and the object never activates.
		if(this.m_power_up == null)
			return;
		Ball ball = collider.GetComponent<Ball>();
		if(ball != null)
		{
			ball.apply_power_up(this.m_power_up);
			this.activate();
		}
	}
}
