/*
 * Shows a long ISortable list through a fixed pool of WidgetScrollable items under an NGUI scroll
 * view, recycling widgets as the view moves. setup caches the panel, grid and widgets, then
 * setup_widgets fills the pool from the start of the data; until setup runs, Update does nothing.
 * Whenever the view moves, Update calls evaluate_widget_positions to move one widget from one end
 * of the pool to the other and repopulate it, springs the view back toward its range and records
 * the widget nearest m_center. The snap and center coroutines move the view and depend on that
 * same Update path.
 */
using UnityEngine;

using System.Collections;

public class UIScrollableBase : MonoBehaviour
{
	/// <summary>
	/// Hysteresis in local units around m_limit, so a widget just shifted is not shifted back on
	/// the next frame; m_limit_end is also padded by this many cells.
	/// </summary>
	const float DEAD_ZONE = 2;
	
	[SerializeField] protected UIScrollView	m_scroll_view 	= null;
	[SerializeField] protected Transform	m_center		= null;
	[SerializeField] protected Transform	m_offset		= null;
	[SerializeField] protected float		m_spring_power	= 0;

	protected ISortable[]					m_data					= null;
	/// <summary>
	/// Kept in display order together with m_widget_transforms; shift_widgets rotates both arrays
	/// the same way.
	/// </summary>
	protected WidgetScrollable[] 			m_widgets				= null;
	protected Transform[]					m_widget_transforms		= null;
	
	protected UIPanel						m_panel					= null;
	
	protected UIGrid 						m_widget_grid			= null;
	protected WidgetScrollable				m_closest_widget		= null;
	protected Transform						m_widget_grid_transform	= null;

	Transform m_scroll_view_transform = null;

	Vector3	m_last_position 	= Vector3.zero;
	Vector2 m_default_clip_offset = Vector2.zero;

	ISortable 	m_snap_target 	= null;
	
	UIBase		m_owner			= null;
	
	/// <summary>
	/// Local y of the scroll view at which the next shift happens; each shift moves it by one cell.
	/// </summary>
	float	m_limit			= 0;
	float	m_limit_end		= 0;

	int		m_cell_height	= 0;
	int		m_num_data		= 0;
	int		m_num_widgets	= 0;

	/// <summary>
	/// Index into m_data of the item shown by m_widgets[0].
	/// </summary>
	int		m_scroll_index	= 0;
	
	int		m_scan_direction = 0;
	
	bool 	m_is_line_up_active	= false;
	bool	m_spring_active		= false;

	// properties
	public ISortable[] Data
	{
		get { return m_data; }
	}

	public UIPanel Panel
	{
		get { return m_panel; }
	}

	public Transform GridTransform
	{
		get { return m_widget_grid.transform; }
	}

	public Transform ScrollViewTransform
	{
		get { return m_scroll_view_transform; }
	}
	
	// implementation
	public void setup(UIBase owner, ISortable[] data)
	{
		m_owner = owner;
		m_data 	= data;
		
		m_scroll_view_transform = m_scroll_view.transform;
		
		m_panel 			= m_scroll_view.GetComponent<UIPanel>();
		m_default_clip_offset = m_panel.clipOffset;
		
		m_widget_grid 			= m_scroll_view.GetComponentInChildren<UIGrid>();
		m_widget_grid_transform = m_widget_grid.transform;		
		
		m_widgets = GameHelper.get_sorted_components_in_direct_children<WidgetScrollable>(m_widget_grid_transform, true);
		
		// Grid cell heights may be negative, so the height is made positive and floored, e.g.
		// -120.5 gives 120.
		m_cell_height = Mathf.FloorToInt(Mathf.Abs(m_widget_grid.cellHeight));
		
		setup_widgets();		
	}
	
	public void rebuild(ISortable[] data)
	{
		m_data = data;
		
		setup_widgets();
	}
	
	public void refresh()
	{
		for (int i = 0; i < m_num_widgets; ++i)
			m_widgets[i].refresh();
	}
	
	public void toggle_additional_input(bool available)
	{
		m_scroll_view.enabled = available;
	}

	public WidgetScrollable get_widget(ISortable data)
	{
		// Returns null when no pooled widget currently shows this data.
		return System.Array.Find(m_widgets, x => x.Data == data);
	}
	
	public WidgetScrollable get_widget(int data_index)
	{
		return get_widget(m_data[data_index]);
	}
	
