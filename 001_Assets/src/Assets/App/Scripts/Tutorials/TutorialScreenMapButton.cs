/*
 * Highlights a map screen button, pulsing it with its scale tween while shown and closing when any
 * popup appears.
 */
using UnityEngine;


public abstract class TutorialScreenMapButton : TutorialInteractionHighlight
{
    /// <summary>
    /// Follows the widget's vertical position each frame, while keeping its own x and a z of zero.
    /// </summary>
    [SerializeField]
    protected Transform m_offset;

    TweenScale m_tween_scale;


    /** Interactions */
    protected override void setup_listeners()
    {
        base.setup_listeners();
        PopupBase.on_popup_show_event += on_popup_show_listener;
    }

    protected override void on_dismiss_start()
    {
        base.on_dismiss_start();

        if (m_tween_scale != null)
        {
            // Disabling the tween mid-pulse would leave the button at whatever scale it had
            // reached, so the scale is reset to one.
            m_tween_scale.enabled = false;
            m_widget_transform.localScale = Vector3.one;
        }

        PopupBase.on_popup_show_event -= on_popup_show_listener;
    }


    /** Tutorials */
    protected override void position_interaction()
    {
        base.position_interaction();

        m_tween_scale = m_widget_transform.GetComponent<TweenScale>();
        if (m_tween_scale != null)
            m_tween_scale.enabled = true;
    }

    
    /** Events */
    void on_popup_show_listener(PopupBase popup)
    {
        // The listener stays attached from setup until dismissal, so the check limits dismissal to
        // while showing.
        if (IsShowing)
            dismiss();
    }


    /** MonoBehaviour */
    void Update()
    {
        if (m_offset != null && m_widget_transform != null)
            m_offset.position = new Vector3(m_offset.position.x, m_widget_transform.position.y, 0.0f);
    }
}
