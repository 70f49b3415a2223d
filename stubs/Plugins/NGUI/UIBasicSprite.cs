// Stand-in for NGUI: UIBasicSprite, the base of sprites and textures (how the image fills the widget).
using UnityEngine;

public abstract class UIBasicSprite : UIWidget
{
	public enum Type
	{
		Simple,
	}

	[SerializeField] protected Type mType = Type.Simple;

	/// <summary>How the image fills the widget.</summary>
	public Type type
	{
		get { return mType; }
		set { mType = value; }
	}
}
