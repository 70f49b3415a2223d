/*
 * Popup whose show start passes dismiss and the serialized m_dismiss_delay to
 * GameHelper.wait_to_call.
 */
using UnityEngine;

public class PopupTimed : PopupBase
{
	// Methods
	protected override void on_show_start()
	{
		base.on_show_start();
		GameHelper.wait_to_call(this, dismiss, m_dismiss_delay);
	}

	// Variables
	[SerializeField] private float m_dismiss_delay;
}
