// Stand-in for NGUI: UISlider, a progress bar. It holds its value, between 0 and 1.
using UnityEngine;

public class UISlider : MonoBehaviour
{
	[SerializeField] float mValue = 1f;

	/// <summary>The slider's value, between 0 and 1.</summary>
	public float value
	{
		get { return mValue; }
		set { mValue = Mathf.Clamp01(value); }
	}
}