	public IEnumerator center_on_transform_coroutine(Transform target)
	{
		// Skips the move when the list already shows its last items and the target is at or above
		// center, or shows its first items and the target is at or below center.
		if ((target.position.y >= m_center.position.y && (m_scroll_view_transform.localPosition.y < m_limit - m_cell_height && m_scroll_index + m_num_widgets == m_num_data)) ||
			(target.position.y <= m_center.position.y && (m_scroll_view_transform.localPosition.y >= m_limit              && m_scroll_index == 0)))
			yield break;

		yield return StartCoroutine(line_up_transforms_coroutine(m_center, target));
	}

	public IEnumerator snap_to_data_coroutine(ISortable data)
	{
		if (System.Array.IndexOf(m_data, data) < 0)
			yield break;
		
		m_snap_target = null;
		
		calculate_closest_widget();
		
		// m_snap_target was just cleared, so this compares the closest widget's data against null.
		if (m_closest_widget.Data != m_snap_target)
		{
			m_scan_direction = -1;
			m_snap_target	 = data;
			
			yield return StartCoroutine(snap_to_target_coroutine());
		}
	}
	
	IEnumerator snap_to_target_coroutine()
	{
		while (m_closest_widget.Data != m_snap_target)
		{
			// At either end of the data the scan direction reverses, so the search sweeps back
			// across the list.
			int index = System.Array.IndexOf(m_data, m_closest_widget.Data);
			
			if (index == 0)
				m_scan_direction = -1;
			else if (index == m_data.Length - 1)
				m_scan_direction = 1;
			
			float dy = m_cell_height * m_scan_direction;
			
			m_scroll_view_transform.localPosition += new Vector3(0, dy, 0);
			// The clip offset moves opposite to the transform, keeping the visible region fixed
			// while the content scrolls.
			m_panel.clipOffset -= new Vector2(0, dy);
			
			// Called directly so widgets are shifted and the closest widget is recomputed before
			// the loop tests again.
			Update();
			
			yield return new WaitForFixedUpdate();
			
			m_scroll_view_transform.localPosition += new Vector3(0, 1, 0);
			m_panel.clipOffset -= new Vector2(0, 1);
		}

		m_snap_target = null;

		yield return StartCoroutine(line_up_transforms_coroutine(m_offset, m_closest_widget.transform));
	}

	void move_scroll_view_transform(float dy)
	{
		float previous = m_scroll_view_transform.localPosition.y;
		
		m_scroll_view_transform.position += new Vector3(0, dy, 0);
		// The move is in world space but clipOffset is local, so the local change is measured
		// rather than reusing dy.
		m_panel.clipOffset -= new Vector2(0, m_scroll_view_transform.localPosition.y - previous);

		evaluate_widget_positions();
	}

	void evaluate_widget_positions()
	{
		float scroll_pos = m_scroll_view_transform.localPosition.y;
		
		// Cells taller than the panel use thresholds below m_limit; otherwise the thresholds lie
		// above it.
		if (m_cell_height > m_panel.height)
		{
			if (scroll_pos < m_limit - m_cell_height && m_scroll_index + m_num_widgets < m_num_data)
				shift_widgets(true, 1);
			else if (scroll_pos >= m_limit - DEAD_ZONE && m_scroll_index > 0)
			   	shift_widgets(false, -1);
			   
		}
		else
		{
			float	low_limit  = m_limit + DEAD_ZONE;
			// With cell 100 and m_limit 0, a position of 103 exceeds 102 and shifts forward,
			// making m_limit 100; the low limit becomes 102, so 103 does not shift back.
			float	high_limit = m_limit + m_cell_height + DEAD_ZONE;

			if (scroll_pos > high_limit && m_scroll_index + m_num_widgets < m_num_data)
				shift_widgets(true, -1);
			else if (scroll_pos <= low_limit && m_scroll_index > 0)
			   	shift_widgets(false, 1);
		}
		
		m_last_position = m_scroll_view_transform.localPosition;
	}

	void shift_widgets(bool end, int direction)
	{
		// end takes the first widget to the end, e.g. [A,B,C] becomes [B,C,A] with A showing the
		// next item; otherwise the last widget moves to the front.
		int step = end ? 1 : -1;
		
		m_scroll_index+= step;
		
		WidgetScrollable	widget = m_widgets			[end ? 0 : m_num_widgets - 1];
		Transform			transf = m_widget_transforms[end ? 0 : m_num_widgets - 1];
			
		m_limit -= m_cell_height * direction;
		
		// The moved widget jumps the full pool height, cell height times widget count, in the
		// given direction.
		transf.localPosition += new Vector3(0, (float)(m_cell_height * m_num_widgets), 0) * direction;
			
		widget.populate(m_data[m_scroll_index + (end ? m_num_widgets - 1 : 0)]);

		int start_index = end ? 0 : m_num_widgets - 1;
		
		for (int i = start_index; end ? i < m_num_widgets - 1 : i > 0; i += step)
		{
			m_widgets			[i] = m_widgets			 [i + step];
			m_widget_transforms	[i]	= m_widgets[i + step].transform;
		}
		
		m_widgets			[end ? m_num_widgets - 1 : 0] = widget;
		m_widget_transforms	[end ? m_num_widgets - 1 : 0] = transf;			

		// Tells the scroll view its content bounds changed after a widget moved.
		m_scroll_view.InvalidateBounds();
	}
	
