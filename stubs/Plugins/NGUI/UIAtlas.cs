// Stand-in for NGUI: UIAtlas, a set of sprites sharing one material. A plain Unity object, so Resources.Load can return one.
using UnityEngine;

public class UIAtlas : Object
{
	[SerializeField] Material material;

	/// <summary>The material the atlas's sprites are drawn with; its main texture is the atlas image.</summary>
	public Material spriteMaterial
	{
		get { return material; }
		set { material = value; }
	}

	/// <summary>NGUI marks every sprite using the atlas as changed, to be drawn again; this stand-in draws nothing.</summary>
	public void MarkAsChanged()
	{
	}
}
