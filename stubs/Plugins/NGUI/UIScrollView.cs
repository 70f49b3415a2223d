// Stand-in for NGUI: UIScrollView. The game moves the scroll view and its panel's clip offset itself; the stand-in
// does no dragging and measures no content bounds.
using UnityEngine;

public class UIScrollView : MonoBehaviour
{
	/// <summary>The content changed: its bounds would be measured again; nothing measures them here.</summary>
	public void InvalidateBounds()
	{
	}
}
