// Stand-in for NGUI: UIButton, as the game's NGUI has it (with IsAvailable and on_unavailable_button_click).
// A tap reaches the button as NGUI's OnClick message (SendMessage("OnClick") or OnClick()). It calls the handler the prefab
// wires: the parameterless method `onClickMethod` of `onClickTarget`, with `current` set to this button while it runs.
// An unavailable button calls on_unavailable_button_click instead.
using System;
using UnityEngine;

public class UIButton : MonoBehaviour
{
	/// <summary>The button whose handler is running.</summary>
	static public UIButton current;

	/// <summary>Raised, with `current` set, when an unavailable button is clicked.</summary>
	static public event Action on_unavailable_button_click;

	/// <summary>The script whose method the click calls (the prefab's wiring).</summary>
	public MonoBehaviour onClickTarget;

	/// <summary>The name of the parameterless method the click calls on onClickTarget.</summary>
	public string onClickMethod;

	[SerializeField] bool mIsAvailable = true;
	[SerializeField] string mNormalSprite;

	/// <summary>Whether a click calls the button's handler (true) or on_unavailable_button_click (false).</summary>
	public bool IsAvailable
	{
		get { return mIsAvailable; }
		set { mIsAvailable = value; }
	}

	/// <summary>The sprite the button shows in its normal state: the sprite of the UISprite on its object.</summary>
	public string normalSprite
	{
		get { return mNormalSprite; }
		set
		{
			mNormalSprite = value;

			UISprite sprite = GetComponent<UISprite>();
			if (sprite != null) sprite.spriteName = value;
		}
	}

	/// <summary>The click: calls the wired handler, or on_unavailable_button_click when the button is unavailable.</summary>
	public void OnClick()
	{
		if (current != null || !isActiveAndEnabled) return;

		current = this;

		try
		{
			if (mIsAvailable)
			{
				NGUITools.Call(onClickTarget, onClickMethod);
			}
			else if (on_unavailable_button_click != null)
			{
				on_unavailable_button_click();
			}
		}
		finally
		{
			current = null;
		}
	}
}
