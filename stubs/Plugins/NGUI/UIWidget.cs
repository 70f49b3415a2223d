// Stand-in for NGUI: UIWidget, the base of labels, sprites and textures. It holds its color, size and pivot; nothing is drawn.
using UnityEngine;

public class UIWidget : UIRect
{
	public enum Pivot
	{
		TopLeft,
		Top,
		TopRight,
		Left,
		Center,
		Right,
		BottomLeft,
		Bottom,
		BottomRight,
	}

	public enum AspectRatioSource
	{
		Free,
	}

	[SerializeField] protected Color mColor = Color.white;
	[SerializeField] protected Pivot mPivot = Pivot.Center;
	[SerializeField] protected int mWidth = 100;
	[SerializeField] protected int mHeight = 100;

	/// <summary>How the widget keeps its aspect ratio when resized.</summary>
	public AspectRatioSource keepAspectRatio = AspectRatioSource.Free;

	/// <summary>The widget's color.</summary>
	public Color color
	{
		get { return mColor; }
		set { mColor = value; }
	}

	/// <summary>The widget's alpha, the alpha of its color.</summary>
	public override float alpha
	{
		get { return mColor.a; }
		set { mColor.a = value; }
	}

	/// <summary>The point of the widget its transform's position stands for.</summary>
	public Pivot pivot
	{
		get { return mPivot; }
		set { mPivot = value; }
	}

	/// <summary>The widget's width in pixels.</summary>
	public int width
	{
		get { return mWidth; }
		set { mWidth = value; }
	}

	/// <summary>The widget's height in pixels.</summary>
	public int height
	{
		get { return mHeight; }
		set { mHeight = value; }
	}

	/// <summary>Where the pivot lies in the widget: (0, 0) bottom left to (1, 1) top right.</summary>
	Vector2 pivotOffset
	{
		get
		{
			int p = (int)mPivot;
			return new Vector2((p % 3) * 0.5f, 1f - (p / 3) * 0.5f);
		}
	}

	/// <summary>Fits the box collider on the widget's object to the widget's rectangle.</summary>
	public void ResizeCollider()
	{
		BoxCollider2D box = GetComponent<BoxCollider2D>();

		if (box != null)
		{
			Vector2 offset = pivotOffset;
			box.offset = new Vector2((0.5f - offset.x) * mWidth, (0.5f - offset.y) * mHeight);
			box.size = new Vector2(mWidth, mHeight);
		}
	}

	/// <summary>Snaps the widget's position to whole pixels and its scale to one.</summary>
	public virtual void MakePixelPerfect()
	{
		Transform t = transform;
		Vector3 pos = t.localPosition;
		t.localPosition = new Vector3((float)System.Math.Round(pos.x), (float)System.Math.Round(pos.y), (float)System.Math.Round(pos.z));

		Vector3 ls = t.localScale;
		t.localScale = new Vector3(Mathf.Sign(ls.x), Mathf.Sign(ls.y), 1f);
	}

	/// <summary>The widget's geometry would be rebuilt on the next draw; this stand-in draws nothing, so there is nothing to rebuild.</summary>
	public virtual void MarkAsChanged()
	{
	}
}
