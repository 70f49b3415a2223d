/// <summary>
/// Invalid is -1, so A, B, C and Fireball take 0 to 3.
/// </summary>
public enum VisualVariant
{
	Invalid = -1,

	A,
	B,
	C,

	Fireball
}
