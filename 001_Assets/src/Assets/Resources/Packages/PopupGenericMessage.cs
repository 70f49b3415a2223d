/*
 * Shows the popup, then sets the title when its label is assigned and fills the message labels.
 */
using UnityEngine;

public class PopupGenericMessage : PopupBase
{
	[SerializeField]
	protected UILabel   m_title_label   = null;
	[SerializeField]
	protected UILabel[] m_message_label = null;

	public void show(string title, string message)
	{
	    show();

		if (m_title_label != null)
		{
			m_title_label.text = title;
		}

        UIHelper.set_text(m_message_label, message);
	}
}
