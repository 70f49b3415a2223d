// Stand-in for NGUI: UIAnchor, keeps its object at a side of the screen. It holds the side; nothing is laid out on a screen here.
using UnityEngine;

public class UIAnchor : MonoBehaviour
{
	public enum Side
	{
		BottomLeft,
		BottomRight,
	}

	/// <summary>The side of the screen the object is kept at.</summary>
	public Side side = Side.BottomLeft;
}
