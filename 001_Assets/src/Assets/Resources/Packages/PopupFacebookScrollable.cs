/*
 * Base for Facebook friend-list popups. On show it takes the subclass's data, sorts it by weight
 * and rebuilds the list. It then shows the empty label or the select-all toggle. Selection
 * tracking enables accept only when at least one row is selected and keeps select-all in step.
 */
using UnityEngine;

public abstract class PopupFacebookScrollable : PopupScrollable
{
	[SerializeField]
	protected UIButton m_button_accept     = null;
	[SerializeField]
	private   UILabel  m_label_empty       = null;
	[SerializeField]
	private   UIToggle m_toggle_select_all = null;

	public void on_select_all_click()
	{
		for (int i = 0; i < m_scrollable_base.Data.Length; i++)
		{
			var widget = m_scrollable_base.Data[i] as WidgetScrollableFacebook.WidgetData;
			
			widget.IsSelected = m_toggle_select_all.value;
		}
		
		// Accept follows the toggle directly, because turning select-all off deselects every row.
		m_button_accept.IsAvailable = m_toggle_select_all.value;
		
		m_scrollable_base.refresh();
	}

	public void on_widget_toggle()
	{
		refresh_buttons();
	}

	protected override void on_show_start()
	{
		base.on_show_start();
		
		var data = fetch_data();
		
		SortingHelper.sort(data, SortType.Weight);
		
		m_scrollable_base.rebuild(data);

		refresh_buttons();

		var is_list_empty = m_scrollable_base.Data.Length == 0;

		NGUITools.SetActive(m_label_empty,       is_list_empty);
		NGUITools.SetActive(m_toggle_select_all, !is_list_empty);
	}
	
	private void refresh_buttons()
	{
		int selected = 0;
		
		for (int i = 0; i < m_scrollable_base.Data.Length; i++)
		{
			var widget = m_scrollable_base.Data[i] as WidgetScrollableFacebook.WidgetData;
			
			if (widget.IsSelected)
			{
				selected++;
			}
		}

		m_button_accept.IsAvailable = selected > 0;

		// Checked only when every row is selected. An empty list gives 0 == 0, but the toggle is
		// hidden then and accept stays off.
		m_toggle_select_all.value = selected == m_scrollable_base.Data.Length;
	}
}
