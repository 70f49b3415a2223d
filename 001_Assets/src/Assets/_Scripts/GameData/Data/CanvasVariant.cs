/// <summary>
/// Canvas variants A to D, with Invalid as -1.
/// </summary>
public enum CanvasVariant
{
	Invalid = -1,
	
	A,
	B,
	C,
	D
}
