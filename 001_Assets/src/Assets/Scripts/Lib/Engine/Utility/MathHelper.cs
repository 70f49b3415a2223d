/*
 * Groups stateless static helpers and extension methods: integer wrapping and range tests,
 * rounding to multiples, snapping to a time of day, ordinal suffixes, rectangle overlap, bit flags
 * and small vector operations, some drawing from UnityEngine.Random.
 */
using UnityEngine;
using System;

public static class MathHelper {
	
	public static int wrap(int value, int min, int max) {
        int range = max - min + 1; // we wrap to a range of [min, max]
        if (value < min) {
			// Lifts a value below min by whole ranges so the modulo never sees a negative operand;
			// e.g. wrap(-1, 0, 3): range 4, -1 + 4 * (1 / 4 + 1) gives 3, result 3.
			value += range * ((min - value) / range + 1);
		}
		return min + (value - min) % range;
    }
	
	/// <summary>
	/// Half-open test: min counts as inside, max does not; the inclusive versions accept both ends.
	/// </summary>
	public static bool within(int index, int min_var, int max_var) {
		return index >= min_var && index < max_var;
	}

    public static bool within(float index, float min_var, float max_var)
    {
        return index >= min_var && index < max_var;
    }
    
	public static bool within_inclusive(int index, int min_var, int max_var) {
		return index >= min_var && index <= max_var;
	}

    public static bool within_inclusive(float index, float min_var, float max_var)
    {
        return index >= min_var && index <= max_var;
    }

	public static double min(double a, double b) {
		return (a < b) ? a : b;
	}

	public static double max(double a, double b) {
		return (a > b) ? a : b;
	}

	public static double clamp(double value, double min, double max) {
		if (value < min) return min;
		if (value > max) return max;
		return value;
	}

	public static Vector3 comp_mult(Vector3 left, Vector3 right) {
		return new Vector3(left.x * right.x, left.y * right.y, left.z * right.z);
	}
	
	/// <summary>
	/// Returns a fraction, not a percentage scaled by 100; a max of zero or below gives 0 rather
	/// than dividing.
	/// </summary>
	public static float compute_percent(float current_value, float current_max) {
		if (current_max > 0f) {
			return current_value / current_max;
		}
		return 0f;
	}
	
	private const float SECONDS_PER_MINUTE = 60f;
	private const float SECONDS_PER_HOUR = SECONDS_PER_MINUTE * SECONDS_PER_MINUTE;
	
	public static float hours_to_seconds(float hours) {
		return hours * SECONDS_PER_HOUR;
	}
	public static float minutes_to_seconds(float minutes) {
		return minutes * SECONDS_PER_MINUTE;
	}
	
	public static string make_ordinal(int val) {
		int chopped = val;
        // Up to 20 the value itself picks the suffix, so 11 to 13 get th; above that the last two
        // digits are used, and if they exceed 20 only the last digit: 112 keeps 12 and gives th,
        // 123 becomes 3 and gives rd.
        if (val > 20)
        {
			chopped = val % 100;
			if (chopped > 20) chopped = chopped % 10;
		}
		switch (chopped){
			case 1: return val + "st";
			case 2: return val + "nd";
			case 3: return val + "rd";
			default: return val + "th";
		}
	}
	
	public static bool aabb_intersection(Rect A, Rect B) {
		float[] wA_hW_B = new float[]{A.width*0.5f, A.height*0.5f};
		float[] wB_hW_B = new float[]{B.width*0.5f, B.height*0.5f};
		
		// Rect x and y are the min corner, so adding half extents compares centres; the centre gap
		// on each axis must be strictly below the summed half extents, so rects that only touch do
		// not intersect.
		return (System.Math.Abs(A.x - B.x + wA_hW_B[0] - wB_hW_B[0]) < wA_hW_B[0] + wB_hW_B[0]) &&
			   (System.Math.Abs(A.y - B.y + wA_hW_B[1] - wB_hW_B[1]) < wA_hW_B[1] + wB_hW_B[1]);
	}
	
	public static float random_biased_lerp(float from, float to, float power) {
		// Raising Random.value to a power above 1 pulls it toward 0, so the result leans toward
		// to; e.g. power 2 and a draw of 0.5 give 0.25, landing 75% of the way.
		return Mathf.Lerp(from, to, 1f - Mathf.Pow(UnityEngine.Random.value, power));
	}
	
	public static float convert_360_degrees_to_180_degrees(float in_angle) {
		// Positive angles map into [-180, 180), e.g. 270 gives -90; C# % keeps the sign of its
		// left operand, so a negative input comes back as its remainder, e.g. -270 stays -270.
		var angle = in_angle % 360f;
		return angle < 180f ? angle : angle - 360f;
	}
	
	public static bool is_point_in_circle(float x1, float y1, float x2, float y2, float r) {
		float x = x1 - x2;
		float y = y1 - y2;
		return x * x + y * y < r * r;
	}
	
	// toggles the given bit index, inserting on_off.
	public static uint bitwise_value_set(uint value, int index, bool on_off) {
        if (on_off) {
            // Only the low five bits of index are used, so index 32 sets bit 0.
            value |= (uint)1 << (index & 0x1F);
        } else {
            value &= ~((uint)1 << (index & 0x1F));
        }
        return value;
    }
	
