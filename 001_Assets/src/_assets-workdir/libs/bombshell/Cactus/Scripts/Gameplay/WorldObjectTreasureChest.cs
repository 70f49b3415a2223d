/*
 * A chest whose kill triggers activate; its activation hook does nothing itself, and it requires a
 * LootTableEntryData component on the same object.
 */
using UnityEngine;

[RequireComponent(typeof(LootTableEntryData))]
public class WorldObjectTreasureChest : WorldObjectActive
{
	public override WorldObjectType WorldObjectType 				{ get { return WorldObjectType.TreasureChest; } }
	
	protected override void on_activate()
	{
		
	}
	
	protected override void on_murder(DamageEventData damage_event_data)
	{
		activate();
	}
}
