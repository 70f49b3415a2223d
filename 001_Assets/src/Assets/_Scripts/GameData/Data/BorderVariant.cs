/// <summary>
/// Border variants A to D, with Invalid as -1.
/// </summary>
public enum BorderVariant
{	
	Invalid = -1,

	A,
	B,
	C,
	D
}
