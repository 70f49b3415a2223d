// Stand-in for NGUI: UISprite, a widget showing one sprite of an atlas. It holds its atlas and sprite name.
using UnityEngine;

public class UISprite : UIBasicSprite
{
	[SerializeField] UIAtlas mAtlas;
	[SerializeField] string mSpriteName;

	/// <summary>The atlas the sprite comes from.</summary>
	public UIAtlas atlas
	{
		get { return mAtlas; }
		set { mAtlas = value; }
	}

	/// <summary>The name of the sprite in the atlas.</summary>
	public string spriteName
	{
		get { return mSpriteName; }
		set { mSpriteName = value; }
	}
}
