// Stand-in for NGUI: UIScrollView. The game moves the scroll view and its panel's clip offset itself; the stand-in
// does no dragging, so it only keeps whether its content bounds must be measured again.
using UnityEngine;

public class UIScrollView : MonoBehaviour
{
	[System.NonSerialized] bool mCalculatedBounds = false;

	/// <summary>The content changed: its bounds must be measured again.</summary>
	public void InvalidateBounds()
	{
		mCalculatedBounds = false;
	}
}
