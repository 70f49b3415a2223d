/*
 * Confirmation popup that holds a callback. The show overload displays the message and then stores
 * the callback. The confirm button dismisses only when m_dismiss_on_confirm is set, and then runs
 * the callback; decline and back navigation both dismiss. In the editor, both choices also raise
 * static events carrying the title and the first message label.
 */
using System;

using UnityEngine;

public class PopupConfirmation : PopupGenericMessage
{
	#region Events
	
	public static event Action<string, string> editor_on_popup_confirmation_confirm_event;
	public static event Action<string, string> editor_on_popup_confirmation_decline_event;
	
	#endregion
	
	#region Member Variables

	[SerializeField] private bool m_dismiss_on_confirm;
	
	protected Action m_on_confirm;

	#endregion

	#region Event Methods

	public void show(string title, string message, Action on_confirm)
	{
		show(title, message);
		
		// The callback is stored after the base show, so the clearing done in on_show_start does
		// not erase it if that step runs during the call.
		m_on_confirm = on_confirm;
	}


	public virtual void on_confirm_click()
	{
		if (m_dismiss_on_confirm)
		{
			dismiss();
		}
		
		// A plain show without a callback leaves this null, so confirming then only dismisses, and
		// only if m_dismiss_on_confirm is set.
		if (null != m_on_confirm)
		{
			m_on_confirm();
		}

		if (Application.isEditor && editor_on_popup_confirmation_confirm_event != null)
		{
			editor_on_popup_confirmation_confirm_event(m_title_label.text, m_message_label[0].text);
		}
	}
	
	
	public virtual void on_decline_click()
	{
		dismiss();
		
		if (Application.isEditor && editor_on_popup_confirmation_decline_event != null)
		{
			editor_on_popup_confirmation_decline_event(m_title_label.text, m_message_label[0].text);
		}
	}

	#endregion
	
	#region PopupBase Methods
	
	public override bool navigate_backwards()
	{
		// Back navigation counts as a decline only when the base class accepts it.
		if (base.navigate_backwards())
		{
			on_decline_click();
			return true;
		}
		
		return false;
	}
	

	protected override void on_show_start()
	{
		base.on_show_start();
		
		// Clears any callback left from an earlier showing.
		m_on_confirm = null;
	}
	
	#endregion
}
