/*
 * Base for popups whose content is a UIScrollableBase on the same GameObject; Awake sets it up
 * once with fetch_data, and input toggles are passed on to it.
 */
using UnityEngine;

public abstract class PopupScrollable : PopupBase
{
	// Methods
	protected override void toggle_additional_input(bool available)
	{
		m_scrollable_base.toggle_additional_input(available);
	}

	protected override void Awake()
	{
		base.Awake();

		// fetch_data runs inside Awake, so subclass overrides can't rely on state that is set
		// after Awake.
		m_scrollable_base = this.gameObject.GetComponent<UIScrollableBase>();
		m_scrollable_base.setup(this, fetch_data());
	}

	protected abstract ISortable[] fetch_data();

	// Variables
	protected UIScrollableBase m_scrollable_base;
}