	void spring_to_limits()
	{
		if (m_spring_power == 0)
			return;
				
		// No spring while a snap is running, so it does not fight the stepping.
		if (m_snap_target != null)
			return;
		
		float y = 0;
		float pos = m_scroll_view_transform.localPosition.y;
		
		// Pulls back a fraction of the overshoot each frame: power 0.2 at -50 moves up 10.
		if (pos < 0)
			y = -pos * m_spring_power;
		else if (Mathf.Abs(pos) > Mathf.Abs(m_limit_end))
			y = (m_limit_end - pos) * m_spring_power;
		
		// Below this step the spring is treated as settled, which lets Update stop once the view
		// is still.
		if (Mathf.Abs(y) > 0.1f)
        {
            m_spring_active = true;
			
			m_scroll_view_transform.localPosition += new Vector3(0, y, 0);
			m_panel.clipOffset -= new Vector2(0, y);
		}
        else
        {
            m_spring_active = false;
        }
	}

	void calculate_closest_widget()
	{
		float min = float.MaxValue;
		WidgetScrollable closest = null;
		
		for (int i = 0; i < m_widgets.Length; ++i)
		{
			// Only active widgets count; if none is active the previous closest widget is kept.
			if (!m_widgets[i].gameObject.activeSelf)
				continue;
			
			float diff = Mathf.Abs(m_center.position.y - m_widgets[i].Center.position.y);
			
			if (diff < min)
			{
				min = diff;
				closest = m_widgets[i];
			}
		}
		
		if (closest != null)
			m_closest_widget = closest;		
	}
	
	IEnumerator line_up_transforms_coroutine(Transform destination, Transform source)
	{
		if (m_is_line_up_active)
			yield break;

		// Input stays disabled for the owner until the line-up finishes.
		m_owner.disable_input(this);

		yield return new WaitForFixedUpdate();
		
		// Moves by the world-space gap so source ends level with destination.
		move_scroll_view_transform(destination.position.y - source.transform.position.y);
		
		bool above = destination.position.y > source.transform.position.y;
		
		while (m_is_line_up_active)
		{
			if (above && destination.position.y <= source.transform.position.y)
				break;
			else if (!above && destination.position.y >= source.transform.position.y)
				break;
				
			move_scroll_view_transform(Time.deltaTime * (above ? 1 : -1));
			
			yield return new WaitForFixedUpdate();
		}

		m_owner.enable_input(this);

		m_is_line_up_active = false;
	}

	void setup_widgets()
	{
        // The view, clip offset and grid are reset before populating, so the pool starts at the
        // top of the data.
        NGUITools.SetActive(m_widgets, true);

		GameHelper.reset_locals(m_scroll_view_transform);

		m_panel.clipOffset = m_default_clip_offset;
        m_widget_grid.Reposition();

		m_scroll_index = 0;
		m_limit		   = 0;
		m_num_data 	   = m_data != null ? m_data.Length : 0;
		m_num_widgets  = m_widgets.Length;
		
		m_widget_transforms = new Transform[m_num_widgets];
			
		// Widgets are ordered by name, so display order follows names rather than hierarchy order.
		System.Array.Sort(m_widgets, (x, y) => x.name.CompareTo(y.name));

		for (int i = 0; i < m_num_widgets; ++i)
		{
			WidgetScrollable widget 	   = m_widgets[i];
			
			// Widgets beyond the data count are populated with null.
			widget.populate(i < m_num_data ? m_data[i] : null);

			m_widget_transforms[i] = m_widgets[i].transform;
		}
		
		m_last_position = m_scroll_view_transform.localPosition;
		
		// With 10 items, 5 widgets and cell 100, the end limit is (10 - 5 + 2) * 100 = 700.
		m_limit_end = (m_num_data - m_num_widgets + DEAD_ZONE) * m_cell_height;
	}

	void Update()
	{
		// Skips the work when the view has not moved and no spring is active.
		if (m_scroll_view_transform == null || (MathHelper.approximately(m_scroll_view_transform.localPosition, m_last_position) && !m_spring_active))
			return;
		
		evaluate_widget_positions();
		
		spring_to_limits();
		
		calculate_closest_widget();
	}
}
