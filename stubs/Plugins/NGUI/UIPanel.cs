// Stand-in for NGUI: UIPanel, the rect that holds widgets and clips them. It holds its alpha, clip region and clip offset.
using UnityEngine;

public class UIPanel : UIRect
{
	[SerializeField] float mAlpha = 1f;
	[SerializeField] Vector4 mClipRange = new Vector4(0f, 0f, 300f, 200f);
	[SerializeField] Vector2 mClipOffset = Vector2.zero;

	/// <summary>The panel's alpha.</summary>
	public override float alpha
	{
		get { return mAlpha; }
		set { mAlpha = Mathf.Clamp01(value); }
	}

	/// <summary>The offset of the clip region, moved as the panel's content scrolls.</summary>
	public Vector2 clipOffset
	{
		get { return mClipOffset; }
		set { mClipOffset = value; }
	}

	/// <summary>The height of the clip region (x, y its center, z, w its size).</summary>
	public float height
	{
		// NGUI gives the screen height when the panel does not clip; this stub always gives the
		// clip region's height.
		get { return mClipRange.w; }
	}
}
