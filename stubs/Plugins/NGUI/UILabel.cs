// Stand-in for NGUI: UILabel, a widget showing text. It holds its text.
using UnityEngine;

public class UILabel : UIWidget
{
	[SerializeField] string mText = "";

	/// <summary>The label's text (never null, as in NGUI).</summary>
	public string text
	{
		get { return mText; }
		set { mText = value ?? ""; }
	}
}
