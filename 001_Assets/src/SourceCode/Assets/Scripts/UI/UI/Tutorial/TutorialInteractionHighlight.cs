using UnityEngine;

public abstract class TutorialInteractionHighlight : TutorialBase
{
	protected Transform m_widget_parent_default;
	protected Transform m_widget_transform;

	protected abstract Transform fetch_widget_transform();

	protected override void on_dismiss_start()
	{
		base.on_dismiss_start();

		// restore the widget's animations
		if (m_widget_transform != null)
		{
			m_widget_transform.parent = m_widget_parent_default;

			NGUITools.SetLayer(m_widget_transform.gameObject, m_widget_parent_default.gameObject.layer);
			NGUITools.MarkParentAsChanged(m_widget_transform.gameObject);
		}
	}

	protected override void position_interaction()
	{
		base.position_interaction();

		m_widget_transform = fetch_widget_transform();
		
		// widget does not exist anymore - bail to prevent orphan arrow
		if (m_widget_transform == null)
		{
			dismiss();
			return;
		}

		// save the widget's original parent so we can undo the parent on dismissal
		m_widget_parent_default = m_widget_transform.parent;
		m_widget_transform.parent = m_interaction.transform;

		// force set all children controlled by the widget to the parents layer
		NGUITools.SetLayer(m_widget_transform.gameObject, m_interaction.gameObject.layer);
		NGUITools.MarkParentAsChanged(m_widget_transform.gameObject);
	}
}
