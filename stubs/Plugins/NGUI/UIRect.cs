// Stand-in for NGUI: UIRect, the base of widgets and panels.
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
	/// <summary>The rect's own alpha.</summary>
	public abstract float alpha { get; set; }

	/// <summary>NGUI finds the rect's panel again when its parent changes; this stand-in draws nothing and keeps no panel links, so there is nothing to find.</summary>
	public virtual void ParentHasChanged()
	{
	}
}
