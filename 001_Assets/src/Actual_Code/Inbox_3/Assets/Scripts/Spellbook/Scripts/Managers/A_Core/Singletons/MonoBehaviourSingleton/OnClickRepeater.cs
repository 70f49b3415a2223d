using UnityEngine;

// While its object is held down, sends Message to it again every ClickRate seconds once Delay has passed.
// Real time is used, so the debug time scale does not change the rate.
public class OnClickRepeater : MonoBehaviour
{
	public string	Message		= "OnClick";
	public float	ClickRate	= 0.1f;
	public float	Delay		= 0.5f;

	private bool	m_is_pressed;
	private bool	m_is_sending;
	private float	m_next_click_time;

	void OnPress(bool is_pressed)
	{
		// The message this sends may be OnPress itself: it is not a new press.
		if (m_is_sending)
			return;

		m_is_pressed = is_pressed;
		m_next_click_time = Time.realtimeSinceStartup + Delay;
	}

	void Update()
	{
		if (!m_is_pressed || Time.realtimeSinceStartup < m_next_click_time)
			return;

		m_next_click_time = Time.realtimeSinceStartup + ClickRate;

		m_is_sending = true;
		SendMessage(Message, true, SendMessageOptions.DontRequireReceiver);
		m_is_sending = false;
	}

	void OnDisable()
	{
		m_is_pressed = false;
	}
}
