/*
 * Sets up a screen whose contents live in a UIScrollableBase on the same object. Awake feeds it
 * the subclass's fetch_data result, and refresh and input toggling are forwarded to it.
 */
using UnityEngine;

public abstract class ScreenScrollable : ScreenBase
{
    protected UIScrollableBase m_scrollable_base;

    protected ScreenScrollable() { }

    public override void refresh()
    {
        m_scrollable_base.refresh();
    }

    protected override void toggle_additional_input(bool available)
    {
        m_scrollable_base.toggle_additional_input(available);
    }

    protected abstract ISortable[] fetch_data();

    protected override void Awake()
    {
        base.Awake();

        m_scrollable_base = gameObject.GetComponent<UIScrollableBase>();
        m_scrollable_base.setup(this, fetch_data());
    }
}
