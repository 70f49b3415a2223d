/*
 * Looks up Unity layer numbers by name the first time each property is read and caches them in
 * static fields. Each property returns a layer index from LayerMask.NameToLayer, not a bit mask,
 * so physics masks need 1 << value. A name missing from the project's layer list gives -1, which
 * is also the not-yet-read marker. Such a property therefore repeats the lookup on every read and
 * keeps returning -1.
 */
using UnityEngine;

public static class LayerDefinitions {
	/// <summary>
	/// -1 marks the value as not looked up yet; a real layer index is never negative.
	/// </summary>
	private static int s_layer_ui_lower = -1;
	public static int UILower {
		get {
			if (s_layer_ui_lower == -1) {
				s_layer_ui_lower = LayerMask.NameToLayer("UILower");
			}
			return s_layer_ui_lower;
		}
	}

	private static int s_layer_ui_upper = -1;
	public static int UIUpper {
		get {
			if (s_layer_ui_upper == -1) {
				s_layer_ui_upper = LayerMask.NameToLayer("UIUpper");
			}
			return s_layer_ui_upper;
		}
	}

	private static int s_layer_touch_input = -1;
	public static int TouchInput {
		get {
			if (s_layer_touch_input == -1) {
				s_layer_touch_input = LayerMask.NameToLayer("TouchInput");
			}
			return s_layer_touch_input;
		}
	}

	private static int s_layer_tutorial = -1;
	public static int Tutorial {
		get {
			if (s_layer_tutorial == -1) {
				s_layer_tutorial = LayerMask.NameToLayer("Tutorial");
			}
			return s_layer_tutorial;
		}
	}

	private static int s_layer_world_object = -1;
	public static int WorldObject {
		get {
			if (s_layer_world_object == -1) {
				s_layer_world_object = LayerMask.NameToLayer("WorldObject");
			}
			return s_layer_world_object;
		}
	}

	private static int s_layer_world_bounds = -1;
	public static int WorldBounds {
		get {
			if (s_layer_world_bounds == -1) {
				s_layer_world_bounds = LayerMask.NameToLayer("WorldBounds");
			}
			return s_layer_world_bounds;
		}
	}

	/// <summary>
	/// Name strings must match the project's layer settings exactly, since the lookup is by name.
	/// </summary>
	private static int s_layer_ball = -1;
	public static int Ball {
		get {
			if (s_layer_ball == -1) {
				s_layer_ball = LayerMask.NameToLayer("Ball");
			}
			return s_layer_ball;
		}
	}

	private static int s_layer_paddle = -1;
	public static int Paddle {
		get {
			if (s_layer_paddle == -1) {
				s_layer_paddle = LayerMask.NameToLayer("Paddle");
			}
			return s_layer_paddle;
		}
	}

	private static int s_layer_fail_zone = -1;
	public static int FailZone {
		get {
			if (s_layer_fail_zone == -1) {
				s_layer_fail_zone = LayerMask.NameToLayer("FailZone");
			}
			return s_layer_fail_zone;
		}
	}

	private static int s_layer_automation = -1;
	public static int Automation {
		get {
			if (s_layer_automation == -1) {
				s_layer_automation = LayerMask.NameToLayer("Automation");
			}
			return s_layer_automation;
		}
	}

	private static int s_layer_loot = -1;
	public static int Loot {
		get {
			if (s_layer_loot == -1) {
				s_layer_loot = LayerMask.NameToLayer("Loot");
			}
			return s_layer_loot;
		}
	}
	
	private static int s_layer_projectile = -1;
	public static int Projectile {
		get {
			if (s_layer_projectile == -1) {
				s_layer_projectile = LayerMask.NameToLayer("Projectile");
			}
			return s_layer_projectile;
		}
	}

	/// <summary>
	/// Read lazily like the others, so the first access costs a name lookup and later ones read the
	/// cached field.
	/// </summary>
	private static int s_layer_paddle_projectile = -1;
	public static int PaddleProjectile {
		get {
			if (s_layer_paddle_projectile == -1) {
				s_layer_paddle_projectile = LayerMask.NameToLayer("PaddleProjectile");
			}
			return s_layer_paddle_projectile;
		}
	}
}