	// checks to see if the given bit index is toggled
	public static bool bitwise_value_get(uint value, int index) {
		return ((value & (1 << index)) != 0);
	}

	public static bool is_nan(this Vector3 vect) {
		return float.IsNaN(vect.x) || float.IsNaN(vect.y) || float.IsNaN(vect.z);
	}

	public static bool is_nan(this Quaternion quat) {
		return float.IsNaN(quat.w) || float.IsNaN(quat.x) || float.IsNaN(quat.y) || float.IsNaN(quat.z);
	}
	
	public static bool approximately(this Vector2 a, Vector2 b) {
		return Mathf.Approximately(a.x, b.x) && Mathf.Approximately(a.y, b.y);
	}
	
	public static bool approximately(this Vector3 a, Vector3 b) {
		return Mathf.Approximately(a.x, b.x) && Mathf.Approximately(a.y, b.y) && Mathf.Approximately(a.z, b.z);
	}

	public static void abs(ref Vector3 vector) {
		vector.x = Mathf.Abs(vector.x);
		vector.y = Mathf.Abs(vector.y);
		vector.z = Mathf.Abs(vector.z);
	}

	public static void jitter(ref Vector3 vector, Vector3 range) {
		// Takes absolute values first so each Random.Range call receives a min no greater than its
		// max.
		abs(ref range);
		vector += new Vector3(
			UnityEngine.Random.Range(-range.x, range.x),
			UnityEngine.Random.Range(-range.y, range.y),
			UnityEngine.Random.Range(-range.z, range.z)
		);
	}

	public static int round_to_multiple(float value, int multiple) {
		if (multiple == 0) return (int)value;
		multiple = Mathf.Abs(multiple);
		int above = ceil_to_multiple(value, multiple);
		int below = floor_to_multiple(value, multiple);
		float above_delta = (above - value);
		float below_delta = (value - below);
		// Ties round up: for 7.5 with multiple 5, above is 10 and below is 5, both 2.5 away, so 10
		// is returned.
		if (above_delta <= below_delta) return above;
		return below;
	}

	public static int ceil_to_multiple(float value, int multiple) {
		int ceiled = Mathf.CeilToInt(value);
		if (multiple == 0) return ceiled;
		multiple = Mathf.Abs(multiple);
		if (ceiled == multiple) return ceiled;
		if (ceiled % multiple == 0) return ceiled;
		// Integer division truncates toward zero, so a positive value needs one extra step up
		// while a negative one already lands above; e.g. -7 with 5 gives -1 * 5 = -5.
		return ((ceiled / multiple) + (ceiled > 0 ? 1 : 0)) * multiple;
	}

	public static int floor_to_multiple(float value, int multiple) {
		int floored = Mathf.FloorToInt(value);
		if (multiple == 0) return floored;
		multiple = Mathf.Abs(multiple);
		if (floored == multiple) return floored;
		if (floored % multiple == 0) return floored;
		// Mirrors the ceiling case: -7 with 5 gives (-1 - 1) * 5 = -10, while 7 gives 5.
		return ((floored / multiple) - (floored < 0 ? 1 : 0)) * multiple;
	}

	public static DateTime floor_to_time(DateTime date, int hour, int minutes = 0, int seconds = 0) {
		DateTime new_date = new DateTime(date.Year, date.Month, date.Day, hour, minutes, seconds);
		// Gives the latest moment with this time of day at or before date; a time still ahead
		// today moves back a day. An hour outside 0 to 23 makes the DateTime constructor throw.
		if (date < new_date) {
			return new_date.Subtract(new TimeSpan(1, 0, 0, 0));
		}
		return new_date;
	}

	public static DateTime ceil_to_time(DateTime date, int hour, int minutes = 0, int seconds = 0) {
		DateTime new_date = new DateTime(date.Year, date.Month, date.Day, hour, minutes, seconds);
		if (date > new_date) {
			return new_date.AddDays(1);
		}
		return new_date;
	}

	public static void face_direction(this Transform transform, Vector2 direction) {
		var rotation = Quaternion.identity;
		// Turns the +x axis onto direction, and it sets local rotation, so the result is relative
		// to the parent.
		rotation.SetFromToRotation(Vector3.right, direction);
		transform.localRotation = rotation;
	}

	public static Vector2 rotate(this Vector2 vector, float radians) {
		var cosine = Mathf.Cos(radians);
		var sine = Mathf.Sin(radians);
		// The new x is held aside so y is computed from the original x; positive radians turn
		// counterclockwise in a y-up frame.
		var x = (vector.x * cosine) - (vector.y * sine);
		vector.y = (vector.x * sine) + (vector.y * cosine);
		vector.x = x;
		return vector;
	}

	public static Vector2 reflect(this Vector2 vector, Vector2 surface_normal) {
		surface_normal.Normalize();
		return vector - 2 * Vector2.Dot(vector, surface_normal) * surface_normal;
	}
	
	public static Vector2 nearest_axis(this Vector2 vector) {
		// Equal magnitudes keep y, e.g. (1, 1) gives (0, 1); a zero vector stays zero after
		// normalizing.
		if (Mathf.Abs(vector.x) > Math.Abs(vector.y)) {
			vector.y = 0f;
		} else {
			vector.x = 0f;
		}
		return vector.normalized;
	}
}
