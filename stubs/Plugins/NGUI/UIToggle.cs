// Stand-in for NGUI: UIToggle, a checkbox. It holds its value; a tap (the OnClick message) flips it. When the value changes
// it calls the handler the prefab wires: the parameterless method `onChangeMethod` of `onChangeTarget`.
using UnityEngine;

public class UIToggle : MonoBehaviour
{
	/// <summary>The script whose method a change calls (the prefab's wiring).</summary>
	public MonoBehaviour onChangeTarget;

	/// <summary>The name of the parameterless method a change calls on onChangeTarget.</summary>
	public string onChangeMethod;

	[SerializeField] bool mIsActive = false;

	/// <summary>Whether the toggle is checked.</summary>
	public bool value
	{
		get { return mIsActive; }
		set
		{
			if (mIsActive == value) return;

			mIsActive = value;
			NGUITools.Call(onChangeTarget, onChangeMethod);
		}
	}

	/// <summary>The tap: flips the value.</summary>
	public void OnClick()
	{
		if (isActiveAndEnabled) value = !value;
	}
}
