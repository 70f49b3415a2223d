using UnityEngine;
using Xunit;

// Jobs 41 and 42: the developers' gameplay automation and the level editor canvas.
public class DevToolTests
{
	static LevelEditorCanvas canvas(Vitality vitality)
	{
		string json = string.Format("{{\"m_kingdom_type\":{0},\"m_world_object_type\":{1},\"m_footprint\":{2},\"m_vitality\":{3}}}",
			(int)KingdomType.Meadow, (int)WorldObjectType.Brick, (int)Footprint._1x1, (int)vitality);
		return Host.create<LevelEditorCanvas>("LevelEditorCanvas", json);
	}

	[Fact]
	public void the_editor_brush_may_be_placed_only_on_a_free_cell_and_with_a_visual_for_it()
	{
		Scene.reset();
		Scene.boot();
		Host.start_level(0);
		LevelEditorCanvas brush = canvas(Vitality.One);
		Cell occupied = LevelCells.get_cell(Host.LEVEL_BRICK_CELLS[0][0], Host.LEVEL_BRICK_CELLS[0][1]);
		Cell free = LevelCells.get_cell(Host.LEVEL_BRICK_CELLS[0][0] + 1, Host.LEVEL_BRICK_CELLS[0][1]);

		Assert.True(brush.is_placement_valid(free));
		Assert.False(brush.is_placement_valid(occupied));
		Assert.False(brush.is_placement_valid(null));
		Assert.False(canvas(Vitality.Four).is_placement_valid(free));
	}
}
