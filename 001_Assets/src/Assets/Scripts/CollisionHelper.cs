using UnityEngine;

public static class CollisionHelper {
	/// <summary>
	/// Fixes the world object normal so that blob world objects will not land on a peak unintentionally.
	/// </summary>
	/// <returns>The fixed normal.</returns>
	/// <param name="world_object">The blob world object.</param>
	public static Vector2 fix_world_object_normal(this WorldObjectBase world_object, RaycastHit2D hit, Vector2 direction){
		return fix_world_object_normal(world_object, hit.point, hit.normal, direction);
	}

	public static Vector2 fix_world_object_normal(this WorldObjectBase world_object, Collision2D collision, Vector2 direction){
		return fix_world_object_normal(world_object, collision.contacts[0].point, collision.contacts[0].normal, direction);
	}

	public static Vector2 fix_world_object_normal(this WorldObjectBase world_object, Vector2 point, Vector2 normal, Vector2 direction){
		if (world_object.Collider is BoxCollider2D == false) {
			return normal;
		}

		Cell collide_cell = get_collision_cell(point, normal);

		normal = MathHelper.nearest_axis(normal);

		int column = collide_cell.Column + (int)normal.x;
		int row = collide_cell.Row + (int)normal.y;

		WorldObjectBase cell_world_object = LevelCells.get_world_object(column, row);

		if (cell_world_object == null || cell_world_object == world_object) {
			return normal;
		}

		if (cell_world_object.Collider.enabled == false || cell_world_object.Collider.isTrigger == true) {
			return normal;
		}

		if (cell_world_object.Collider is BoxCollider2D == false) {
			return normal;
		}

		normal = -direction - Vector2.Dot(-direction, normal) * normal;
		normal.Normalize();

		return normal;
	}

	/// <summary>
	/// Gets the tile the collision took place on;
	/// </summary>
	/// <returns>The collision cell.</returns>
	/// <param name="point">Point.</param>
	/// <param name="normal">Normal.</param>
	public static Cell get_collision_cell(Vector2 point, Vector2 normal){
		return LevelCells.get_cell(point - normal * 0.375f);
	}

	public static Cell get_collision_cell(this Collision2D collision){
		return get_collision_cell(collision.contacts[0].point, collision.contacts[0].normal);
	}

}
