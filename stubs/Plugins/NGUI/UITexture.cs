// Stand-in for NGUI: UITexture, a widget showing a whole texture. It holds its texture.
using UnityEngine;

public class UITexture : UIBasicSprite
{
	[SerializeField] Texture mTexture;

	/// <summary>The texture shown.</summary>
	public Texture mainTexture
	{
		get { return mTexture; }
		set { mTexture = value; }
	}

	/// <summary>Sizes the widget to its texture, then snaps it to whole pixels.</summary>
	public override void MakePixelPerfect()
	{
		base.MakePixelPerfect();

		if (mTexture != null)
		{
			width = mTexture.width;
			height = mTexture.height;
		}
	}
}
