/// <summary>
/// Kinds of saved value, 0 to 6; Other is 0, so an unset field reads as Other.
/// </summary>
public enum SaveKeyType
{
	Other = 0,
	BitArray = 1,
	Vector3 = 2,
	Transform = 3,
	Position = 4,
	Rotation = 5,
	Scale = 6,
}
